/*
 * Delegate that receives the spawned GameObject and a Vector2 position.
 */
using UnityEngine;

namespace PXSpawnSystem
{
    public delegate void SpawnSuccessCallback(GameObject mob, Vector2 position);

}
