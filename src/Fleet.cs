using UnityEngine;

namespace SOLRETOR
{
	/// <summary>
	/// Persists a fleet's transform, starmap icon and PlayMaker FSM state, plus the secondary
	/// components saved under the same file prefix. Load reads the entries back in the order Save
	/// wrote them.
	/// </summary>
	public class Fleet : MonoBehaviourExtended, IPrimaryLoadSave
	{
        public SpriteRenderer starmapIcon;

		[SerializeField]
		private bool isSaveable = true;
		public bool IsSaveable { get { return isSaveable; } }

		private PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(); } }

		public bool Save(string filePrefix)
		{
			if (!IsSaveable)
				return false;

			using(ES2Writer writer = ES2Writer.Create(filePrefix + ".txt"))
			{
                writer.Write(transform, "transform");
                // The icon's sprite name is written only when a starmapIcon is assigned, and an
                // empty name when it has no sprite. Load reads the entry under the same condition,
                // so the field must be set the same way when saving and loading.
                if (starmapIcon != null)
                {
                    writer.Write(starmapIcon.sprite != null ? starmapIcon.sprite.name : string.Empty,
                        "starmapIcon.sprite.name");
                }
				SavegameManager.SaveFsm(writer, Fsm);
				SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
				writer.Save();
			}
			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf)
		{
			using (ES2Reader reader = ES2Reader.Create(filePrefix + ".txt"))
			{
                reader.ReadComponent("transform", gameObject);
			    if (starmapIcon != null)
			    {
			        // The sprite is resolved by name through the prefab finder rather than stored
			        // directly.
			        starmapIcon.sprite = pf.FindSpriteByName(reader.Read<string>("starmapIcon.sprite.name"));
			    }

                GoLinkerParams p = SavegameManager.LoadFsm(reader, Fsm, pf);
				// Link is handed to SolretorUtil.RunNextFrame with the FSM link data, and the
				// secondary components are loaded after that.
				SolretorUtil.RunNextFrame(this, Link, p);
                SavegameManager.LoadSecondaryComponents(filePrefix,gameObject,pf);
			}
		}

		public void Link(GoLinkerParams p)
		{
			SavegameManager.LinkFsm(p, Fsm);
		}
	}
}
