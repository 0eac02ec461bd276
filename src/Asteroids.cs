/*
 * Persists the object's transform through ES2 to a file named from the given prefix, and restores
 * it on load. When saving is turned off, Save writes nothing and returns false. Linking has
 * nothing to resolve.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class Asteroids : MonoBehaviour, IPrimaryLoadSave
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // serialized

        [SerializeField]
        private bool isSaveable = true;


        ////////////////////////////////////////////////////////////////////////
        // properties
        ////////////////////////////////////////////////////////////////////////

        public bool IsSaveable
        {
            get
            {
                return isSaveable;
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // ILoadSave methods
        ////////////////////////////////////////////////////////////////////////

        public bool Save(string filePrefix)
        {
            // With isSaveable off, no file is written and false tells the caller that nothing was
            // stored.
            if (!IsSaveable)
            {
                return false;
            }

            // The file name is the prefix plus ".txt", so "slot1/asteroids" gives
            // "slot1/asteroids.txt". Load opens the same name, so the two must stay in step.
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".txt"))
            {
                writer.Write(transform, "transform");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder pf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".txt"))
            {
                // The key has to match the "transform" key that Save writes.
                reader.ReadComponent("transform", gameObject);
            }
        }

        public void Link(GoLinkerParams p)
        {
            // do nothing
        }
    }
}
