/*
 * Keeps one instance that spawns skill prefabs under the object tagged SkillHolder, makes itself
 * their owner, and fires three of them once a second. Each Load method destroys the skill held in
 * its field before instantiating the new one. Each Cast method launches its skill only if one is
 * loaded, aiming by the controller's facing.
 */
using System;
using JALMEFEN.Skills;
using UnityEngine;

namespace GartaRel
{
    public class ScarletSkillCaster : MonoBehaviour
    {
        /// <summary>
        /// The single live instance; a second copy destroys its own GameObject.
        /// </summary>
        public static ScarletSkillCaster Instance;
        public GameObject basicAttackPrefab;
        public GameObject waterPrefab;
        public GameObject biblePrefab;
        public GameObject knifesPrefab;

        [HideInInspector] public Skill basicAttack;

        [HideInInspector] public Skill water;

        [HideInInspector] public Skill bible;

        [HideInInspector] public Skill knifes;


        private GameObject _skillHolder;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        private void Start()
        {
            // This lookup must run before any Load method, because LoadSkill parents new skills to
            // the tagged object.
            _skillHolder = GameObject.FindWithTag("SkillHolder");
            
            // Prefabs and fields cross here: waterPrefab goes into water through LoadBasicAttack,
            // and basicAttackPrefab goes into basicAttack through LoadSpecial.
            LoadBasicAttack(waterPrefab);
            LoadSpecial(basicAttackPrefab);
            LoadSpecialKnife(knifesPrefab);
            LoadBible(biblePrefab);
            // The method names are passed as strings, so renaming a Cast method silently stops its
            // schedule. CastSpecial is not scheduled here.
            InvokeRepeating("CastBowArrow", 0f, 1f);
            InvokeRepeating("CastBible", 0f, 1f);
            InvokeRepeating("CastKnifes", 0f, 1f);
        }

        public void LoadBible(GameObject prefab)
        {
            UnloadSkill(bible);
            bible = LoadSkill(prefab);
        }


        public void LoadSpecialKnife(GameObject prefab)
        {
            UnloadSkill(knifes);
            knifes = LoadSkill(prefab);
        }


        public void LoadSpecial(GameObject prefab)
        {
            UnloadSkill(basicAttack);
            basicAttack = LoadSkill(prefab);
        }


        public void LoadBasicAttack(GameObject prefab)
        {
            UnloadSkill(water);
            water = LoadSkill(prefab);
        }

        /// <summary>
        /// Returns null for a null prefab or one without a Skill, and that null makes the matching
        /// Cast method do nothing.
        /// </summary>
        private Skill LoadSkill(GameObject prefab)
        {
            if (prefab != null && prefab.GetComponent<Skill>() != null)
            {
                var skill = Instantiate(prefab, _skillHolder.transform).GetComponent<Skill>();
                skill.owner = gameObject;
                return skill;
            }


            return null;
        }

        private void UnloadSkill(Skill skill)
        {
            if (skill != null) Destroy(skill.gameObject);
        }


        public void CastSpecial()
        {
            if (basicAttack == null)
                return;
            // Facing right launches along Vector2.right at angle 0; otherwise it launches left at
            // angle 180.
            basicAttack.Launch(
                ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left,
                ScarletController.Instance.IsFacingRight ? 0 : 180,
                transform, Vector2.zero);
        }


        public void CastBowArrow()
        {
            if (water == null)
                return;
            // The direction comes from PXMath.RandomRadiusPoint(10), with angle 0.
            water.Launch(
                JALMEFEN.Math.PXMath.RandomRadiusPoint(10)
                , 0,
                transform, Vector2.zero);
        }

        public void CastKnifes()
        {
            if (knifes == null)
                return;
            knifes.Launch(
                ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left,
                ScarletController.Instance.IsFacingRight ? 0 : 180,
                transform, Vector2.zero);
        }

        public void CastBible()
        {
            if (bible == null)
                return;
            bible.Launch(
                ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left,
                ScarletController.Instance.IsFacingRight ? 0 : 180,
                transform, Vector2.zero);
        }
    }
}
