/*
 * Puts out fires over time on the grid of the Fire component on the same object, using a crawl
 * tile and two states. While searching, it randomly, at about searchSpeed tries per second, looks
 * for the burning tile closest to the crawl tile anywhere in the grid. Once it finds one it
 * switches to extinguishing: at about extinguishSpeed tries per second it puts out the nearest
 * fire within the radius and moves the crawl tile there. When no fire is left nearby, it goes back
 * to searching. The state and the crawl tile are saved and loaded along with the transform.
 */
using System;
using UnityEngine;

namespace SOLRETOR
{
    // PRE CONDITION: object has fire component
    public class AutoFireExtinguisher : MonoBehaviourExtended, ILoadSave
    {
        ////////////////////////////////////////////////////////////////////////
        // fields
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // serialized

        [Range(0.02f, 2f)]
        public float searchSpeed = 0.2f;
        /// <summary>
        /// Radius in tiles. Update clamps it to 1..100, so 0 or a negative value still searches one
        /// tile, but the gizmo draws the raw value.
        /// </summary>
        public int extinguishRadiusTiles = 2;
        [Range(0.1f, 10f)]
        public float extinguishSpeed = 1f;


        /////////////////////////////////////////////////
        // transient simulation states

        private bool isExtinguishing = false;


        /////////////////////////////////////////////////
        // transient crawl position

        private int tilex;
        /// <summary>
        /// Tile being worked on; Awake puts it at the grid centre, e.g. a 10x6 grid gives (5,3).
        /// </summary>
        private int tiley;


        ////////////////////////////////////////////////////////////////////////
        // properties
        ////////////////////////////////////////////////////////////////////////

        private Fire Fire
        {
            get { return GetCachedComponent<Fire>(isStatic: true); }
        }

        ////////////////////////////////////////////////////////////////////////
        // methods
        ////////////////////////////////////////////////////////////////////////

        private void Awake()
        {
            isExtinguishing = false;
            // Without a Fire at Awake, the crawl tile stays at (0,0).
            if (Fire != null)
            {
                tilex = Fire.gridWidth / 2;
                tiley = Fire.gridHeight / 2;
            }
        }

        private void Update()
        {
            Fire fire = Fire;
            if (fire == null)
            {
                return;
            }

            if (isExtinguishing)
            {
                // The chance of acting each frame is deltaTime times the speed, which gives about
                // extinguishSpeed tries per second. At 60 fps with a speed of 1, that is roughly
                // 1.7% per frame. Frames of 0.2 s or longer never act.
                if (Time.deltaTime < 0.2f && UnityEngine.Random.value < Time.deltaTime * extinguishSpeed)
                {
                    int x, y;
                    int rad = Mathf.Clamp(extinguishRadiusTiles, 1, 100);
                    if (fire.FindClosest(out x, out y, tilex, tiley, rad))
                    {
                        fire.ExtinguishFireAt(x, y, 1000);
                        // The crawl tile moves to the fire just put out, so the next search starts
                        // from there.
                        tilex = x;
                        tiley = y;
                    }
                    else
                    {
                        // No fire within the radius: it goes back to the grid-wide search from the
                        // last crawl tile.
                        isExtinguishing = false;
                    }
                }
            }
            else
            {
                int x, y;
                // The search radius is the larger grid dimension, so a 10x6 grid gives 10.
                if (Time.deltaTime < 0.2f && UnityEngine.Random.value < Time.deltaTime * searchSpeed &&
                    fire.FindClosest(out x, out y, tilex, tiley, Mathf.Max(fire.gridWidth, fire.gridHeight)))
                {
                    tilex = x;
                    tiley = y;
                    isExtinguishing = true;
                }
            }
        }


        ////////////////////////////////////////////////////////////////////////
        // Persistence
        ////////////////////////////////////////////////////////////////////////

        #region Persistence
        public bool Save(string filePrefix)
        {
            // Save and Load use the same file suffix and keys; renaming one side breaks loading.
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".AutoFireExtinguisher.txt"))
            {
                writer.Write(transform, "transform");
                writer.Write(isExtinguishing, "isExtinguishing");
                writer.Write(tilex, "tilex");
                writer.Write(tiley, "tiley");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".AutoFireExtinguisher.txt"))
            {
                reader.ReadComponent("transform", gameObject);
                // The state and the crawl tile are restored, so a game saved mid-extinguish
                // carries on from the same tile.
                isExtinguishing = reader.Read<bool>("isExtinguishing");
                tilex = reader.Read<int>("tilex");
                tiley = reader.Read<int>("tiley");
            }
        }

        public void Link(GoLinkerParams p)
        {
            // do nothing
        }
        #endregion

        ////////////////////////////////////////////////////////////////////////
        ///// debug

        private void OnDrawGizmos()
        {
            Fire fire = GetComponent<Fire>();
            if (fire == null)
            {
                return;
            }
            // In edit mode, the crawl tile is reset to the grid centre so the gizmo shows the
            // starting spot.
            if (!Application.isPlaying)
            {
                tilex = fire.gridWidth / 2;
                tiley = fire.gridHeight / 2;
            }
            // Offset of the crawl tile from the object's centre. With gridWidth 10, gridSize 0.5
            // and tilex 8, x is (8-5)*0.5 = 1.5. The cube's side is
            // extinguishRadiusTiles*gridSize: blue while extinguishing, green while searching.
            Vector3 d = new Vector3((tilex - fire.gridWidth / 2f) * fire.gridSize, (tiley - fire.gridHeight / 2f) * fire.gridSize, 0);
            Gizmos.color = isExtinguishing ? Color.blue : Color.green;
            Gizmos.DrawWireCube(transform.position + d, Vector3.one * extinguishRadiusTiles * fire.gridSize);
        }
    }
}
