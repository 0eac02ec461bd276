/*
 * Weapon behaviour built on a PlayMaker FSM whose "shoot at target" variable holds the target.
 * Update draws a target line for the player's weapons and, in auto mode with no target, asks the
 * ship attack AI to choose one. Crit chance and accuracy are scaled by WorldRules when it exists.
 * Save and Load keep the turret rotation and FSM state in a file named from the prefix, and Load
 * links the FSM on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;
using SOLRETOR.Space;

namespace SOLRETOR
{
	public class WeaponModule : MonoBehaviourExtended, ILoadSave
	{
	public int attack;
	[SerializeField] [Range(0, 1)] private float critChance;
	[SerializeField] [Range(0, 100)] private int toHitPercent;

	public bool ignoresShield;
	public int explosivesPerShot;

	public float CritChance {
		get {
			WorldRules rules = WorldRules.Instance;
			// Without WorldRules the raw crit chance is used.
			return rules == null ? critChance : critChance * rules.weaponCritChanceMultiplier;
		}
	}

	public float Accuracy {
		get {
			WorldRules rules = WorldRules.Instance;
			float accuracyMultiplier = rules == null ? 1 : rules.weaponAccuracyMultiplier;
			// toHitPercent runs 0..100, so 0.01 turns it into a fraction: 80 with a multiplier of
			// 1 gives 0.8.
			return accuracyMultiplier * toHitPercent * 0.01f;
		}
	}

	protected PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(); } }
	protected ModuleData Module { get { return GetCachedComponent<ModuleData>(); } }
	protected Ship ParentShip { get { return GetCachedComponentInParent<Ship>(); } }

	public GameObject Target {
		get {
			HutongGames.PlayMaker.FsmGameObject fsmGameObject = Fsm.FsmVariables.FindFsmGameObject("shoot at target");
			// If the FSM lacks the variable, the target reads as null and assignments are ignored.
			return fsmGameObject == null ? null : fsmGameObject.Value;
		}

		set {
			HutongGames.PlayMaker.FsmGameObject fsmGameObject = Fsm.FsmVariables.FindFsmGameObject("shoot at target");
			if (fsmGameObject != null)
				fsmGameObject.Value = value;
		}
	}

	protected void Update()
	{
		GameObject target = Target;
		if (target != null)
		{
			GlobalVisualSettings visualSettings = GlobalVisualSettings.Instance;
			// Only weapons owned by the player draw a target line.
			if (visualSettings != null && Module.Ownership.GetOwner() == Ownership.Owner.Me)
				LineDrawer.DrawThisFrame(transform.position, target.transform.position, visualSettings.weapongTargetLineColor);
		}

		bool autoPickNewTarget = Module.autoOn && Target == null;
		if (autoPickNewTarget)
		{
			Ship myShip = ParentShip;
			// The search has no stealing filter, accepts any module health, checks range and uses
			// no blacklist.
			ModuleData.Type notStealing = ModuleData.Type.None;
			bool onlyDamaged = false;
			bool checkRange = true;
			List<ModuleData> blacklist = null;

			if (myShip != null)
				Target = SOLRETOR.PlaymakerAction.ShipAttackOneModuleAI.ChooseTarget(myShip, notStealing, onlyDamaged, checkRange, ref blacklist);
		}
	}

	public bool Save(string filePrefix)
	{
		using (ES2Writer writer = ES2Writer.Create(filePrefix + ".WeaponModule.txt"))
		{
			if (Fsm != null)
			{
				HutongGames.PlayMaker.FsmGameObject rotatingTurret = Fsm.FsmVariables.GetFsmGameObject("rotating turret");
				// Rotation is written only when the FSM points at a turret object.
				if (rotatingTurret != null && rotatingTurret.Value != null)
					writer.Write(rotatingTurret.Value.transform.rotation, "turret rotation");

				SavegameManager.SaveFsm(writer, Fsm);
			}

			// The file is saved even when there is no FSM.
			writer.Save();
		}

		// Always reports success.
		return true;
	}

	public void Load(string filePrefix, IPrefabFinder pf)
	{
		using (ES2Reader reader = ES2Reader.Create(filePrefix + ".WeaponModule.txt"))
		{
			if (Fsm != null)
			{
				HutongGames.PlayMaker.FsmGameObject rotatingTurret = Fsm.FsmVariables.GetFsmGameObject("rotating turret");
				// Rotation is restored only when the turret exists and a saved rotation is
				// present.
				if (rotatingTurret != null && rotatingTurret.Value != null && reader.TagExists("turret rotation"))
					rotatingTurret.Value.transform.rotation = reader.Read<Quaternion>("turret rotation");

				GoLinkerParams p = SavegameManager.LoadFsm(reader, Fsm, pf);
				// Linking runs on the next frame with the parameters returned by LoadFsm.
				this.RunNextFrame<GoLinkerParams>(Link, p);
			}
		}
	}
	
	public void Link(GoLinkerParams p)
	{
		SavegameManager.LinkFsm(p, Fsm);
	}
	}
}
