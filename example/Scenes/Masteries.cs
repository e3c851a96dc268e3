// The masteries as the gameplay scene holds them: one scene object per class mastery (Bleeding, Crimson Rite, Beacon of
// Light, Alchemical Mirror, Dark Servant, Frostfire Burn), each with the talents, hitbox or skill it gives and its
// Faith/Perseverance/Occultism scalings; the loyalty system that lists them per class; the HUD's mastery panel.
using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using GartaRel.Masteries;
using GartaRel.Talents;
using GartaRel.UI;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills.Data;
using JALMEFEN.UI.Layout;
using JALMEFEN.Utility;
using TalvoNo;
using UnityEngine;

namespace GartaRel.Example
{
    public static class Masteries
    {
        // The keys each mastery's description fills (Mastery.Start and its ToString), as the inspector lists them.
        static readonly string[] Keys =
        {
            "{curStacks}", "{curChance}", "{curDmg}", "{curDuration}", "{curFaith}", "{curPers}", "{curOccult}", "{bleed}", "{blackSmith}",
            "{stacksDescription}", "{chanceDescription}", "{dmgDescription}", "{healReduc}", "{beaconoflight}", "{paladins}",
        };

        /// <summary>The six class masteries (scene objects), by the class whose weapons call them.</summary>
        public static Dictionary<TalentSubtype, Mastery> Build()
        {
            var bleed = Dot("bleeding", 20f, 5f);
            var frostfire = Dot("frostfire", 40f, 5f);
            var beacon = Skills.Prefab("beaconoflight", Skills.Data<AOEData>(d => d.duration = 3f), Skills.Area(2f, "BeaconOfLight"), damage: 70f);
            beacon.prefab.GetComponent<Hitbox>().alias = "beaconoflight";
            var mirrorBuff = Talents.Prefab("alchemicalmirrorbuffviewer");
            mirrorBuff.showAsBuff = true;
            return new Dictionary<TalentSubtype, Mastery>
            {
                [TalentSubtype.Smith] = Mastery<Bleeding>("bleeding", TalentSubtype.Smith, "Blacksmith weapons bleed what they hit: {curChance} chance, {curStacks} stacks.", m =>
                    (m.bleedTalent, m.rupturedTendonsTalent) = (bleed.gameObject, Talents.Prefab("rupturedtendons").gameObject)),
                [TalentSubtype.Bloodmancer] = Mastery<CrimsonRite>("crimsonrite", TalentSubtype.Bloodmancer, "Bloodmancer hits may spend life for damage: {curPers} chance.", m =>
                    m._hitbox = Hitbox(m, "crimsonrite")),
                [TalentSubtype.Paladin] = Mastery(Type("BeaconOfLight"), "beaconoflight", TalentSubtype.Paladin, "Paladin hits may raise a {beaconoflight}: {curChance} chance.", m =>
                {
                    World.Set(m, "beaconOfLightSkill", beacon.gameObject);
                    World.Set(m, "beaconBase", beacon.data);
                    World.Set(m, "beaconScaling", Skills.Data<AOEData>(d => d.duration = 3f));
                }),
                [TalentSubtype.Alchemist] = Mastery(Type("AlchemicalMirror"), "alchemicalmirror", TalentSubtype.Alchemist, "Alchemist hits charge a mirror that repeats the next mastery: {curStacks} charges.", m =>
                {
                    World.Set(m, "hitbox", Hitbox(m, "alchemicalmirror"));
                    World.Set(m, "buffTalent", mirrorBuff.gameObject);
                }),
                [TalentSubtype.Necromancer] = Mastery(Type("DarkServant"), "darkservant", TalentSubtype.Necromancer, "Summons may bring a dark servant: {curPers} chance.", m =>
                {
                    World.Set(m, "darkServant", World.AllyPrefab("darkservant").gameObject);
                    World.Set(m, "baseHp", 100);
                    World.Set(m, "baseDmg", 10);
                }),
                [TalentSubtype.Elementalist] = Mastery<FrostfireBurn>("frostfireburn", TalentSubtype.Elementalist, "Elementalist hits on burning or frozen foes may set frostfire: {curPers} chance.", m =>
                    (m.frostfireTalent, m.hypothermiaGift) = (frostfire.gameObject, Talents.Prefab("hypothermiagift").gameObject)),
            };
        }

