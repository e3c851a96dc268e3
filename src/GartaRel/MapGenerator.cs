/*
 * Streams map chunks around the player on a square grid of cellSize units. Each Update finds the
 * player's cell and its eight neighbours. When the cell changes, QuadrantChanged despawns chunks
 * more than chunkDistance cells away and spawns a pool chunk in each of the nine cells that lack
 * one. The first fill happens in the first LateUpdate. Start builds the weighted chunk pool from
 * the biome chosen by the current map id. In fixed-map mode it instead instantiates one fixedMaps
 * prefab, and streaming is skipped everywhere. _chunks keys each live chunk by its cell's "x:y"
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using Dravirel.Helpers;
using UnityEngine;
using Drawing;
using Unity.Mathematics;
using Random = UnityEngine.Random;

namespace GartaRel
{
    public class MapGenerator : MonoBehaviour
    {
        #region Quadrant

        /// <summary>
        /// A grid-cell coordinate with value equality on x and y; its ToString and FromString pair
        /// provide the dictionary key.
        /// </summary>
        [System.Serializable]
        public class Quadrant : System.IEquatable<Quadrant>
        {
            public Vector2 Values;

            public Vector3 GetWorldPosition(float cellSize)
            {
                // The cell's lower-left corner in world units: cell (2,-1) with cellSize 24 gives
                // (48,-24).
                return new Vector2(Values.x * cellSize, Values.y * cellSize);
            }
            
            public Vector3 GetWorldPositionCenter(float cellSize)
            {
                // The cell centre: cell (2,-1) with cellSize 24 gives (60,-12).
                return new Vector2((Values.x * cellSize) + (cellSize / 2), (Values.y * cellSize) + (cellSize / 2));
            }

            public Quadrant(Vector2 values)
            {
                this.Values = values;
            }

            public void DrawQuadrant(float cellSize)
            {
                Draw.ingame.WireBox(GetWorldPositionCenter(cellSize), cellSize, Color.white);
            }

            public override string ToString()
            {
                // Values are whole numbers from Update's flooring, so the text, such as "2:-1",
                // parses back with int.Parse in FromString.
                return string.Format("{0}:{1}", Values.x, Values.y);
            }

            public static Vector2 FromString(string q)
            {
                string[] split = q.Split(":");
                return new Vector2(int.Parse(split[0]), int.Parse(split[1]));
            }

            public bool EqualsToVector2(Vector2 vector)
            {
                // Exact float comparison works here because cell values are always whole numbers.
                return vector.x == Values.x && vector.y == Values.y;
            }
            
            public bool Equals(Quadrant other)
            {
                if (other == null)
                {
                    return false;
                }
                if (other.Values.x == Values.x && other.Values.y == Values.y)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion
        
        public float cellSize = 24;
        public bool checkVertical = true;
        /// <summary>
        /// Added to a cell's corner position when a chunk is spawned there.
        /// </summary>
        public Vector3 offset = new Vector3(48, 35.97f, 0);
        public Quadrant currentQuadrant, rightQuadrant, leftQuadrant, topQuadrant, bottomQuadrant, topLeftQuadrant, bottomLeftQuadrant, topRightQuadrant, bottomRightQuadrant;
        
        /// <summary>
        /// At most one chunk per cell key; SpawnChunkOnQuadrant checks this before spawning.
        /// </summary>
        private Dictionary<string, Chunk> _chunks = new Dictionary<string, Chunk>();
        /// <summary>
        /// A weighted pool: each config appears once per whole point of its chance value.
        /// </summary>
        private List<ChunkConfig> _chunkPool = new List<ChunkConfig>();

        /// <summary>
        /// A straight-line distance in cells. With 2, diagonal neighbours (about 1.41) and cells
        /// two steps in a straight line stay loaded, while a cell at offset (2,1), about 2.24, is
        /// removed.
        /// </summary>
        public float chunkDistance = 2;
        public bool enableDebug;

        public List<BiomeConfig> prefabs;
        public List<GameObject> fixedMaps = new();
        public bool spawnInsideContainer;

        void Awake()
        {
            if (ScarletScale.Instance != null && checkVertical)
            {
                // A disabled component gets no Start, Update or LateUpdate, so in vertical mode
                // this generator spawns nothing.
                enabled = !ScarletScale.Instance.Vertical;
            }
        }

        void Start()
        {
            if (!isFixedMap)
            {
                InitializeChunkPool();
            }
            else
            {
                SpawnFixedMap();
            }
        }

        #region Quadrant Setting

        /// <summary>
        /// A reusable holder for the player's freshly computed cell; its initial value is
        /// overwritten on the first Update.
        /// </summary>
        private Quadrant nextQuadrant = new Quadrant(new Vector2(-3333, -3333));

        #endregion

        #region Fixed Maps

        [Header("Fixed Map")] public bool isFixedMap = false;
        public int mapIndex = 0;
        
        #endregion

        private bool firstLoaded;

        void SpawnFixedMap()
        {
            // Spawned once at the world origin; mapIndex must be a valid index into fixedMaps.
            Instantiate(fixedMaps[mapIndex], new Vector3(0, 0, 0), Quaternion.identity);
        }
        
        public void SpawnChunkOnQuadrant(Quadrant quadrant)
        {
            if (isFixedMap)
            {
                return;
            }
            
            string qKey = quadrant.ToString();

            // Cells that already hold a chunk are skipped, and so is every spawn when the pool is
            // empty.
            if (!_chunks.ContainsKey(qKey) && _chunkPool.Count > 0)
            {
                // Picks a pool entry by index, so a config with more copies covers more of the
                // index range.
                var c = LeanPool.Spawn(
                    _chunkPool[PXDice.Range(0, _chunkPool.Count)].prefab, quadrant.GetWorldPosition(cellSize) + offset, Quaternion.identity,
                    spawnInsideContainer ? transform : null).GetComponent<Chunk>();

                _chunks.Add(qKey, c);
            }

        }

        private void InitializeChunkPool()
        {
            if (isFixedMap)
            {
                return;
            }
            
            BiomeConfig biome;


            // Unknown map ids fall through to the first biome; prefabs needs at least five entries
            // for every listed id to resolve.
            switch (ScarletScale.CurrentMapId)
            {
                default:
                case "nightpine":
                    biome = prefabs[0];
                    break;
                case "plaguelands":
                    biome = prefabs[1];
                    break;
                case "ocean":
                    biome = prefabs[2];
                    break;
                case "gartarel1":
                    biome = prefabs[3];
                    break;
                case "scarletbridge":
                    biome = prefabs[4];
                    break;
            }
                
            foreach (ChunkConfig i in biome.chunks) {
                // chance 100 adds 100 copies and 2.5 adds 2, while a value below 1 leaves the
                // config out of the pool entirely.
                for (int j = 0; j < Mathf.Floor(i.chance); j++) {
                    _chunkPool.Add(i);
                }
            }
            _chunkPool.Shuffle();
        }

        private void QuadrantChanged()
        {
            if (isFixedMap)
            {
                return;
            }
            
            // Unloading runs first, against the new current cell, so the nine cells about to be
            // filled, at most about 1.41 away, are never removed.
            UnloadDistantChunks();
            SpawnChunkOnQuadrant(currentQuadrant);
            SpawnChunkOnQuadrant(rightQuadrant); 
            SpawnChunkOnQuadrant(leftQuadrant);  
            SpawnChunkOnQuadrant(topLeftQuadrant); 
            SpawnChunkOnQuadrant(topRightQuadrant); 
            SpawnChunkOnQuadrant(bottomQuadrant);  
            SpawnChunkOnQuadrant(topQuadrant);  
            SpawnChunkOnQuadrant(bottomLeftQuadrant); 
            SpawnChunkOnQuadrant(bottomRightQuadrant); 
        }

        private void UnloadDistantChunks()
        {
            if (isFixedMap)
            {
                return;
            }
            
            List<string> chunks = new List<string>();
            // Keys are copied because removing entries while enumerating the dictionary itself
            // would throw.
            chunks.AddRange(_chunks.Keys.ToList());

            foreach (string i in chunks)
            {
                Vector2 q = Quadrant.FromString(i);
                if (Vector2.Distance(currentQuadrant.Values, q) > chunkDistance)
                {
                    Chunk c = _chunks[i];
                
                    if (c.gameObject != null)
                    {
                        LeanPool.Despawn(c.gameObject);
                    }

                    _chunks.Remove(i);
                }
            }
        }
        
        void Update()
        {
            if (isFixedMap)
            {
                return;
            }
            
            // Flooring maps negative positions correctly: with cellSize 24, x = -5 gives cell -1
            // and x = 30 gives cell 1.
            nextQuadrant.Values.x = Mathf.FloorToInt((ScarletController.Instance.transform.position.x/cellSize));
            nextQuadrant.Values.y = Mathf.FloorToInt((ScarletController.Instance.transform.position.y/cellSize));
            
            // Compared before currentQuadrant is overwritten, and always false until LateUpdate
            // has done the first load.
            bool shouldCheck = firstLoaded && (currentQuadrant.Values.x != nextQuadrant.Values.x || currentQuadrant.Values.y != nextQuadrant.Values.y);

            // Values is a Vector2 struct, so the chained assignment copies the current cell into
            // each neighbour independently before each is offset.
            currentQuadrant.Values = nextQuadrant.Values;

            topLeftQuadrant.Values = topRightQuadrant.Values = bottomLeftQuadrant.Values = bottomRightQuadrant.Values = bottomQuadrant.Values =  topQuadrant.Values =  leftQuadrant.Values = 
                rightQuadrant.Values = currentQuadrant.Values;

            // From current cell (1,1) this gives right (2,1), left (0,1), top (1,2), bottom (1,0)
            // and, for example, top-left (0,2).
            rightQuadrant.Values.x++;
            leftQuadrant.Values.x--;
            topQuadrant.Values.y++;
            bottomQuadrant.Values.y--;

            topLeftQuadrant.Values.x--;
            topLeftQuadrant.Values.y++;

            topRightQuadrant.Values.x++;
            topRightQuadrant.Values.y++;
            
            bottomLeftQuadrant.Values.x--;
            bottomLeftQuadrant.Values.y--;

            bottomRightQuadrant.Values.x++;
            bottomRightQuadrant.Values.y--;

            // Runs after all neighbours are updated, because QuadrantChanged spawns into them.
            if (shouldCheck)
            {
                QuadrantChanged();
            }

            if (enableDebug)
            {
                currentQuadrant.DrawQuadrant(cellSize);
                rightQuadrant.DrawQuadrant(cellSize);
                leftQuadrant.DrawQuadrant(cellSize);
                topQuadrant.DrawQuadrant(cellSize);
                bottomQuadrant.DrawQuadrant(cellSize);
                
                topLeftQuadrant.DrawQuadrant(cellSize);
                topRightQuadrant.DrawQuadrant(cellSize);
                bottomLeftQuadrant.DrawQuadrant(cellSize);
                bottomRightQuadrant.DrawQuadrant(cellSize);
            }
        }
        
        void LateUpdate()
        {
            if (isFixedMap)
            {
                return;
            }
            
            // Deferred to LateUpdate so the first fill uses the cells that Update has just
            // computed.
            if (!firstLoaded)
            {
                firstLoaded = true; 
                QuadrantChanged();
            }
        }

        #region Maps
        
        /// <summary>
        /// One biome's chunk list; its index in prefabs is chosen by map id in InitializeChunkPool.
        /// </summary>
        [System.Serializable]
        public class BiomeConfig
        {
            public List<ChunkConfig> chunks = new List<ChunkConfig>();
        }
        
        #region Chunks

        [System.Serializable]
        public class ChunkConfig
        {
            public GameObject prefab;
            /// <summary>
            /// Read as a copy count when building the pool and passed to PXDice.GiveMe by
            /// ShouldSpawn.
            /// </summary>
            [Range(0, 100)] public float chance = 100;

            public bool ShouldSpawn => PXDice.GiveMe(chance);
        }
        
        #endregion
        
        #endregion
    }
}
