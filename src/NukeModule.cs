/*
 * Applies area damage around this object and takes part in saving and loading through ILoadSave.
 * DoNukeDamage finds colliders on the Module, Ship and Crewmember layers within damageAreaRadius
 * and lowers the health of whichever of those components each collider carries. Save writes to,
 * and Load opens, the file named filePrefix plus ".NukeModule.txt".
 */
using UnityEngine;

namespace SOLRETOR
{
    public class NukeModule : MonoBehaviour, ILoadSave
    {
        public float damageAreaRadius = 1;
        public int damageToModules = 1;
        public int damageToShips = 1;
        public int damageToCrew = 1;

        public void DoNukeDamage()
        {
            var hits = Physics2D.OverlapCircleAll(transform.position, damageAreaRadius, LayerMask.GetMask("Module", "Ship", "Crewmember"));

            // One collider can carry more than one of these components, and each one found is
            // damaged, with health clamped so it never drops below 0.
            foreach (var h in hits)
            {
                var m = h.GetComponent<ModuleData>();
                if (m != null)
                {
                    m.Health = Mathf.Max(0, m.Health - damageToModules);
                }

                var s = h.GetComponent<Ship>();
                if (s != null)
                {
                    s.Health = Mathf.Max(0, s.Health - damageToShips);
                }

                var c = h.GetComponent<Crewmember>();
                if (c != null)
                {
                    c.health = Mathf.Max(0, c.health - damageToCrew);
                }
            }
        }

        public bool Save(string filePrefix)
        {
            using (var writer = ES2Writer.Create(filePrefix + ".NukeModule.txt"))
            {
                writer.Write(1, "TODO");
                writer.Save();
            }

            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (var reader = ES2Reader.Create(filePrefix + ".NukeModule.txt"))
            {
            }
        }

        public void Link(GoLinkerParams p)
        {

        }
    }
}
