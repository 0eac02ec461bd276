/*
 * Persists a level background GameObject through the savegame system. Save writes its transform
 * and PlayMaker FSM into one ".txt" file named from the prefix, and passes the prefix on for
 * secondary components. Load reads these parts back the same way. References restored by the FSM
 * are not linked during Load; they are linked one frame later through Link, using the parameters
 * LoadFsm returned.
 */
using UnityEngine;

// Required by the game
namespace SOLRETOR
{
    // Attach to a BG
    public class LevelBg : MonoBehaviourExtended, IPrimaryLoadSave
    {
        public Transform sectorGroup;
        public Transform starmapGroup;
        public Transform intviewGroup;

        // LOADSAVE

        public bool IsSaveable
        {
            get
            {
                // Always true, so the guard in Save never stops this object from being saved.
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
                // Link receives linkerParams on the next frame, so FSM references are resolved
                // only after the whole of Load has finished, including the secondary components
                // below.
                SolretorUtil.RunNextFrame<GoLinkerParams>(this, Link, linkerParams);
                SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
            }
        }

        public void Link(GoLinkerParams p)
        {
            SavegameManager.LinkFsm(p, Fsm);
        }
    }
}
