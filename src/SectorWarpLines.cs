/*
 * Draws the warp map as lines every frame. Connections that touch the star nearest the player ship
 * use one line prototype and container, and all other connections use another. Update finds that
 * star and splits the map's edges into these two groups. ManageLineRenderers then compares each
 * group with the list drawn last frame, creating a line for each new edge and destroying the line
 * of each dropped edge. Lines are matched to edges only by child object name, built from the two
 * endpoints' instance IDs. When no star, rules or map is available, all lines are removed and both
 * lists are reset, so the next frame redraws everything.
 */
using SOLRETOR.Space;
using System.Collections.Generic;
using System.Linq;
using QuikGraph;
using UnityEngine;

namespace SOLRETOR
{
    public class SectorWarpLines : MonoBehaviour
    {

        public Transform playerShip;
        public LineRenderer directConnProto;
        public LineRenderer otherConnProto;

        public Transform directConnContainer;
        public Transform otherConnContainer;
        /// <summary>
        /// Edges drawn last frame for each group; null means nothing is drawn yet, so every current
        /// edge gets a new line.
        /// </summary>
        private IEnumerable<Edge<GameObject>> directConnsVisualized;
        private IEnumerable<Edge<GameObject>> otherConnsVisualized;

        [ContextMenu("Debug clear all")]
        void ClearAll()
        {
            // Destroy all existing line renderers
            var existing = this.transform.GetComponentsInChildren<LineRenderer>();
            foreach (var e in existing)
            {
                Destroy(e.gameObject);
            }
        }

        GameObject FindClosestStarToPlayerShip()
        {
            GameObject nearest = null;
            // Starting bound: a star is chosen only if it is closer than this distance.
            var minDist = 10000000f;
            IList<GameObject> stars = PerFrameCache.FindStars();
            foreach (var star in stars)
            {
                var dist = Vector2.Distance(star.transform.position, playerShip.position);
                if (dist < minDist)
                {
                    minDist = dist;
                    nearest = star;
                }
            }
            return nearest;
        }

        void Update()
        {
            var wr = WorldRules.Instance;
            var playerSysRoot = FindClosestStarToPlayerShip();
            if(!playerSysRoot || !wr || wr.warpMap == null)
            {
                ClearAll();
                directConnsVisualized = null;
                otherConnsVisualized = null;
                return;
            }

            // Edges touching the nearest star. The other group is built below with Except, so the
            // same edge is not drawn in both groups.
            var currentDirectConns = wr.warpMap.AdjacentEdges(playerSysRoot);
            ManageLineRenderers(currentDirectConns, ref directConnsVisualized, directConnContainer, directConnProto);

            var currentOtherConns = wr.warpMap.Edges.Except(currentDirectConns);
            ManageLineRenderers(currentOtherConns, ref otherConnsVisualized, otherConnContainer, otherConnProto);

        }

        static void ManageLineRenderers(IEnumerable<Edge<GameObject>> current, ref IEnumerable<Edge<GameObject>> existing, Transform parent, LineRenderer lineProto)
        {
            // Allocate new line renderers for new direct conns
            if (existing == null)
            {
                foreach (var conn in current)
                {
                    CreateLineRendererFor(conn, parent, lineProto);
                }
            }
            else
            {
                // Example: last frame held A-B and B-C and now B-C and C-D are current, so a line
                // is created for C-D, the line for A-B is destroyed, and B-C keeps its line.
                var newDirectConns = current.Except(existing);
                foreach (var conn in newDirectConns)
                {
                    CreateLineRendererFor(conn, parent, lineProto);
                }

                var noLongerRelevant = existing.Except(current);
                foreach (var conn in noLongerRelevant)
                {
                    DestroyLineRendererFor(conn, parent);
                }
            }
            
            // Stores a copy of the sequence, so a lazily evaluated query is not re-evaluated
            // on the next comparison.
            existing = current.ToList();
        }

        static void CreateLineRendererFor(Edge<GameObject> conn, Transform parent, LineRenderer lineProto)
        {
            var lr = Instantiate(lineProto, parent: parent);
            // Endpoints are copied once at creation, so the line does not follow stars that move
            // later.
            lr.SetPositions(new Vector3[] {conn.Source.transform.position, conn.Target.transform.position});
            lr.gameObject.name = ConnToIdString(conn);
            lr.gameObject.SetActive(true);
        }

        static void DestroyLineRendererFor(Edge<GameObject> conn, Transform parent)
        {
            var existingId = ConnToIdString(conn);
            var existing = parent.GetComponentsInChildren<LineRenderer>();
            foreach(var e in existing)
            {
                if(e.gameObject.name == existingId)
                {
                    Destroy(e.gameObject);
                }
            }
        }

        static string ConnToIdString(Edge<GameObject> conn)
        {
            // Example: source ID 12 and target ID -40 give "12_-40"; swapping source and target
            // changes the name.
            return conn.Source.GetInstanceID().ToString() + '_' + conn.Target.GetInstanceID().ToString();
        }
    }
}
