/*
 * Keeps a rising-text anchor at a fixed height above the ship and saves and loads the ship's
 * state. Awake measures the anchor's offset once, and every Update puts the anchor back at that
 * height above the ship. Save writes the transform and the PlayMaker FSM to one file and then the
 * secondary components. Load reads them back in the same order and passes the FSM's link data to
 * Link on the next frame.
 */
using System.IO;
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(PlayMakerFSM))]
	public class StarmapShip : MonoBehaviourExtended, IPrimaryLoadSave
	{
		public GameObject risingTextSpawnPos;

		/// <summary>
		/// Measured as a 2D distance but reapplied on y only; an anchor starting at (3, 4) from the
		/// ship ends up at (0, 5).
		/// </summary>
		float risingTextDistance;

		PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(); } }

		[SerializeField]
		bool isSaveable = true;

		public bool IsSaveable { get{ return this.isSaveable; } }

		void Awake()
		{
			if(risingTextSpawnPos != null)
			{
				risingTextDistance = Vector2.Distance(risingTextSpawnPos.transform.position, transform.position);
			}
		}

		void Update()
		{
			if(risingTextSpawnPos != null)
			{
				risingTextSpawnPos.transform.position = transform.position + new Vector3(0f, risingTextDistance, 0f);
			}
		}

		public bool Save(string filePrefix)
		{
			if (!this.IsSaveable)
			{
				return false;
			}

			using (ES2Writer writer = ES2Writer.Create(filePrefix + ".txt"))
			{
				writer.Write(transform, "transform");
				SavegameManager.SaveFsm(writer, Fsm);
				SavegameManager.SaveSecondaryComponents (filePrefix, gameObject);
				writer.Save();
			}

			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf)
		{
			using (ES2Reader reader = ES2Reader.Create(filePrefix + ".txt"))
			{
				reader.ReadComponent("transform", gameObject);
				GoLinkerParams p = SavegameManager.LoadFsm(reader, Fsm, pf);
				SolretorUtil.RunNextFrame<GoLinkerParams>(this, Link, p);
				SavegameManager.LoadSecondaryComponents (filePrefix, gameObject, pf);
			}
		}

		public void Link(GoLinkerParams p)
		{
			SavegameManager.LinkFsm(p, Fsm);
		}
	}
}
