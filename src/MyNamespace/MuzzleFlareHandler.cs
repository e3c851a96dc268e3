/*
 * Plays one particle effect from one of several preset points. The direction index picks a
 * Transform from directionContainers. The effect takes that Transform's local position and world
 * rotation, then plays, so the index must fall within the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyNamespace
{
    public class MuzzleFlareHandler : MonoBehaviour
    {
        public ParticleSystem shootElement;
        public List<Transform> directionContainers = new List<Transform>();
        public void Play(int direction)
        {
            var directionToShoot = directionContainers[direction];
            shootElement.transform.localPosition = directionToShoot.transform.localPosition;
            shootElement.transform.rotation = directionToShoot.transform.rotation;
            shootElement.Play();
        }
    }
}
