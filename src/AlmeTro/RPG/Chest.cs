/*
 * A chest opens when a collider tagged LootSensor enters its trigger. It counts the chest, waits
 * until no UI is active, plays the open animation and waits `time` seconds. It then asks the
 * Shuffler for talents, shows them on the chest UI with a gold amount that depends on how many
 * were drawn, opens the "chest" UI screen, credits the gold and destroys itself. An arrow from
 * ChestUIController follows the chest from enable until opening.
 */
using System.Collections.Generic;
using Lean.Pool;
using JALMEFEN.UI;
using Dravirel.Helpers;
using GartaRel;
using TMPro;
using UnityEngine;
using GartaRel.UI;
using JALMEFEN.Settings;
using AlmeTro.Talents;
using Random = Unity.Mathematics.Random;

#pragma warning disable CS0414

namespace AlmeTro.RPG
{
    public class Chest : MonoBehaviour
    {
        public float time;
        public Animator animator;
        /// <summary>
        /// The trigger name is hashed once for all chests, so SetTrigger does not look up the
        /// string on each call.
        /// </summary>
        private static readonly int Open = Animator.StringToHash("Open");
        private int _gold;
        public GameObject arrow;

        public void OnEnable()
        {
            // Removing any arrow left from an earlier enable before asking for a new one keeps at
            // most one arrow per chest.
            DestroyArrow();
            arrow = ChestUIController.Instance.Follow(transform);
        }

        private void DestroyArrow()
        {
            try
            {
                if (arrow != null)
                {
                    Destroy(arrow);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        private System.Collections.IEnumerator OpenChest()
        {
            DestroyArrow();
            // Opening is deferred while another UI is active, so the chest screen is not stacked
            // on top of it.
            if (UIManager.Instance.UIIsActive) yield return StartCoroutine(UiQueuedOpening());
            animator.SetTrigger(Open);
            yield return new WaitForSeconds(time);
            
            if (Shuffler.Instance != null)
            {
                var talents = Shuffler.Instance.Get(true);
                
                ChestUIController.Instance.Init(talents);

                // The gold range depends on the number of talents drawn; for example, 3 talents
                // give PXDice.Range(120, 200). For a count other than 1, 3 or 5, _gold is not
                // assigned here and keeps its previous value.
                switch (talents.Count)
                {
                    case 1:
                        _gold = PXDice.Range(90, 120);
                        ChestUIController.Instance.gold.text = _gold.ToString();
                        break;
                    case 3:
                        _gold = PXDice.Range(120, 200);
                        ChestUIController.Instance.gold.text = _gold.ToString();
                        break;
                    case 5:
                        _gold = PXDice.Range(200, 350);
                        ChestUIController.Instance.gold.text = _gold.ToString();
                        break;
                }
            }
            else
            {
                // Without a Shuffler, no talents are shown and no gold is credited.
                _gold = 0;
            }
            
            UIManager.Instance.Open("chest");
            
            GameManager.Instance.gold += _gold;
                
            // Destroying the chest here also ends this coroutine, since it runs on this object.
            Destroy(gameObject);
        }

        private System.Collections.IEnumerator UiQueuedOpening()
        {
            yield return new WaitUntil(() => !UIManager.Instance.UIIsActive);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Each LootSensor entry increments the count and starts another OpenChest run.
            if (other.gameObject != null && other.gameObject.tag.Equals("LootSensor"))
            {
                if (GameManager.Instance != null)
                {
                    GameManager.Instance.chestCount++;
                }
                StartCoroutine(OpenChest());
            }
        }
    }
}
