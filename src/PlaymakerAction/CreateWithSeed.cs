/*
 * Finds or creates the prefab's instance through CreateIfNeeded using its PlayMakerFSM, writes
 * seed into that FSM's "seed" variable, and stores the instance's GameObject.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class CreateWithSeed : FsmStateAction {
	public FsmGameObject prefab;
	public FsmGameObject storeInstance;
	public FsmInt seed;

	public CreateWithSeed() {
	}

	public override void OnEnter() {
		PlayMakerFSM f = CreateIfNeeded.Do(prefab.Value.GetComponent<PlayMakerFSM>());
		f.FsmVariables.GetFsmInt("seed").Value = seed.Value;
		storeInstance.Value = f.gameObject;
		Finish();
	}
}
}
