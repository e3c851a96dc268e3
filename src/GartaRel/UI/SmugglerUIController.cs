/*
 * Runs the smuggler shop screen, where one shining coin buys one level of one of two stats.
 * Opening the screen fades the canvas in, looks up the stat pair configured for the current map,
 * initializes the two deal viewers, and then pops in each viewer that is not sold out with a scale
 * tween. A purchase can come from a viewer click or from the SelectionOne and SelectionTwo inputs.
 * It spends a coin, increments the saved deal count, asks the hero to re-check its deals and
 * closes the UI, whose Close broadcasts "smuggler-exit" to the in-world smuggler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.Stats;
using JALMEFEN.UI;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    [Serializable]
    public class DealSetting
    {
        public string map;
        public TOSRpg.ExistingStats firstStat;
        public TOSRpg.ExistingStats secondStat;
    }

    [Serializable]
    public class StatSprite
    {
        public TOSRpg.ExistingStats stat;
        public Sprite sprite;
    }

    [Serializable]
    public class StatDeal
    {
        public TOSRpg.ExistingStats stat;
        public AttributeType type;
        public float value;
    }

    public class SmugglerUIController : UIController
    {
        /// <summary>
        /// Assigned in Awake; DealViewer reads StatValues through it while initializing.
        /// </summary>
        public static SmugglerUIController Instance;
        /// <summary>
        /// Maximum number of purchases per stat, passed to every viewer.
        /// </summary>
        [SerializeField] private int limit = 100;
        [SerializeField] private DealSetting[] data;
        /// <summary>
        /// One entry per stat, giving the amount and AttributeType shown in a deal's description;
        /// looked up by stat with FirstOrDefault.
        /// </summary>
        [SerializeField] private StatDeal[] statIncrease;
        [SerializeField] private DealViewer[] viewers;
        [SerializeField] private StatSprite[] statsSprites;

        [SerializeField] private TextMeshProUGUI shiningAmountTmp;

        public Ease fadeEase = Ease.InQuad;
        public float fadeDuration = .15f;

        public Ease scaleEase = Ease.InCubic;
        public float scaleDuration = .1f;
        public float startScale = 3;
        public float delayToNextScale = .2f;

        public StatDeal[] StatValues => statIncrease;

        private bool _loaded;

        private void Awake()
        {
            Instance = this;
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Shortcut inputs map to viewer indices 0 and 1; Select ignores them until the screen
            // is loaded and active.
            PXInputManager.Input.UI.SelectionOne.performed += _ => { Select(0); };
            PXInputManager.Input.UI.SelectionTwo.performed += _ => { Select(1); };
            foreach (var viewer in viewers)
            {
                viewer.Clicked += Clicked;
            }
        }

        public override void Open()
        {
            base.Open();
            // Reset so that input selections are ignored until a scale tween completes.
            _loaded = false;
            canvasGroup.alpha = 0;
            // SetUpdate(true) runs the fade on unscaled time, so it still plays when the game's
            // time scale is zero.
            canvasGroup.DOFade(1, fadeDuration).SetEase(fadeEase).SetUpdate(true).timeScale = 1;
            Init();
            StartCoroutine(StartTween());
        }

        public override void Close()
        {
            MessageDispatcher.SendMessage("smuggler-exit");
            base.Close();
        }

        private void Init()
        {
            // The setting is matched on the current map id, and each viewer's sprite is found by
            // its stat in statsSprites.
            var setting = data.FirstOrDefault(d => d.map == ScarletScale.CurrentMapId);
            var first = setting.firstStat;
            var second = setting.secondStat;
            viewers[0].Init(first, limit, statsSprites.FirstOrDefault(s => s.stat == first).sprite);
            viewers[1].Init(second, limit, statsSprites.FirstOrDefault(s => s.stat == second).sprite);
            shiningAmountTmp.text = ScarletSave.Instance.shiningCoin.ToString();
        }

        private IEnumerator StartTween()
        {
            // The first pass hides every viewer that is not sold out and disables its button. The
            // second pass scales them in, waiting a real-time delay after each one. The third pass
            // re-enables the buttons only after all viewers have appeared.
            foreach (var viewer in viewers)
            {
                if (viewer.SoldOut)
                {
                    continue;
                }
                viewer.gameObject.SetActive(false);
                viewer.Button.interactable = false;
            }

            foreach (var viewer in viewers)
            {
                if (viewer.SoldOut)
                {
                    continue;
                }
                Obj(viewer.GetComponent<RectTransform>(), viewer);
                yield return new WaitForSecondsRealtime(delayToNextScale);
            }
            foreach (var viewer in viewers)
            {
                if (viewer.SoldOut)
                {
                    continue;
                }
                viewer.Button.interactable = true;
            }
        }

        private void Obj(RectTransform r, DealViewer l)
        {
            r.gameObject.SetActive(true);
            r.localScale = Vector3.one * startScale;
            // Any completed tween sets _loaded, so input selection opens as soon as the first
            // viewer finishes scaling.
            r.DOScale(1, scaleDuration).SetEase(scaleEase).SetUpdate(true).OnComplete(() => { _loaded = true; })
                .timeScale = 1;
            AudioManager.Play("drop");
        }

        private void Select(int index)
        {
            // Guards the input path: nothing happens before a tween completes, while the screen is
            // inactive, or on a sold-out deal.
            if (!_loaded || !Active || viewers[index].SoldOut)
            {
                return;
            }

            Clicked(viewers[index]);
        }

        private void Clicked(DealViewer viewer)
        {
            // The price is one coin, matching the "1" that each viewer shows.
            if (ScarletSave.Instance.shiningCoin >= 1) //Comprar
            {
                AudioManager.Play("talent-upgrade");
                ScarletSave.Instance.shiningCoin--;
                MessageDispatcher.SendMessage("a_limited_vendor");
                // The deal count is indexed by the stat's enum value, the same slot that
                // DealViewer.Init reads.
                ScarletSave.Instance.deals[(int)viewer.Stat]++;
                Hero.Instance.CheckDeals();
                UIManager.Instance.Close(false);
            }
            else
            {
                AudioManager.Play("error");
                viewer.Poor();
            }
        }
    }
}
