// The world talent helpers reach, besides the hero (World.Hero), the run's caps (RunScene.Assets), allies
// (World.AllyPrefab) and the talents (TalentCatalogue): the ray sensors of the glyphs and the foes they see.
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Example
{
    public static class WorldTalents
    {
        /// <summary>A ray sensor on a child of holder, looking right along x for colliders on the default layer.</summary>
        public static RaySensor2D Ray(GameObject holder, float length = 5f)
        {
            var ray = new GameObject("Ray").AddComponent<RaySensor2D>();
            ray.transform.SetParent(holder.transform, false);
            ray.Length = length;
            ray.Direction = Vector2.right;
            ray.DetectsOnLayers = 1;
            return ray;
        }

        /// <summary>A foe's body (a collider) at x on the ground line.</summary>
        public static GameObject Foe(float x)
        {
            var foe = new GameObject("Foe");
            foe.transform.position = new Vector3(x, 0f, 0f);
            foe.AddComponent<CircleCollider2D>();
            return foe;
        }
    }
}
