/*
 * Holds the main quest's sector table and saves and restores the quest object. Save writes the
 * transform, the PlayMaker FSM and the children through one ".txt" writer named from the prefix,
 * and passes the prefix on for secondary components. Load reads the same parts back and defers FSM
 * reference linking to the next frame through Link.
 */
using UnityEngine;

// Required by the game
namespace SOLRETOR
{
    /// <summary>
    /// Guarantees the PlayMakerFSM that the Fsm property fetches.
    /// </summary>
    [RequireComponent(typeof(PlayMakerFSM))]
    public class MainQuest : MonoBehaviourExtended, IPrimaryLoadSave
    {
        /// <summary>
        /// Serializable so the sectors array and lockedSector entries can be edited in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class SectorInfo
        {
            public string name;
            public Sprite sprite;
            public int startFatePoints;

            [TextArea]
            public string description;
        }

        public SectorInfo[] sectors;

        public SectorInfo lockedSector;

        // LOADSAVE

        public bool IsSaveable
        {
            get
            {
                return true;
            }
        }

        PlayMakerFSM Fsm
        {
            get
            {
                return GetCachedComponent<PlayMakerFSM>(true);
            }
        }

        public bool Save(string filePrefix)
        {
            if ( ! IsSaveable)
            {
                return false;
            }

            // Self properties
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".txt"))
            {
                writer.Write(transform, "transform");
                SavegameManager.SaveFsm(writer, Fsm);
                SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
                // Children are written into the same writer as this object's own data, before
                // writer.Save() runs.
                SavegameManager.SaveChildren(filePrefix, gameObject, writer);
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder pf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".txt"))
            {
                reader.ReadComponent("transform", gameObject);
                var linkerParams = SavegameManager.LoadFsm(reader, Fsm, pf);
                SolretorUtil.RunNextFrame<GoLinkerParams>(this, Link, linkerParams);
                SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
                // Children are read from the same reader after the deferred Link has been
                // scheduled, so linking still happens only on the next frame.
                SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);
            }
        }

        public void Link(GoLinkerParams p)
        {
            SavegameManager.LinkFsm(p, Fsm);
        }
    }
}
