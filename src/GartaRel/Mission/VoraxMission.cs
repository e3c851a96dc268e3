/*
 * Builds the objective text for a Vorax fight from the Health component on the same object and its
 * VoraxInstance: title, description, a hit counter coloured by how close it is to the limit, and a
 * health percentage.
 */
using System.Globalization;
using JALMEFEN.Language;
using TALSAREL.Instances;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Mission
{
    public class VoraxMission:GameMission
    {
        [SerializeField]
        protected string id;
        [SerializeField] 
        protected string defaultId;
        [SerializeField]
        protected string defaultDescription;

        [SerializeField] 
        protected Color normalHits;
        [SerializeField]
        protected Color dangerousHits;

        private Health _health;
        private VoraxInstance _vorax;

        private const string TitleColor = "#F23D3D";
        private const string DescriptionColor = "#C2B49E";
        
        private void Awake()
        {
           _health = GetComponent<Health>();
        }

        public override string ToString()
        {
           // The VoraxInstance is fetched on the first call and kept.
           if (_vorax == null)
           {
              _vorax = GetComponent<VoraxInstance>();
           }
           var health = _health.Attribute;
           // Health is shown over the top 40% of Max: Current at Max gives 100, at 0.8 of Max 50,
           // and at 0.6 of Max 0.
           var currentPercent = ((health.Current - health.Max * .6f) / health.Max * 100);
           float porcentagem = currentPercent / 40 * 100;
           // drainCounter / maxHits blends from normalHits toward dangerousHits, e.g. 3 of 6 hits
           // gives the midpoint colour.
           string hitColor = "#" + ColorUtility.ToHtmlStringRGB(Color.Lerp(normalHits, dangerousHits, (float)_vorax.drainCounter/_vorax.maxHits));
           return 
              "<uppercase>" + $"<color={TitleColor}>" + Intl.Get(id, defaultId) + "</uppercase>\n" +
              $"<size=14> - <color={DescriptionColor}>" + Intl.Get(id + "-description", defaultDescription) + "\n" +
              $" - <color={ hitColor }>{ Intl.Get("hits", "Hits")} ({ _vorax.drainCounter}/{ _vorax.maxHits})\n" +
              $" - <color={DescriptionColor}>{ Intl.Get("health", "Health")} ({ porcentagem.ToString("0.#", CultureInfo.CurrentCulture) }%)\n";
        }
    }
}
