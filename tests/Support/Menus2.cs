// Builders for the status screen, the encyclopedia and translation, wired as their scene and prefabs hold them.
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GartaRel.UI;
using GartaRel.UI.Menu;
using Newtonsoft.Json;
using UnityEngine;
using static GartaRel.Example.Menus;
using ExistingStats = AlmeTro.RPG.TOSRpg.ExistingStats;

namespace GartaRel.Tests.Support
{
    using GartaRel.Example;

    public static class Menus2
    {
        // A prefab or scene object whose UI parts RunScene.Wire fills; the field `data` (set at run time) stays empty.
        public static T Prefab<T>(string name, string data) where T : Component =>
            Wire(PlayerLoop.CreatePrefab(name, typeof(RectTransform), typeof(T)).GetComponent<T>(), data);

        public static T Wired<T>(string name, System.Action<T> inspector = null, string data = null) where T : Component =>
            Scene<T>(name, c => { Wire(c, data); inspector?.Invoke(c); });

        static T Wire<T>(T c, string data) where T : Component
        {
            var type = data == null ? null : typeof(T).GetField(data).FieldType;
            if (data != null) World.Set(c, data, PlayerLoop.CreatePrefab("unset", type).GetComponent(type));
            RunScene.Wire(c);
            if (data != null) World.Set(c, data, null);
            return c;
        }

        static T[] Many<T>(string name, int n, System.Func<string, T> make) => Enumerable.Range(0, n).Select(i => make(name + i)).ToArray();

        // The status screen ("status") with a line per stat, two weapon slots, the passive and two tier talents, five
        // rune slots, a familiar slot and the HUD it hides; no allies in the run, so no ally lists.
        public static StatusUIController Status(params ExistingStats[] stats) => Ui<StatusUIController>("status", s =>
        {
            World.Set(s, "buffPrefab", Prefab<BuffViewer>("Buff", "talent"));
            World.Set(s, "buffContainer", Go("buffs", true).transform);
            World.Set(s, "stats", stats.Select(st => Wired<StatViewer>(st.ToString(), v => (v.stat, v.isHp) = (st, st == ExistingStats.HP))).ToArray());
            World.Set(s, "weapons", Many("weapon", 2, n => Wired<WeaponViewer>(n, w => w.levelSprites = Many("level", 6, _ => Sprite.Create(null, default, default)))));
            World.Set(s, "familiarViewer", Scene<GartaRel.Familiars.FamiliarViewer>("familiar", f =>
                { World.Set(f, "icon", Image("familiar-icon")); World.Set(f, "button", Button("familiar-button")); }));
            World.Set(s, "passive", Wired<TalentStatusViewer>("passive"));
            World.Set(s, "talents", Many("tier", 2, n => Wired<TalentStatusViewer>(n)).ToList());
            World.Set(s, "equipped", Many("rune", 5, n => Wired<GartaRel.Enchant.RuneViewer>(n)));
            World.Set(s, "inGame", Go("hud", true));
            RunScene.Wire(s);
        });

        // The encyclopedia ("encyclopedia"): an armory tab (weapons grouped by class, with the class's mastery and talents)
        // and a bestiary tab (enemies grouped by biome); two talent and sub-talent slots, two fusion parts, two level lines.
        public static EncyclopediaUIController Encyclopedia(WeaponGroup[] weapons, BiomeGroup[] biomes) => Ui<EncyclopediaUIController>("encyclopedia", e =>
        {
            foreach (var g in weapons.Cast<EncyclopediaGroup>().Concat(biomes))
                (g.container, g.cg, g.button, g.toggle) = (Go("group", true), Scene<CanvasGroup>("group"), Button("group"), Image("toggle"));
            World.Set(e, "weaponData", weapons);
            World.Set(e, "enemyData", biomes);
            World.Set(e, "groups", Many("tab", 2, n => Go(n)));
            World.Set(e, "selectors", Many("selector", 2, n => Go(n)));
            World.Set(e, "buttons", Many("tab", 2, n => Button(n)));
            World.Set(e, "weaponViewerPrefab", Prefab<WeaponArmoryViewer>("WeaponViewer", "talent"));
            World.Set(e, "enemyViewerPrefab", Prefab<EnemyViewer>("EnemyViewer", "enemy"));
            World.Set(e, "weaponLevelTmps", Many("level", 2, n => Text(n)));
            foreach (var f in new[] { "talentViewers", "subTalentViewers" }) World.Set(e, f, Many(f, 2, n => Wired<GartaRel.Talents.InGameTalentViewer>(n, null, "talent")));
            World.Set(e, "fusionViewers", Many("fusion", 2, n => Wired<FusionViewer>(n)));
            foreach (var f in new[] { "masteryViewer", "subMasteryViewer" }) World.Set(e, f, Wired<MasteryViewer>(f));
            World.Set(e, "enemyAnimatorRT", Go("enemy", true).AddComponent<RectTransform>());
            RunScene.Wire(e);
        });

        // A loopback server answering like Google's translate endpoint (translate_a/single?client=gtx): the text `q`
        // marked with the target language `tl`, in Google's nested-array shape, at `url`.
        public static HttpListener GoogleTranslate(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener { Prefixes = { url + "/" } };
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var c = await listener.GetContextAsync();
                    var (q, tl) = (c.Request.QueryString["q"], c.Request.QueryString["tl"]);
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes($"[[[{JsonConvert.ToString($"[{tl}] {q}")},{JsonConvert.ToString(q)},null,null,10]],null,\"en\"]"));
                    c.Response.Close();
                }
            });
            return listener;
        }
    }
}
