/*
 * Filters damage actions by the target's enemy tier, class and type and, if asked, by its health;
 * other actions can only pass by matching the owning proxy's enemy categories. For a damage
 * action, setting all three categories to All skips the Enemy lookup and checks only health when
 * asked. Otherwise the target needs an Enemy component whose fields match every category that is
 * not All. CheckHealth compares the target's normalized health with value, and CompareHealth
 * compares the target's health percentage with the hero's.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using Object = UnityEngine.Object;



namespace AlmeTro.Talents
{
    public class EnemyFilter : Filter
    {
        public EnemyTier enemyTier;
        public EnemyClass enemyClass;
        public EnemyType enemyType;
        
        public bool checkForHealth;
        public bool compareHealth;
        public Signal compareOperation;
        public bool compareToValue;
        public float compareValue;
        public Signal operation;
        public bool useLevel;
        [Range(0, 100)]
        public float value;
        public bool verifyOwnerType;


        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (action is DamageAction)
            {
                var dmg = action as DamageAction;
                // Health and Enemy are read from the damage target's owner, not from the proxy
                // that runs the filter.
                var health = dmg.target.Owner.GetComponent<Health>();
                var enemy = dmg.target.Owner.GetComponent<Enemy>();

                // With useLevel on an upgradable talent that has scaling, value is overwritten by
                // the level value and keeps it for later calls.
                if (useLevel && ownerTalent.canUpgrade && ownerTalent.scaling != null)
                    value = ownerTalent.LevelValue<float>();


                if (enemyTier == EnemyTier.All && enemyClass == EnemyClass.All && enemyType == EnemyType.All)
                {
                    //apenas filtrar a vida
                    if (checkForHealth)
                    {
                        return CheckHealth(health);
                    }
                    else
                    {
                        return true;
                    }
                }

                if (enemy == null)
                {
                    return false;
                }

                var validateTier = enemyTier == EnemyTier.All || enemyTier == enemy.tier;
                var validateClass = enemyClass == EnemyClass.All || enemyClass == enemy.enemyClass;
                var validateType = enemyType == EnemyType.All || enemyType == enemy.type;
                
                var validate = validateTier && validateClass && validateType;
                
                if (!validate)
                {
                    return false;
                }

                // Health passes by default; when both checks are on, CompareHealth's result
                // replaces CheckHealth's instead of being combined with it.
                var healthCheck = true;
                if (checkForHealth)
                {
                    healthCheck = CheckHealth(health);
                }

                if (compareHealth)
                {
                    healthCheck = CompareHealth(health);
                }


                return true && validate && healthCheck;
            }

            // Non-damage actions can pass only here, matching the categories against the Enemy on
            // ownerProxy; without verifyOwnerType they fail.
            if (verifyOwnerType)
            {
                var enemy = ownerProxy.GetComponent<Enemy>();
                var validateTier = enemyTier == EnemyTier.All || enemyTier == enemy.tier;
                var validateClass = enemyClass == EnemyClass.All || enemyClass == enemy.enemyClass;
                var validateType = enemyType == EnemyType.All || enemyType == enemy.type;

                return validateTier && validateClass && validateType;
            }

            return false;
        }

        /// <summary>
        /// Both health values become percentages of their own maximum, so a target at 50 of 200
        /// (25) counts as lower than a hero at 30 of 60 (50) even though it has more hit points.
        /// </summary>
        private bool CompareHealth(Health health)
        {
            //vida atual de qualquer poha
            var hpPercentageHero = (100f / AlmeTro.RPG.Hero.Instance.Health.Attribute.Max) * AlmeTro.RPG.Hero.Instance.Health.Attribute.Current;
            
            
            //poha passada aqui
            var hpPercentageTarget = (100f / health.Attribute.Max) * health.Attribute.Current;

            switch (compareOperation)
            {
                case Signal.GreaterThan:
                    return hpPercentageTarget > hpPercentageHero;
                
                case Signal.LessThan:
                    return hpPercentageTarget < hpPercentageHero;
                
                case Signal.GreaterOrEqualTo:
                    return hpPercentageTarget >= hpPercentageHero;

                case Signal.LessOrEqualTo:
                    return hpPercentageTarget <= hpPercentageHero;
            }

            // An operation without a case fails here, unlike CheckHealth, which passes.
            return false;
        }

        /// <summary>
        /// health.Normalized is compared with value directly, with no conversion between scales.
        /// </summary>
        private bool CheckHealth(Health health)
        {
            switch (operation)
            {
                case Signal.GreaterThan:
                    return health.Normalized > value;
                
                case Signal.LessThan:
                    return health.Normalized < value;
                
                case Signal.GreaterOrEqualTo:
                    return health.Normalized >= value;
                
                case Signal.LessOrEqualTo:
                    return health.Normalized <= value;
            }

            return true;
        }
    }
}
