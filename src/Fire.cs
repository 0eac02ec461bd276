/*
 * Simulates fire on a gridWidth × gridHeight grid centred on this transform, storing each cell's
 * intensity in the red channel of fireMapPixels. Each frame Update spreads flames to neighbouring
 * cells, emits particles for burning cells and sends damage to colliders standing in the flames.
 * Spreading needs a burnable collider in the target cell and no blocking collider between the two
 * cell centres. The public methods ignite, query, search and extinguish cells either by world
 * position or by tile coordinates. Save and Load persist the grid.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class Fire : MonoBehaviour, ILoadSave
    {

        /// <summary>
        /// Size of the reused overlap buffer; colliders beyond this count in one frame get no
        /// damage.
        /// </summary>
        private const int MAX_DMG_TARGETS = 128;
        public ParticleSystem visualizer;

        public LayerMask layersThatBurn;
        public LayerMask layersThatDontBurn;

        /// <summary>
        /// Row-major, index = x + y × gridWidth; only the red channel is read or written, as
        /// intensity from 0 to 1.
        /// </summary>
        private Color[] fireMapPixels;

        public float gridSize = 1f * 0.64f;
        public int gridWidth = 32;
        public int gridHeight = 16;

        public float spreadSpeed = 0.3f;

        [Tooltip("per second")]
        public float particleEmissionSpeed = 5f;
        [Tooltip("proportional to grid size")]
        [Range(0,0.5f)]
        public float randomParticleOffset = 0.2f;

        [Tooltip("limits the the number of raycasts (and therefore slows down fire spreading). for performance")]
        public int maxRaycastChecksPerFrame = 10;

        public float damagePerSecond = 1f;

        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        Collider2D[] sendDmgTargets = new Collider2D[MAX_DMG_TARGETS];
        /// <summary>
        /// Both buffers hold one result because the code only needs to know whether anything was
        /// hit.
        /// </summary>
        Collider2D[] burnables = new Collider2D[1];
        RaycastHit2D[] fireBlockers = new RaycastHit2D[1];

        void Start()
        {
            var tmp = visualizer.emission;
            // Emission is switched off so particles come only from the Emit calls in Draw.
            tmp.enabled = false;

            // A map that already has the right length is kept; otherwise an empty (unlit) grid is
            // allocated.
            if (fireMapPixels == null || fireMapPixels.Length != gridWidth * gridHeight)
                fireMapPixels = new Color[gridWidth * gridHeight];
        }
        public bool SetFireAt(Vector2 worldPos)
        {
            // Points outside the grid are clamped to the nearest edge cell rather than rejected.
            int i = WorldPointToPixelIndex(worldPos);

            int gridX = i % gridWidth;
            int gridY = i / gridWidth;

			int raycastCheckCount = 0;
			// With a zero direction the target is the cell itself, so this only asks that the cell
			// is unlit and over a burnable collider. The blocker ray then spans just the tiny
			// point offset.
			if (CheckCanSpread(gridX, gridY, 0, 0, ref raycastCheckCount))
			{
				fireMapPixels[i].r = 1f;
				return true;
			}

			return false;

        }
        public bool SetFireAtRandomPos()
        {
            // A single attempt on one random cell, so it often returns false when few cells hold
            // burnable colliders.
            int i = UnityEngine.Random.Range(0, fireMapPixels.Length);

            int gridX = i % gridWidth;
            int gridY = i / gridWidth;

            int raycastCheckCount = 0;
            if (CheckCanSpread(gridX, gridY, 0, 0, ref raycastCheckCount))
            {
                fireMapPixels[i].r = 1f;
                return true;
            }

            return false;

        }

		public bool IsOnFire()
		{
			for (int i = 0; i < fireMapPixels.Length; i++)
			{
				if (fireMapPixels[i].r > 0f)
					return true;
			}

			return false;
		}

        public void ExtinguishFireAtInstantly(Vector2 worldPos)
        {
            int i = WorldPointToPixelIndex(worldPos);
            fireMapPixels[i].r = 0f;
        }

        /// <summary>
        /// Lowers the cell by speed × deltaTime, clamped to 0..1, and returns what is left.
        /// Example: 1.0 at speed 2 with deltaTime 0.1 becomes 0.8. At 0 the cell stops spreading,
        /// drawing and dealing damage.
        /// </summary>
        public float ExtinguishFireAt(Vector2 worldPos, float speed)
        {
            int i = WorldPointToPixelIndex(worldPos);
            float newVal = Mathf.Clamp01(fireMapPixels[i].r - speed * Time.deltaTime);
            fireMapPixels[i].r = newVal;
            return newVal;
        }

        /// <summary>
        /// returns flame intensity after extinguishing it
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        public float ExtinguishFireAt(int tilex, int tiley, float speed)
        {
            // Unlike the world-position overload, out-of-range tiles are not clamped; nothing
            // changes and 0 is returned.
            if (tilex < 0 || tilex >= gridWidth || tiley < 0 || tiley >= gridHeight)
                return 0; //handle invalid data

            int i = tilex + tiley * gridWidth;
            float newVal = Mathf.Clamp01(fireMapPixels[i].r - speed * Time.deltaTime);
            fireMapPixels[i].r = newVal;
            return newVal;
        }

        public bool FindClosest(out Vector3 fireWorldPos, Vector3 worldPos, int feelRange)
        {
            int ci = WorldPointToPixelIndex(worldPos);
            int cX = ci % gridWidth;
            int cY = ci / gridWidth;

            // Cells on the outer border are rejected here, while the tile overload accepts them.
            if (cX < 1 || cX >= gridWidth - 1 || cY < 1 || cY >= gridHeight - 1)
            {
                fireWorldPos = Vector3.zero;
                return false;
            }

            // Scans row offsets outward from 0 and, within each row, column offsets outward, so a
            // fire far along the same row wins over one a row away. Offset 0 is visited twice, and
            // offsets past the edge are clamped onto edge cells. feelRange 2 covers a 5×5 block.
            for (int j = 0; j <= feelRange; j++)
                for (int j1 = -1; j1 <= 1; j1 += 2)
                    for (int i = 0; i <= feelRange; i++)
                        for (int i1 = -1; i1 <= 1; i1 += 2)
                        {

                            int farJ = Mathf.Clamp(cY + j * j1, 0, gridHeight - 1);
                            int farI = Mathf.Clamp(cX + i * i1, 0, gridWidth - 1);



                            int k = farJ * gridWidth + farI;

                            if (fireMapPixels[k].r > 0)
                            {
                                // Returns the burning cell's centre in world space; z comes out as
                                // 0 because the point passes through a Vector2.
                                fireWorldPos = PixelIndexToWorldPoint(k);
                                return true;
                            }
                        }

            fireWorldPos = Vector3.zero;
            return false;

        }

        public bool FindClosest(out int fireTileX, out int fireTileY, int tilex, int tiley, int feelRange)
        {
            int tileX = tilex;
            int tileY = tiley;

            if (tileX < 0 || tileX >= gridWidth || tileY < 0 || tileY >= gridHeight)
            {
                fireTileX = 0;
                fireTileY = 0;
                return false;
            }
            // Same search order as the world-position overload, returning tile coordinates instead
            // of a world point.
            for (int j = 0; j <= feelRange; j++)
                for (int j1 = -1; j1 <= 1; j1 += 2)
                    for (int i = 0; i <= feelRange; i++)
                        for (int i1 = -1; i1 <= 1; i1 += 2)
                        {

                            int curI = Mathf.Clamp(tileX + i * i1, 0, gridWidth - 1);
                            int curJ = Mathf.Clamp(tileY + j * j1, 0, gridHeight - 1);

                            int k = curJ * gridWidth + curI;

                            if (fireMapPixels[k].r > 0)
                            {
                                fireTileX = curI;
                                fireTileY = curJ;
                                return true;
                            }
                        }


            fireTileX = 0;
            fireTileY = 0;
            return false;

        }

        public float GetIntensity(Vector2 worldPos)
        {
            int i = WorldPointToPixelIndex(worldPos);
            return fireMapPixels[i].r;
        }

        /// <summary>
        /// Out-of-range tiles read as 0, while the world-position overload clamps to an edge cell.
        /// </summary>
        public float GetIntensity(int tilex, int tiley)
        {
            if (tilex < 0 || tilex >= gridWidth || tiley < 0 || tiley >= gridHeight)
                return 0; //handle invalid data
            
            return fireMapPixels[tilex + tiley * gridWidth].r;
        }

        void Update()
        {
            // Order per frame: new cells lit by Spread are drawn and deal damage in the same
            // frame.
            Spread();
            Draw();
            DoDamage();
        }
        /// <summary>
        /// Only the four axis neighbours; fire never spreads diagonally.
        /// </summary>
        private static Vector2[] spreadDirections = new Vector2[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };


        /// <summary>
        /// Cheap checks come first; each physics query adds one to raycastCheckCount before it
        /// runs, so Spread can cap the work per frame.
        /// </summary>
        private bool CheckCanSpread(int burningGridX, int burningGridY, int spreadDirX, int spreadDirY, ref int raycastCheckCount)
        {
            int burnX = burningGridX + spreadDirX;
            int burnY = burningGridY + spreadDirY;

            if (burnX < 0 || burnX >= gridWidth || burnY < 0 || burnY >= gridHeight)
                return false;


            if (fireMapPixels[burnX + burnY * gridWidth].r != 0) //already aflame.
                return false;

            raycastCheckCount++;
            Vector2 burnWorldPos = PixelIndexToWorldPoint(burnX + burnY * gridWidth) +
                                   new Vector2(0.0001f, 0.0001f); //offset so that raycasts don't go exactly between two pixels.
            if (Physics2D.OverlapPointNonAlloc(burnWorldPos, burnables, (int) layersThatBurn) <= 0) //nothing to burn
                return false;


            raycastCheckCount++;
            Vector2 burningWorldPos = PixelIndexToWorldPoint(burningGridX + burningGridY * gridWidth);
            Vector2 direction = burnWorldPos - burningWorldPos;

            // The ray runs from the burning cell's centre towards the target, so any
            // layersThatDontBurn collider between them stops the spread.
            if (Physics2D.RaycastNonAlloc(burningWorldPos, direction.normalized, fireBlockers, direction.magnitude, (int) layersThatDontBurn) >
                0) //there are things that stop fire from spreading
                return false;

            return true;
        }

        void Spread()
        {
            if (spreadSpeed > 0 && maxRaycastChecksPerFrame > 0)
            {
                int n = fireMapPixels.Length;
                // A random start cell means that when the budget runs out, the cells left
                // unchecked differ from frame to frame instead of always being the high indices.
                int oi = UnityEngine.Random.Range(0, n);

                int raycastCheckCount = 0;
                for (int i = 0; i < n; ++i)
                {
                    int burningIndex = (i + oi) % n;

                    // Per-frame chance is spreadSpeed / gridSize × deltaTime; with the defaults
                    // that is about 0.47 per second, about 0.008 per frame at 60 fps.
                    if (fireMapPixels[burningIndex].r != 0 &&
                        Time.deltaTime < 0.2f && //prevent fire from wild spreading after the game is paused for a while
                        UnityEngine.Random.value < spreadSpeed / gridSize * Time.deltaTime)
                    {
                        int burningGridX = burningIndex % gridWidth;
                        int burningGridY = burningIndex / gridWidth;

                        Vector2 dir = spreadDirections[UnityEngine.Random.Range(0, spreadDirections.Length)];
                        int addX = (int) dir.x;
                        int addY = (int) dir.y;

                        if (CheckCanSpread(burningGridX, burningGridY, addX, addY, ref raycastCheckCount))
                            fireMapPixels[burningIndex + addX + addY * gridWidth] = new Color(1, 0, 0, 0);

                        // Each attempt costs one more unit, so an attempt that runs both physics
                        // queries costs 3. With the default budget of 10 the loop stops after the
                        // fourth such attempt.
                        ++raycastCheckCount;
                        if (raycastCheckCount >= maxRaycastChecksPerFrame)
                        {
                            break; //enough checks for this frame
                        }
                    }

                }
            }
        }

        void Draw()
        {
            int n = fireMapPixels.Length;
            int oi = UnityEngine.Random.Range(0, n);
            for (int i = 0; i < n; ++i)
            {
                int burningIndex = (i + oi) % n;
                // Any intensity above 0 emits at the same rate; the value itself is not used here.
                if (fireMapPixels[burningIndex].r > 0)
                {

                    Vector2 r = UnityEngine.Random.insideUnitCircle * gridSize * randomParticleOffset;
                    // The jitter stays within gridSize × randomParticleOffset of the cell centre,
                    // in this transform's local grid coordinates.
                    ep.position = PixelIndexToLocalPoint(burningIndex) + r;

                    // Each burning cell emits one particle with probability particleEmissionSpeed
                    // × deltaTime, about 0.083 per frame at 60 fps with the default 5.
                    if (Time.deltaTime < 0.2f && //prevent a burst of particles after the game is paused for a while
                        UnityEngine.Random.value < particleEmissionSpeed * Time.deltaTime) //create burning particles (since we limit the number of particles)
                        visualizer.Emit(ep, 1);

                }
            }
        }

        void DoDamage()
        {
            // Only colliders touching the world-axis box whose corners are the centres of the
            // first and last cells are considered.
            int n = Physics2D.OverlapAreaNonAlloc(PixelIndexToWorldPoint(0), PixelIndexToWorldPoint(fireMapPixels.Length - 1), sendDmgTargets,
                (int) layersThatBurn);
            for (int i = 0; i < n; i++)
            {
                Collider2D col = sendDmgTargets[i];

                float intensity = 0;
                Vector2 point = col.transform.position;
                // The collider's transform position, not its bounds centre, is the sample point; a
                // burning cell there counts 0.4.
                if (GetIntensity(col.transform.position) > 0 &&
                    col.OverlapPoint(point))
                {
                    intensity += 0.4f;
                }

                for (int j = 0; j < spreadDirections.Length; j++)
                {
                    Vector2 d = spreadDirections[j];
                    // Neighbour samples step one cell along this grid's local axes, then return to
                    // world space for the lookup.
                    Vector2 checkPos = transform.TransformPoint(transform.InverseTransformPoint(point) + (Vector3) d * gridSize);

                    if (GetIntensity(checkPos) > 0 &&
                        col.OverlapPoint(checkPos))
                    {
                        // Each of the four neighbours adds 0.15, so intensity tops out at 1.0.
                        // Example: burning centre plus two burning neighbours gives 0.7 ×
                        // damagePerSecond.
                        intensity += 0.6f / spreadDirections.Length;
                    }
                }

                if (intensity > 0)
                    ExecuteEvents.Execute<IFireDamageReceiver>(col.gameObject, null,
                        (receiver, data) => receiver.ApplyFireDamage(intensity * damagePerSecond));
            }
        }

        Vector2 PixelIndexToLocalPoint(int i)
        {
            // Cells are centred on the local origin. With width 32 and size 0.64, column 0 sits at
            // x −9.92 and column 31 at x 9.92.
            return new Vector2((i % gridWidth - gridWidth * 0.5f) * gridSize + gridSize * 0.5f, (i / gridWidth - gridHeight * 0.5f) * gridSize + gridSize * 0.5f);
        }

        int LocalPointToPixelIndex(Vector2 localPos)
        {
            // Inverse of PixelIndexToLocalPoint, with rounding to the nearest cell. Local x −9.92
            // gives (−9.92 − 0.32) / 0.64 + 16 = 0.
            float gx = (localPos.x - (0.5f) * gridSize) / gridSize + (0.5f * gridWidth);
            float gy = (localPos.y - (0.5f) * gridSize) / gridSize + (0.5f * gridHeight);
            // Clamping maps every point outside the grid to an edge cell, which is why the
            // world-position methods never index out of range.
            int rx = Mathf.Clamp(Mathf.RoundToInt(gx), 0, gridWidth - 1);
            int ry = Mathf.Clamp(Mathf.RoundToInt(gy), 0, gridHeight - 1);
            return rx + ry * gridWidth;
        }

        Vector2 PixelIndexToWorldPoint(int i)
        {
            return transform.TransformPoint(PixelIndexToLocalPoint(i));
        }

        int WorldPointToPixelIndex(Vector2 worldPos)
        {
            return LocalPointToPixelIndex(transform.InverseTransformPoint(worldPos));
        }

        public bool Save(string filePrefix)
        {
            using (ES2Writer writer = ES2Writer.Create(filePrefix + ".Fire.txt"))
            {
                // An empty grid is written when no map exists yet, so Load always finds the tag in
                // files written here.
                if (fireMapPixels == null || fireMapPixels.Length == 0)
                    fireMapPixels = new Color[gridWidth * gridHeight];

                writer.Write(fireMapPixels, "fireMapPixels");
                writer.Save();
            }
            return true;
        }

        public void Load(string filePrefix, IPrefabFinder lf)
        {
            using (ES2Reader reader = ES2Reader.Create(filePrefix + ".Fire.txt"))
            {
                if (reader.TagExists("fireMapPixels"))
                {
                    fireMapPixels = reader.ReadArray<Color>("fireMapPixels");
                }
                else
                {
                    // Without a stored map the fire starts fully extinguished.
                    fireMapPixels = new Color[gridWidth*gridHeight];
                }



            }
        }

        public void Link(GoLinkerParams p)
        {
        }

        /// <summary>
        /// Draws the grid with Debug.DrawLine in this transform's space: dark red inner cell lines,
        /// then a bright red outer border.
        /// </summary>
        void OnDrawGizmos()
        {
            float halfGridMaxX = gridWidth / 2f * gridSize;
            float halfGridMaxY = gridHeight / 2f * gridSize;
            Vector3 a = new Vector3(-halfGridMaxX, -halfGridMaxY, 0);
            Vector3 b = new Vector3(-halfGridMaxX, halfGridMaxY, 0);
            Vector3 c = new Vector3(halfGridMaxX, halfGridMaxY, 0);
            Vector3 d = new Vector3(halfGridMaxX, -halfGridMaxY, 0);

            Transform t = transform;

            Color normalCol = new Color(0.6f, 0f, 0f, 1f);

            //draw field
            for (int i = 1; i < gridHeight; i++)
            {
                Debug.DrawLine(t.TransformPoint(a + new Vector3(0, gridSize * i, 0)),
                    t.TransformPoint(d + new Vector3(0, gridSize * i, 0)), normalCol);
            }
            for (int i = 1; i < gridWidth; i++)
            {
                Debug.DrawLine(t.TransformPoint(a + new Vector3(gridSize * i, 0, 0)),
                    t.TransformPoint(b + new Vector3(gridSize * i, 0, 0)), normalCol);
            }

            normalCol = Color.red;
            Debug.DrawLine(t.TransformPoint(a), t.TransformPoint(b), normalCol);
            Debug.DrawLine(t.TransformPoint(b), t.TransformPoint(c), normalCol);
            Debug.DrawLine(t.TransformPoint(c), t.TransformPoint(d), normalCol);
            Debug.DrawLine(t.TransformPoint(d), t.TransformPoint(a), normalCol);


        }


    }
}
