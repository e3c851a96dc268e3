/*
 * A singleton that holds scene-assigned assets for enemy curses and returns them by curse type.
 * Awake keeps the first instance and destroys the game object of any later one. GetFXForCurse and
 * GetShaderForCurse map the same five CurseTypes values onto indexes 0 to 4 of their arrays. Both
 * arrays must therefore list entries in the order None, Blazing, Healer, Regenerator, HealCutter,
 * and any other value returns null. ShowHealFXOnTarget spawns a pooled effect under a given
 * transform.
 */
using Lean.Pool;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.Serialization;

namespace GartaRel
{
    public class CurseDirector : MonoBehaviour
    {
        public static CurseDirector Instance;
        public GameObject[] curseMaterials;
        public Material[] curseShaders;
        [Header("Values")]
        public float healerValue = 20f;
        [Header("Curse Talents")]
        public GameObject blazingTalent;
        public GameObject blazingArea;
        public GameObject healCutterArea;
        public GameObject healFx;
        public GameObject healerArea;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void ShowHealFXOnTarget(Transform transform)
        {
            if (healFx != null)
            {
                // The effect is spawned as a child of the given transform, so it follows the
                // target. The prefab must carry a PXImpact, and the effect is given a three-second
                // despawn timer before it plays.
                PXImpact fx = LeanPool.Spawn(healFx, transform).GetComponent<PXImpact>();
                fx.SetDespawnTimer(3);
                fx.Play();
            }
        }

        public GameObject GetFXForCurse(CurseTypes curseType)
        {
            switch(curseType)
            {
                case CurseTypes.None:
                    return curseMaterials[0];
                case CurseTypes.Blazing:
                    return curseMaterials[1];
                case CurseTypes.Healer:
                    return curseMaterials[2];
                case CurseTypes.Regenerator:
                    return curseMaterials[3];
                case CurseTypes.HealCutter:
                    return curseMaterials[4];
                default:
                    return null;
            }
        }

        public Material GetShaderForCurse(CurseTypes curse)
        {
            switch(curse)
            {
                case CurseTypes.None:
                    return curseShaders[0];
                case CurseTypes.Blazing:
                    return curseShaders[1];
                case CurseTypes.Healer:
                    return curseShaders[2];
                case CurseTypes.Regenerator:
                    return curseShaders[3];
                case CurseTypes.HealCutter:
                    return curseShaders[4];
                default:
                    return null;
            }
        }
        
    }
}
