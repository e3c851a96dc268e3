/*
 * Spawns pooled chunk prefabs in one column of rows, each cellSize high, from the start row up to
 * chunkAmount rows above it, with finalChunk on the last row. The component turns itself off when
 * ScarletScale reports a non-vertical map. Whenever the player's controller enters a new row,
 * chunks more than chunkDistance rows away are despawned, and the rows just below, at and above it
 * are filled.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using Dravirel.Helpers;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// The map of the vertical maps (the bridge): a column of chunks going north from the start,
    /// kept around the hero, that ends on the final chunk at finalChunkDistance.
    /// </summary>
    public class VerticalMapGenerator : MonoBehaviour
    {
        public float cellSize = 24;
        public Vector3 offset;
        public int chunkAmount = 40;
        public float chunkDistance = 2;

        public List<MapGenerator.ChunkConfig> chunks = new List<MapGenerator.ChunkConfig>();
        public GameObject finalChunk;

        [HideInInspector] public float finalChunkDistance;

        private readonly Dictionary<int, GameObject> _chunks = new Dictionary<int, GameObject>();
        private readonly List<MapGenerator.ChunkConfig> _chunkPool = new List<MapGenerator.ChunkConfig>();
        private int _currentRow = int.MinValue;
        private int _startRow;

        private void Awake()
        {
            if (ScarletScale.Instance != null)
            {
                // Without a ScarletScale the generator stays enabled.
                enabled = ScarletScale.Instance.Vertical;
            }

            // Example: y 10, offset.y 0 and cellSize 24 give row 0.
            _startRow = Mathf.FloorToInt((transform.position.y - offset.y) / cellSize);
            // World y of the final row, e.g. (0 + 40) * 24 + 0 = 960.
            finalChunkDistance = (_startRow + chunkAmount) * cellSize + offset.y;
        }

        private void Start()
        {
            foreach (var chunk in chunks.Where(c => c != null && c.prefab != null))
            {
                // chance acts as a whole-number weight: 2.7 adds two copies, and anything below 1
                // adds none.
                for (var j = 0; j < Mathf.Floor(chunk.chance); j++)
                {
                    _chunkPool.Add(chunk);
                }
            }

            _chunkPool.Shuffle();
        }

        private void Update()
        {
            if (ScarletController.Instance == null)
            {
                return;
            }

            var row = Mathf.FloorToInt((ScarletController.Instance.transform.position.y - offset.y) / cellSize);
            if (row == _currentRow)
            {
                return;
            }

            _currentRow = row;

            // Example: with chunkDistance 2 and row 5, row 2 goes and row 3 stays; ToList lets the
            // dictionary change while looping.
            foreach (var key in _chunks.Keys.Where(k => Mathf.Abs(k - row) > chunkDistance).ToList())
            {
                if (_chunks[key] != null)
                {
                    LeanPool.Despawn(_chunks[key]);
                }

                _chunks.Remove(key);
            }

            for (var r = row - 1; r <= row + 1; r++)
            {
                SpawnRow(r);
            }
        }

        private void SpawnRow(int row)
        {
            if (row < _startRow || row > _startRow + chunkAmount || _chunks.ContainsKey(row))
            {
                return;
            }

            var prefab = row == _startRow + chunkAmount
                ? finalChunk
                : _chunkPool.Count > 0 ? _chunkPool[PXDice.Range(0, _chunkPool.Count)].prefab : null;

            if (prefab == null)
            {
                return;
            }

            _chunks.Add(row, LeanPool.Spawn(prefab, new Vector3(offset.x, row * cellSize + offset.y), Quaternion.identity));
        }
    }
}
