/*
 * Persistence contract: save or load by file prefix, plus a Link step.
 */
using UnityEngine;

namespace SOLRETOR {
    public interface ILoadSave {
        bool Save(string filePrefix);

        void Load(string filePrefix, IPrefabFinder pf);

		void Link(GoLinkerParams p);
    }
}
