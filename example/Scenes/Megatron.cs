// The in-game test suite (Megatron) as its scene holds it: the Megatron object with its eight MegatronTest children,
// each given the talent prefabs a designer would set (composed from the game's Talent, actions and filters, with the
// ids the tests wait for), the Dummy enemy and MockHitbox prefabs; and the scenes it loads: "MegatronLoad" (empty),
// "Main Menu" (the persistent objects, on first load) and "Heroes" (RunScene's gameplay scene, its spawner and loyalty).
using System.Collections.Generic;
using AlmeTro.RPG;
using AlmeTro.Talents;
using Game.Scripts.Talents.Actions;
using GartaRel.Talents;
using GartaRel.UI.Controllers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using PXTestingSuit;
using TalvoNo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GartaRel.Example
{
    public static class MegatronSuite
    {
        /// <summary>Registers the suite's scenes and builds the scene it is started from, the gameplay scene holding the
        /// Megatron object (the suite switches off ScarletSpawner.Instance before its first load lands). Start runs next frame.</summary>
        public static Megatron Build()
        {
            var hero = RunScene.BuildHero();
            System.Action menu = () => { if (ScarletSave.Instance == null) RunScene.BuildPersistent(); };   // its save, scale, input, fonts persist
            System.Action heroes = () =>
            {
                ScarletScale.CurrentMapId = "nightpine";
                World.Scene<LoyaltySystem>("Loyalty");
                World.Spawner(0);
                RunScene.BuildGameplayScene(hero, CharSelectionUIController.CurrentHero);
            };
            SceneManager.RegisterScene("MegatronLoad", null);
            SceneManager.RegisterScene("Main Menu", menu);
            SceneManager.RegisterScene("Heroes", heroes);
            menu();
            heroes();

            // The debuffs the talents give: burning (fire damage over 4 s by a hitbox of the sender), freeze (no move for 2 s).
            var burning = Effect("burning", 4f);
            var burnHitbox = new GameObject("BurnHitbox");
            burnHitbox.transform.SetParent(burning.transform, false);   // part of the asset: no lifecycle
            var hitbox = burnHitbox.AddComponent<Hitbox>();
            (hitbox.alias, hitbox.element) = ("burning", HitboxElement.Fire);
            burning.AddAction<DamageOverTimeAction>(d => (d.hitbox, d.totalDamage, d.tickDelay, d.useTalentDuration) = (hitbox, 20f, 1f, true));
            var freeze = Effect("freeze", 2f);
            freeze.AddAction<StackToStatModifierAction>(s => (s.targetStat, s.value, s.type) = (TOSRpg.ExistingStats.MoveSpeed, -100f, AttributeType.Percentage));

            // Ironclad: every 10 s a gift that blocks the next hit taken (and shows the ironclad FX).
            var gift = Talents.Prefab("ironcladgift", TriggerType.OnTakeDamage, from: ActionPointOfView.Target);
            (gift.maxStacks, gift.showAsBuff, gift.enableTriggerLimit, gift.autoDestructOnReachTriggerLimit) = (1, true, true, true);
            gift.AddAction<CancelAction>();
            gift.AddAction<EchoAction>(e => e.eventName = "ironcladfx");
            var ironclad = Relic("ironclad", TriggerType.OnInterval, 0);
            ironclad.interval = 10f;
            ironclad.AddAction<GiftEffectAction>(g => (g.talent, g.receiver) = (gift.gameObject, ActionPointOfView.Self));
            // King of the Hill: max HP +scaling every 1000 kills. Soul Gather: heals scaling HP every 500 kills.
            var king = Relic("kingofthehill", TriggerType.OnDeath, 10);
            king.AddAction<KillCountHealthAction>(k => (k.id, k.killCount, k.canScale, k.talentScale, k.modify) = ("kingofthehill", 1000, true, true, HealthModifierAction.ModifierType.Max));
            var soul = Relic("soulgather", TriggerType.OnDeath, 5);
            soul.AddAction<KillCountHealthAction>(k => (k.id, k.killCount, k.canScale, k.talentScale, k.modify) = ("soulgather", 500, true, true, HealthModifierAction.ModifierType.Current));
            // Life Heart: max HP +scaling %.
            var heart = Relic("lifeheart", TriggerType.None, 10);
            heart.AddAction<HealthModifierAction>(h => (h.canScale, h.talentScale, h.modify, h.type) = (true, true, HealthModifierAction.ModifierType.Max, AttributeType.Percentage));
            // Luck: drop rate +25 %.
            var luck = Relic("luckefficiency", TriggerType.None, 25);
            luck.AddAction<LuckModifierAction>(l => (l.value, l.luckType, l.rateChange, l.attributeType) = (25, LuckChange.DropRate, RateChange.AddRate, AttributeType.Percentage));
            // Pyromancy / Cryomancy: hits have 20 % to burn (an enemy not burning yet) / freeze the target.
            var pyro = Relic("pyromancy", TriggerType.OnHit, 20);
            pyro.AddFilter<TalentCheckFilter>(f => (f.checkEnemy, f.checkType, f.talentId) = (true, TalentCheckType.TalentDoesntExist, new List<string> { "burning" }));
            pyro.AddAction<GiftEffectAction>(g => (g.talent, g.receiver, g.chance, g.isMaleficent) = (burning.gameObject, ActionPointOfView.Target, 20f, true));
            var cryo = Relic("cryomancy", TriggerType.OnHit, 20);
            cryo.AddAction<GiftEffectAction>(g => (g.talent, g.receiver, g.chance, g.isMaleficent) = (freeze.gameObject, ActionPointOfView.Target, 20f, true));
            // Cauterize: burns heal the hero for scaling % of their damage.
            var cauterize = Relic("cauterize", TriggerType.OnHit, 20);
            cauterize.AddFilter<HitboxFilter>(f => (f.useAlias, f.aliases, f.aliasToIgnore) = (true, new List<string> { "burning" }, new List<string>()));
            cauterize.AddAction<HealOnDamageAction>(h => h.canScale = true);

            var suite = new GameObject("Megatron");
            suite.SetActive(false);
            var megatron = suite.AddComponent<Megatron>();
            megatron.Dummy = Dummy();
            megatron.MockHitbox = PlayerLoop.CreatePrefab("MockHitbox", typeof(Hitbox));
            (megatron.MockHitbox.GetComponent<Hitbox>().baseDamage, megatron.MockHitbox.GetComponent<Hitbox>().alias) = (5f, "mock");
            Test<global::Tests.IronCladTalentTest>(suite, t => (t.IronCladTalent, t.IronCladGift) = (ironclad.gameObject, gift.gameObject));
            Test<global::Tests.KingOfTheHillTest>(suite, t => t.KingOfTheHillTalent = king.gameObject);
            Test<global::Tests.LifeHeartTalentTest>(suite, t => t.LifeHeartTalent = heart.gameObject);
            Test<global::Tests.LuckEfficiencyTest>(suite, t => t.CryomancyTalent = luck.gameObject);
            Test<global::Tests.PyromancyTest>(suite, t => t.PyromancyTalent = pyro.gameObject);
            Test<global::Tests.SoulGatherTalentTest>(suite, t => t.SoulGatherTalent = soul.gameObject);
            Test<global::Tests.CauterizeTalentTest>(suite, t => (t.Talent, t.BurningGift) = (cauterize.gameObject, burning.gameObject));
            Test<global::Tests.CryomancyTest>(suite, t => t.CryomancyTalent = cryo.gameObject);
            suite.SetActive(true);
            return megatron;
        }

        static Talent Relic(string id, TriggerType trigger, int first)
        {
            var relic = Talents.Prefab(id, trigger, TalentType.Relic, LifeCycleHook.OnComplete);
            relic.scaling = new List<int> { first, first * 2, first * 3, first * 4, first * 5 };
            return relic;
        }

        // A timed, refreshable debuff (the gifts' prefabs).
        static Talent Effect(string id, float seconds)
        {
            var effect = Talents.Prefab(id);
            (effect.enableTimeLimit, effect.time, effect.isRefreshable, effect.isMaleficentEffect, effect.showAsBuff) = (true, seconds, true, true, true);
            return effect;
        }

        static void Test<T>(GameObject suite, System.Action<T> inspector) where T : MegatronTest
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(suite.transform, false);
            var test = go.AddComponent<T>();
            test.CurrentHero = Heroes.Ninn;
            inspector(test);
        }

        // A training dummy: an enemy with stats, a hurtbox and health (lots of it), a hitbox that hurts the hero, talents.
        static GameObject Dummy()
        {
            var dummy = PlayerLoop.CreatePrefab("Dummy");
            (dummy.tag, dummy.layer) = ("Enemy", LayerMask.NameToLayer("Enemy"));
            var stats = dummy.AddComponent<Stats>();
            foreach (var s in Talents.CombatStats) stats.inspectorStats.Add(new FloatStat(s, 0f));
            stats.inspectorStats.Add(new FloatStat("MoveSpeed", 100f));
            dummy.AddComponent<Hurtbox>();
            dummy.AddComponent<Health>().baseValue = 100000f;
            var hitbox = dummy.AddComponent<Hitbox>();
            (hitbox.alias, hitbox.baseDamage) = ("dummy", 10f);
            dummy.AddComponent<TOSTalentProxy>();
            dummy.AddComponent<Enemy>();
            return dummy;
        }
    }
}
