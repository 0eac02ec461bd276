/*
 * Keeps the PlayerData for the local player and the enemy, and saves or loads this GameObject's
 * children through SavegameManager, using a file named after the given prefix plus ".txt".
 */
using UnityEngine;

namespace SOLRETOR
{
    public class PlayerDatas : MonoBehaviour, IPrimaryLoadSave
    {
        public PlayerData me;
        public PlayerData enemy;

        #region Serialized

        [SerializeField]
        bool isSaveable = true;

        #endregion

        #region IPrimaryLoadSave

        public bool IsSaveable
        {
            get { return isSaveable; }
        }

        /// <summary>
        /// When isSaveable is off, nothing is written and false is returned. Otherwise the children
        /// are written and writer.Save() runs before the writer is disposed.
        /// </summary>
        public bool Save(string prefix)
        {
            if (!IsSaveable)
                return false;
            using (var writer = ES2Writer.Create(prefix + ".txt"))
            {
                SavegameManager.SaveChildren(prefix, gameObject, writer);
                writer.Save();
            }
            return true;
        }

        public void Load(string prefix, IPrefabFinder pf)
        {
            using (var reader = ES2Reader.Create(prefix + ".txt"))
            {
                SavegameManager.LoadChildren(prefix, gameObject, reader, pf);
            }
        }

        public void Link(GoLinkerParams p) {}

        #endregion
    }
}
