// Builders for the main menu's meta shops beside the power-up shop (Menus.PowerUps): the talent shop, the rune shop and
// its rune database, the shining-coin exchange, the familiar menu with the persistent familiars, and the currency view;
// wired as the scene holds them. Prices are in the profile's currencies (gold, nightshard, blood gem).
using System.Linq;
using GartaRel.Enchant;
using GartaRel.Familiars;
using GartaRel.Talents;
using UnityEngine;
using static GartaRel.Example.Menus;
using static GartaRel.Example.Screens;

namespace GartaRel.Example
{
    public static class Shops
    {
        static Sprite NewSprite() => Sprite.Create(null, default, default);

        // ---- talents ----

        /// <summary>The tier talents: an offensive and a defensive one per tier (five tiers). The run's ExportTalent holds
        /// the same ids, so the talents picked here join the hero.</summary>
        public static TalvoNo.Talent[] TierTalents() =>
            new[] { "fury", "frenzy", "onslaught", "carnage", "ruin", "guard", "bulwark", "aegis", "fortress", "bastion" }.Select(id => Talents.Prefab(id)).ToArray();

        /// <summary>The talent shop ("talents") and its database: each tier's unlock button, price and demo lock; tiers cost
        /// 50 nightshards a tier, a talent level 10 gold.</summary>
        public static TalentUIController TalentShop()
        {
            var talents = TierTalents();
            Scene<TalentsDatabase>("TalentsDatabase", d =>
            {
                d.offensive = Enumerable.Range(0, 5).Select(t => new TierTalentSet { talent = talents[t], tier = t, isOffensive = true }).ToList();
                d.defensive = Enumerable.Range(0, 5).Select(t => new TierTalentSet { talent = talents[5 + t], tier = t }).ToList();
                (d.tierPrice, d.talentPrice) = (Rising(50f), Flat(10f));
            });
            return Ui<TalentUIController>("talents", ui =>
            {
                foreach (var side in new[] { "offensive", "defensive" })
                {
                    World.Set(ui, side + "Talents", Many(side, 5, n => Wired<TalentViewer>(n, v => (v.levelSprites, v.levelSpritesSelected) = (Many("level", 6, _ => NewSprite()).ToList(), Many("level", 6, _ => NewSprite()).ToList()),
                        parent: ((GameObject)World.Get(ui, "obj")).transform)).ToList());   // on the shop's panel: they start when it opens
                    World.Set(ui, side + "Tier", Many(side + "-tier", 5, n => new TierViewer { unlockButton = Button(n, ui.transform), priceText = Text(n + "-price"), demoLock = Go(n + "-demoLock") }).ToList());
                }
                RunScene.Wire(ui);
            });
        }

        // ---- runes ----

        /// <summary>The runes (a talent each, always open) as a scene's RuneDatabase holds them: the main menu's rune shop
        /// and the run hold the same.</summary>
        public static RuneDatabase RuneDatabase() => Scene<RuneDatabase>("RuneDatabase", d =>
            d.runes.AddRange(new[] { "vigorrune", "swiftrune", "wardrune" }.Select(id => new RuneRecord { rune = Talents.Prefab(id) })));

        /// <summary>The rune shop ("runes"): three enchant stones bought for 10 gold, 5 nightshards or 2 blood gems, three
        /// stack slots, the enchant, five equipped slots and the inventory.</summary>
        public static RunesUIController Runes() => Ui<RunesUIController>("runes", r =>
        {
            World.Set(r, "prices", new[] { 10, 5, 2 });
            World.Set(r, "amountFade", Many("amount", 3, n => Scene<CanvasGroup>(n)));
            foreach (var f in new[] { "stackButton", "buyButtons", "selectButtons" }) World.Set(r, f, Many(f, 3, n => Button(n, r.transform)));
            foreach (var f in new[] { "stackImage", "enchantFill" }) World.Set(r, f, Many(f, 3, n => Image(n)));
            foreach (var f in new[] { "pricesText", "stockText" }) World.Set(r, f, Many(f, 3, n => Text(n)));
            World.Set(r, "stackSprites", Many("stone", 3, _ => NewSprite()));
            World.Set(r, "enchantColor", new[] { Color.yellow, Color.cyan, Color.red });
            World.Set(r, "equipped", Many("slot", 5, n => Wired<RuneViewer>(n)).ToList());
            World.Set(r, "inventory", Many("rune", 3, n => Wired<RuneViewer>(n)).ToList());
            World.Set(r, "currentRune", Wired<RuneViewer>("current"));
            World.Set(r, "mixEase", Rising(0.1f));
            RunScene.Wire(r);
        });

