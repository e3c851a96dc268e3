// The in-run HUD as the gameplay scene holds it: the hero's portrait, name, level, HP and shell bars (HPUIController),
// the ultimate meter, the weapon slots with their cooldowns, the buffs and the hunter points; and the run's colour set
// (GameManager.colorSet: the HP colour and the rarities' colours the cards use).
using System.Linq;
using AlmeTro.General;
using GartaRel.UI;
using JALMEFEN.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Example
{
    public static class Hud
    {
        /// <summary>The colour set asset of GameManager.</summary>
        public static ColorSet Colors()
        {
            var colors = ScriptableObject.CreateInstance<ColorSet>();
            colors.name = "Scarlet Colors";
            colors.hp = new Color32(0xD9, 0x36, 0x03, 0xFF);
            colors.rarities = new Rarities
            {
                common = new Color32(0xDA, 0xC5, 0xBF, 0xFF), uncommon = new Color32(0x2B, 0xD0, 0x07, 0xFF), rare = new Color32(0x3A, 0x8D, 0xF2, 0xFF),
                epic = new Color32(0xAE, 0x3F, 0xF4, 0xFF), legendary = new Color32(0xFF, 0xB1, 0x2E, 0xFF),
            };
            return colors;
        }

        /// <summary>The HUD canvas, built once the hero is spawned (its scripts read Hero.Instance when they start).</summary>
        public static GameObject Build()
        {
            var canvas = Menus.Scene<Canvas>("HUD").transform;
            Menus.Scene<HPUIController>("HP", h =>
            {
                World.Set(h, "heroImage", Menus.Scene<Image>("portrait", null, h.transform));
                foreach (var f in new[] { "levelText", "hpText", "heroNameText" }) World.Set(h, f, Menus.Text(f, h.transform));
                World.Set(h, "hpJuicyBar", Menus.Bar("hp"));
                World.Set(h, "shellJuicyBar", Menus.Bar("shell"));
            }, canvas);
            Menus.Scene<UltimateUIController>("Ultimate", u =>
            {
                World.Set(u, "progressBar", Menus.Scene<Image>("ultimate", null, u.transform));
                World.Set(u, "animator", u.gameObject.AddComponent<Animator>());
                World.Set(u, "button", RunScene.Child(u.gameObject, "ultimate-button"));
            }, canvas);
            Menus.Scene<WeaponUIController>("Weapons", w =>
                w.weapons = Enumerable.Range(0, 6).Select(i => Menus.Scene<WeaponViewer>("weapon" + i, v =>
                {
                    RunScene.Wire(v);
                    v.levelSprites = Enumerable.Range(0, 6).Select(_ => Sprite.Create(null, default, default)).ToArray();
                }, w.transform)).ToList(), canvas);
            Menus.Scene<BuffUIController>("Buffs", b =>
            {
                World.Set(b, "buffPrefab", Screens.Prefab<BuffViewer>("Buff", "talent"));
                World.Set(b, "buffContainer", b.transform);
            }, canvas);
            Menus.Text("hunterPoints", canvas).gameObject.AddComponent<GartaRel.HunterPointsTextView>();
            return canvas.gameObject;
        }
    }
}
