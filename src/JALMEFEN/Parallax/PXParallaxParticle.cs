/*
 * Keeps a set of up to maxParticles spawned prefabs around Hero.Instance and drifts them as the
 * hero moves. Each Update measures the hero's movement since the last frame and tops the set up at
 * random spots near the hero. It then eases every particle by that movement times
 * parallaxMultiplier. Particles that end up more than despawnDistance above the hero are
 * destroyed, which frees slots for new spawns on the next frame.
 */
using System.Collections.Generic;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.Parallax
{
    public class PXParallaxParticle : MonoBehaviour
    {
        public GameObject particlePrefab;
        public float maxDistanceToSpawn = 10f;
        public int maxParticles = 9;
        public float parallaxMultiplier = 0.5f;
        public float despawnDistance = 15f;

        private Vector3 velocity = Vector3.zero;
        public Vector2 smoothTime = new Vector2(.9f, .1f);

        private Transform playerTransform => Hero.Instance.transform;
        private Vector3 lastPlayerPosition;

        private List<Transform> activeParticles = new List<Transform>();

        void Start()
        {
            lastPlayerPosition = playerTransform.position;
        }

        void Update()
        {
            Vector3 playerMovement = playerTransform.position - lastPlayerPosition;
            lastPlayerPosition = playerTransform.position;

            CheckSpawnParticles(playerMovement);
            UpdateParticles(playerMovement);
        }

        void CheckSpawnParticles(Vector3 playerMovement)
        {
            // Spawns only into free slots: with maxParticles 9 and 6 alive, 3 spawn, and if more
            // are alive than the maximum the clamp gives 0.
            var amount = Mathf.Clamp(maxParticles - activeParticles.Count, 0, maxParticles);
            for (int i = 0; i < amount; i++)
            {
                float randomX = Random.Range(-1f, 1f);
                float randomY = Random.Range(-1f, 1f);

                // Offsets fall in a square rather than a circle, since each axis is drawn
                // separately between -maxDistanceToSpawn and +maxDistanceToSpawn (±10 by default).
                Vector3 spawnPosition = playerTransform.position + new Vector3(randomX, randomY, 0) * maxDistanceToSpawn;
                SpawnParticle(spawnPosition);
            }
        }

        void SpawnParticle(Vector3 spawnPosition)
        {
            GameObject particle = Instantiate(particlePrefab, spawnPosition, Quaternion.identity);
            activeParticles.Add(particle.transform);
        }

        void UpdateParticles(Vector3 playerMovement)
        {
            // The loop runs backwards so RemoveAt does not shift an unvisited particle into the
            // index just checked.
            for (int i = activeParticles.Count - 1; i >= 0; i--)
            {
                Transform particleTransform = activeParticles[i];
                Vector3 targetPosition = particleTransform.position + playerMovement * parallaxMultiplier;
                
                float particleX = Mathf.SmoothDamp(particleTransform.position.x, targetPosition.x, ref velocity.x, smoothTime.x);
                float particleY = Mathf.SmoothDamp(particleTransform.position.y, targetPosition.y, ref velocity.y, smoothTime.y);
                
                Vector3 targetPos = new Vector3(particleX, particleY, particleTransform.position.z);
                particleTransform.position = targetPos;

                // Only height above the hero counts: with the hero at y 0 and the default 15, a
                // particle at y 16 is destroyed, while one far below or off to the side stays.
                if (particleTransform.position.y - playerTransform.position.y > despawnDistance)
                {
                    Destroy(particleTransform.gameObject);
                    activeParticles.RemoveAt(i);
                }
            }
        }
    }
}
