/*
 * Shows the hero's current allies. AllyUIController rebuilds one AllyViewer per relationship
 * whenever an "ally-join" or "ally-remove" message arrives. Each AllyViewer fills its optional
 * labels and portrait from an Ally, follows its health through an event, and opens an ally tooltip
 * on hover.
 */
using System.Collections.Generic;
using com.ootii.Messages;
using Lean.Pool;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GartaRel.UI
{
    public class AllyUIController : MonoBehaviour
    {
        [SerializeField] private GameObject allyContainer;
        [SerializeField] private AllyViewer allyPrefab;
        /// <summary>
        /// Holds the viewers from the latest rebuild; they are despawned and replaced on each
        /// message.
        /// </summary>
        private readonly List<AllyViewer> _viewers = new List<AllyViewer>();

        private void Start()
        {
            // Both messages trigger a full rebuild rather than adding or removing a single entry.
            MessageDispatcher.AddListener("ally-join", AllyUpdate);
            MessageDispatcher.AddListener("ally-remove", AllyUpdate);
        }

        private void AllyUpdate(IMessage message)
        {
            foreach (var leanPool in _viewers)
            {
                LeanPool.Despawn(leanPool, 0f);
            }
            _viewers.Clear();
            foreach (var proxy in Hero.Instance.TalentProxy.Relationships)
            {
                // Creates one viewer per relationship, fed with the Ally component fetched from
                // that relationship entry.
                var instance = Object.Instantiate(allyPrefab, allyContainer.transform);
                instance.Init(proxy.GetComponent<Ally>());
                _viewers.Add(instance);
            }
        }
    }
    
    public class AllyViewer: MonoBehaviour 
    {
        /// <summary>
        /// Inspector toggles: hasTooltip gates the hover tooltip, and hasLevelLabel controls the
        /// localized "level" prefix.
        /// </summary>
        [SerializeField] private bool hasTooltip = true;
        [SerializeField] private bool hasLevelLabel = true;
        
        [SerializeField] private PXButton button;
        public PXButton Button => button;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI typeText;
        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private Image portraitImage;
        
        [SerializeField]
        private TextMeshProUGUI hpText;
        [SerializeField]
        private PXJuicyBar juicyBar;

        private Ally _ally;
        
        private void Start()
        {
            // The bar and the button are optional; a missing reference skips that setup.
            if (juicyBar != null)
            {
                juicyBar.Init(0);
            }

            if (button != null)
            {
                button.pointerEnter.action.AddListener(PointerEnterBehaviour);
            }
        }

        public void Init(Ally ally)
        {
            _ally = ally;

            // Draws the current health right away, so the viewer is correct before the first
            // change event.
            ally.health.OnHealthChangeNoValues += HealthUpdate;
            HealthUpdate();

            // Each label and the portrait are filled only when assigned, so one viewer prefab can
            // show any subset of them.
            if (nameText != null)
            {
                nameText.text = JALMEFEN.Language.Intl.Get(ally.intlID, ally.defaultName);
            }
            if (typeText != null)
            {
                typeText.text = JALMEFEN.Language.Intl.Get(ally.type.ToString().ToLower(), ally.type.ToString());
            }
            if (levelText != null)
            {
                // At level 3 this shows the translated "level" followed by " 3" with the label, or
                // just "3" without it.
                levelText.text = (hasLevelLabel ? JALMEFEN.Language.Intl.Get("level", "level") + " " : "") + ally.Level;
            }

            if (portraitImage != null)
            {
                portraitImage.sprite = ally.portrait;
            }
        }

        private void PointerEnterBehaviour()
        {
            // No tooltip opens before Init or when hasTooltip is off.
            if (_ally == null || !hasTooltip)
            {
                return;
            }

            TooltipManager.Instance.Open("ally", (RectTransform) transform);
            TooltipManager.Instance.SendData(_ally);
        }
        
        private void HealthUpdate()
        {
            if (juicyBar != null)
            {
                // Progress is the fraction Current / Max; for example, 30 of 120 gives 0.25.
                juicyBar.SetProgress(_ally.health.Attribute.Current / _ally.health.Attribute.Max);
            }

            if (hpText != null)
            {
                // Shows raw current and max values, for example "HP 30/120".
                hpText.text = $"HP {_ally.health.Attribute.Current}/{_ally.health.Attribute.Max}";
            }
        }
    }
}