        /// <summary>The loyalty system (the scene's, else a new one): each class's loyalty holds its mastery; a weapon of the
        /// class makes it active. The loyalties' mission NPCs are the world's.</summary>
        public static LoyaltySystem Join(Dictionary<TalentSubtype, Mastery> masteries)
        {
            var system = LoyaltySystem.Instance != null ? LoyaltySystem.Instance : World.Scene<LoyaltySystem>("Loyalties");
            foreach (var (type, mastery) in masteries)
            {
                var loyalty = system.Loyalties.FirstOrDefault(l => l.type == type);
                if (loyalty == null) system.Loyalties.Add(loyalty = new Loyalty { type = type });
                loyalty.Mastery = mastery;
            }
            return system;
        }

        /// <summary>The HUD's mastery panel: a container per class where the active classes' mastery and talents show.</summary>
        public static MasteryUIController Panel(IEnumerable<TalentSubtype> classes) => Menus.Scene<MasteryUIController>("Masteries", p =>
        {
            World.Set(p, "masteryViewerPrefab", Screens.Prefab<MasteryViewer>("MasteryViewer"));
            World.Set(p, "talentViewerPrefab", Screens.Prefab<InGameTalentViewer>("TalentViewer", "talent"));
            World.Set(p, "main", Menus.Scene<PXLayout>("main", null, p.transform));
            World.Set(p, "container", p.transform);
            World.Set(p, "loyaltyList", classes.Select(c => new MasteryUISet
                { type = c, container = Menus.Scene<PXLayout>(c.ToString(), null, p.transform), talentViewers = new List<InGameTalentViewer>() }).ToList());
        });

        static Type Type(string name) => typeof(Bleeding).Assembly.GetType("GartaRel.Masteries." + name);

        static T Mastery<T>(string id, TalentSubtype type, string description, Action<T> inspector) where T : Mastery =>
            (T)Mastery(typeof(T), id, type, description, m => inspector((T)m));

        static Mastery Mastery(Type kind, string id, TalentSubtype type, string description, Action<Mastery> inspector)
        {
            var go = new GameObject(kind.Name);
            go.SetActive(false);
            var mastery = (Mastery)go.AddComponent(kind);
            (mastery.intlID, mastery.defaultName, mastery.type, mastery.description) = (id, kind.Name, type, description);
            mastery.icon = Sprite.Create(null, default, default);
            mastery.faithScaling = new MasteryScaling { unit = 5, perUnitIncrease = 1f };
            mastery.perseveranceScaling = new MasteryScaling { unit = 5, perUnitIncrease = 5f };
            mastery.occultismScaling = new MasteryScaling { unit = 5, perUnitIncrease = 10f };
            mastery.variables = Keys.ToDictionary(k => k, _ => new VariableText("", "#DAC5BF"));
            inspector(mastery);
            go.SetActive(true);
            return mastery;
        }

        // A talent prefab that deals `damage` over `seconds` through its own hitbox (a debuff a mastery gives).
        static Talent Dot(string id, float damage, float seconds)
        {
            var talent = Talents.Prefab(id);
            (talent.time, talent.maxStacks, talent.isMaleficentEffect, talent.showAsBuff) = (seconds, 3, true, true);
            talent.AddAction<DamageOverTimeAction>(a =>
            {
                a.hitbox = a.gameObject.AddComponent<Hitbox>();
                a.hitbox.alias = id;
                (a.totalDamage, a.tickDelay, a.useTalentDuration) = (damage, 1f, true);
            });
            return talent;
        }

        static Hitbox Hitbox(Component mastery, string alias)
        {
            var hitbox = RunScene.Child(mastery.gameObject, alias).AddComponent<Hitbox>();
            hitbox.alias = alias;
            return hitbox;
        }
    }
}
