/*
 * Tracks a door's integer health, turns fire damage into lost health points, and switches between
 * intact and broken visuals once health reaches zero. Update mirrors health into the two child
 * groups and the PlayMaker FSM each frame. Save and Load keep transform, health and FSM state in
 * one file per door.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace SOLRETOR
{
	[RequireComponent(typeof(PlayMakerFSM))]
	[RequireComponent(typeof(Ownership))]
	public class Door : MonoBehaviourExtended, IFireDamageReceiver, IPrimaryLoadSave
	{
		public GameObject notBrokenGroup;
		public GameObject brokenGroup;
		
		public CrewAssignmentSpot[] repairSpots;

		[SerializeField]
		int health = 10;

		[SerializeField]
		int maxHealth = 10;

		[Range(0f, 1f)]
		public float fireResistance = 0.5f;

		/// <summary>
		/// Fractional fire damage carried between calls; each whole unit becomes one lost health
		/// point.
		/// </summary>
		private float dmgBuffer;

		[SerializeField]
		private bool isSaveable = true;
		public bool IsSaveable { get { return isSaveable; } }

		public int Health { get { return health; } set { health = value; } }
		public int MaxHealth { get { return maxHealth; } }
		public bool Healthy { get { return Health == MaxHealth; } }

	
		private PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(); } }
		public Ownership Ownership { get { return GetCachedComponent<Ownership>(); } }

	
		/// <summary>
		/// Removes at most one point per call, and only after an earlier call pushed the buffer
		/// past 1. Example: fireResistance 0.5 and intensity 1 add 0.5 per second, so 10 health
		/// lasts about 20 seconds of steady fire.
		/// </summary>
		public void ApplyFireDamage(float intensity)
		{
			if (dmgBuffer > 1f)
			{
				health = Mathf.Max(health - 1, 0);
				dmgBuffer -= 1f;
			}
			dmgBuffer += Mathf.Clamp01(1f - fireResistance) * intensity * Time.deltaTime;
		}

		void Update()
		{
			bool isBroken = health <= 0;
			// The FSM event is sent only when the broken group's state disagrees with health, so
			// once per transition, and on the first frame if the scene starts out of step.
			if (brokenGroup.activeSelf != isBroken)
			{
				Fsm.SendEvent(isBroken? "broken" : "not broken");
				brokenGroup.SetActive(isBroken);
			}
			if (notBrokenGroup.activeSelf == isBroken)
			{
				notBrokenGroup.SetActive(!isBroken);
			}
		}

		public bool Save(string filePrefix)
		{
			if (!IsSaveable)
				return false;

			using (ES2Writer writer = ES2Writer.Create(filePrefix + ".txt"))
			{
				writer.Write(transform, "transform");
				writer.Write(Health, "health");
				SavegameManager.SaveFsm(writer, Fsm);
				writer.Save();
			}
			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf)
		{
			using (ES2Reader reader = ES2Reader.Create(filePrefix + ".txt"))
			{
				reader.ReadComponent("transform", gameObject);
				Health = reader.Read<int>("health");
				GoLinkerParams p = SavegameManager.LoadFsm(reader, Fsm, pf);
				// Link is not called directly; it goes with the FSM link data to
				// SolretorUtil.RunNextFrame.
				SolretorUtil.RunNextFrame(this, Link, p);
			}
		}

		public void Link(GoLinkerParams p)
		{
			SavegameManager.LinkFsm(p, Fsm);
		}


	}
}