        // ---- exchange ----

        /// <summary>The exchange ("exchange"): a shining coin for 25 gold, 5 nightshards or 2 blood gems.</summary>
        public static GartaRel.UI.ExchangeUIController Exchange() => Ui<GartaRel.UI.ExchangeUIController>("exchange", x =>
        {
            World.Set(x, "coinCost", new[] { 25, 5, 2 });
            World.Set(x, "coinColor", new[] { Color.yellow, Color.cyan, Color.red });
            World.Set(x, "coinId", new[] { "gold", "nightshard", "bloodgem" });
            World.Set(x, "coinDefault", new[] { "Gold", "Nightshard", "Blood Gem" });
            World.Set(x, "costSprites", Many("cost", 3, _ => NewSprite()));
            World.Set(x, "coinImages", Many("coin", 3, n => Image(n)));
            World.Set(x, "coinButtons", Many("coin", 3, n => Button(n, x.transform)));
            World.Set(x, "dealsTmp", Many("deal", 10, n => Text(n)));
            foreach (var f in new[] { "increaseButton", "decreaseButton", "buyButton" }) World.Set(x, f, Button(f, x.transform));
            World.Set(x, "coinContainer", Go("coins", true).AddComponent<RectTransform>());
            RunScene.Wire(x);
        });

        /// <summary>The menu's currency view: the profile's gold, nightshards and blood gems (its texts start at "0").</summary>
        public static global::CurrencyUIController Currency() => Scene<global::CurrencyUIController>("Currency", c =>
        {
            (c.goldAmount, c.gemAmount, c.bloodGem) = (Text("gold"), Text("nightshard"), Text("bloodgem"));
            c.goldAmount.text = c.gemAmount.text = c.bloodGem.text = "0";
        });

        // ---- familiars ----

        /// <summary>The persistent familiar API with the wisp (three stages, each stage's blessing its passive; level 2 at
        /// 100 XP, 3 at 1000) whose bolts hit enemies only.</summary>
        public static FamiliarAPI Familiars()
        {
            var bolt = Skills.Bolt("WispBolt");
            var hitbox = bolt.GetComponent<JALMEFEN.HitboxSystem.Hitbox>();
            hitbox.enableKeyFilter = true;
            hitbox.keys.Add("enemy");
            var wisp = World.Familiar("wisp", bolt, "Wisp", "GreatWisp", "ElderWisp");
            (wisp.DefaultTitle, wisp.unlockableId) = ("Wisp", "");   // open from the start
            foreach (var stage in wisp.stages)
                stage.talent = stage.prefab.GetComponent<SummonFollower>().familiarKit.talents[0].GetComponent<TalvoNo.Talent>();
            return World.Familiars(wisp);
        }

        /// <summary>The familiar menu ("familiars"): a viewer per familiar (a click picks it) and its three stage passives,
        /// levelled for 10 gold, 5 nightshards and 2 blood gems.</summary>
        public static FamiliarUIController FamiliarMenu() => Ui<FamiliarUIController>("familiars", f =>
        {
            World.Set(f, "curves", new[] { Flat(10f), Flat(5f), Flat(2f) });
            World.Set(f, "familiarContainer", Go("familiar-list", true).transform);
            World.Set(f, "passives", Many("passive", 3, n => Wired<FamiliarPassiveViewer>(n)).ToList());
            World.Set(f, "familiarViewerPrefab", Prefab<FamiliarViewer>("FamiliarViewer"));
            RunScene.Wire(f);
        });
    }
}
