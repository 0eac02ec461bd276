/*
 * Keeps per-sector statistics: a real-time counter that grows every frame and the starting values
 * of several play counters. It writes and reads them through ES2Writer and ES2Reader, using a file
 * named from a prefix. Other code reaches the scene instance through the Instance property, which
 * is looked up lazily and cached. Save and Load use the same string keys, so a key renamed in one
 * must be renamed in the other.
 */
using UnityEngine;

namespace SOLRETOR
{
    /*
     * Attached to the Sector stats game object. 
     * */
    public class SectorStats : MonoBehaviour, IPrimaryLoadSave
    {

        /// <summary>
        /// Seconds of real time added up by Update; it uses unscaled delta time, so it keeps
        /// growing while Time.timeScale is 0.
        /// </summary>
        public float realTimePassed;

        public float startDistanceTravelled;
        public int startBattlesSurvived;
        public int startShipsDestroyed;
        public int startModulesFound;
        public int startPlanetsVisited;
        public int startRepPoints;
        private static SectorStats instance;
        /// <summary>
        /// Serialized so it can be switched off per object in the inspector; when it is false, Save
        /// writes nothing and returns false.
        /// </summary>
        [SerializeField]
        private bool isSaveable = true;
        public bool IsSaveable
        {
            get
            {
                return isSaveable;
            }
        }

        void Update()
        {
            realTimePassed += Time.unscaledDeltaTime;
        }

        public static SectorStats Instance
        {
            get
            {
                // The lookup runs only while nothing is cached. It returns null when no object
                // carries the "Sector stats" tag, and later calls search again.
                if (instance == null)
                {
                    GameObject stats = GameObject.FindGameObjectWithTag("Sector stats");
                    if (stats != null)
                    {
                        instance = FindObjectOfType<SectorStats>();
                    }
                }

                return instance;
            }
        }

        #region Persistance

        public bool Save(string filePrefix)
        {
            if (!IsSaveable)
            {
                return false;
            }
            using (var writer = ES2Writer.Create(filePrefix + ".txt"))
            {
                writer.Write(realTimePassed, "realTimePassed");
                writer.Write(startDistanceTravelled, "startDistanceTravelled");
                writer.Write(startBattlesSurvived, "startBattlesSurvived");
                writer.Write(startShipsDestroyed, "startShipsDestroyed");
                writer.Write(startModulesFound, "startModulesFound");
                writer.Write(startPlanetsVisited, "startPlanetsVisited");
                writer.Write(startRepPoints, "startRepPoints");

                writer.Save();
            }

            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (var reader = ES2Reader.Create(filePrefix + ".txt"))
            {
                realTimePassed = reader.Read<float>("realTimePassed");
                startDistanceTravelled = reader.Read<float>("startDistanceTravelled");
                startBattlesSurvived = reader.Read<int>("startBattlesSurvived");
                startShipsDestroyed = reader.Read<int>("startShipsDestroyed");
                startModulesFound = reader.Read<int>("startModulesFound");
                startPlanetsVisited = reader.Read<int>("startPlanetsVisited");
                startRepPoints = reader.Read<int>("startRepPoints");
            }
        }

        public void Link(GoLinkerParams p) { }

        #endregion
    }

}
