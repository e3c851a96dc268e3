/*
 * Pooled pickup for XP, gold, nightshards, blood gems and mission potions. There are two ways to
 * collect it. Once target is set, Update calls PickUp, which bounces the item away from Pos and
 * tweens it in until OnCompleteAtAll credits it. Or an "XupXup" message makes Update steer it
 * toward Pos each frame, crediting it within 0.8 units. mixing, isMixable, moving and dropTimespan
 * are shared with the mixer classes.
 */
using System;
using com.ootii.Messages;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using GartaRel.Allies.Mission;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class XPPickUp : MonoBehaviour, IScarletPickUp
   {
      public int ID;
      /// <summary>
      /// XP per pickup by game minute, from 15 at minute 0 to 500 at minute 30; the keys have flat
      /// tangents, so minute 15 evaluates to 257.5.
      /// </summary>
      public AnimationCurve xpPerGameMinute = new AnimationCurve(
         new Keyframe(0, 15),
         new Keyframe(30, 500));

      public float backwardsDistance = 1.25f;
      public float backwardsDuration = 0.3f;
      public float timeGoingToHero = 0.2f;
      public Transform target;
      public float xupXupSpeed = 4;
      public Ease ease = Ease.InQuad;
      public CurrencyType type;

      /// <summary>
      /// Floors the curve at Time.time in minutes, counted from application start, so 257.5 becomes
      /// 257. Gold and nightshard rewards also start from this value.
      /// </summary>
      public int XPAmount => Mathf.FloorToInt(xpPerGameMinute.Evaluate(Time.time / 60f));

      private Vector3 Pos
      {
         get
         {
            if (target != null) return target.position;

            return ScarletController.Instance.transform.position;
         }
      }

      public bool moving;
      private MMFeedbacks _pickUpFeedback;

      private void Awake()
      {
         // The listener is added here and removed only in OnDestroy, so it stays registered while
         // the pooled object is inactive.
         ID = AutoIncrement.GetUniqueRuntimeNumber();
         _pickUpFeedback = GetComponent<MMFeedbacks>();
         MessageDispatcher.AddListener("XupXup", OnXupXup);
      }

      private void Start()
      {
         GameManager.Instance.AddOnPickupList(this);
      }

      public int amount = 1;

      /// <summary>
      /// Called on spawn or merge. dropTimespan starts the four-second wait before
      /// PickupMixerSensor may merge this pickup, and mixing is reset.
      /// </summary>
      public void Init(int amount = 1)
      {
         dropTimespan = Time.time;
         this.amount = amount;
         mixing = false;
         if (isMixer)
         {
            // With ten phases, amount 5 shows phases[5] and cannot be remerged; amount 20 shows
            // phases[9] and can.
            spriteRenderer.sprite = phases[Mathf.Clamp(this.amount, 0, phases.Length - 1)];
            isMixable = this.amount >= 9;
         }
      }

      public bool isXupXup;
      public bool activated = false;

      [Header("Unloackable")] public bool throwUnlockableEventOnPickup = false;

      public string unlockableEvent;

      private void OnXupXup(IMessage rmessage)
      {
         // Pickups being merged ignore the pull, so the merge tween is not disturbed.
         if (mixing) return;
         // Inactive pickups still get the message; only those still flagged activated are
         // re-enabled, and activated is cleared before every despawn.
         if (activated)
         {
            gameObject.SetActive(true);
         }

         isXupXup = true;
         moving = true;
      }


      private void Update()
      {
         if (isXupXup)
         {
            // Steps xupXupSpeed units per second toward Pos; at 4 and 60 frames per second that is
            // about 0.067 units a frame.
            transform.position += (Pos - transform.position).normalized * (Time.deltaTime * xupXupSpeed);
            if (Vector2.Distance(Pos, transform.position) < 0.8f)
            {
               isXupXup = false;
               moving = false;

               float multiplier = 1;

               // Corruption level times 1.1, held between 2 and 8: level 0 gives 2, level 3 gives
               // 3.3 and level 10 gives 8. It scales gold, nightshards and blood gems but not XP.
               multiplier = Mathf.Clamp(ScarletScale.Instance.currentCorruptionLevel * 1.1f, 2, 8);

               switch (type)
               {
                  case CurrencyType.XP:
                     LevelManager.Instance.SendXP(XPAmount * amount);
                     ScarletGathering.Instance.PlayPickUpFeedback(true, false, false, false);
                     break;
                  case CurrencyType.Gold:
                     // With XPAmount 15, CachedGoldScale 20 and Greed 10, this gives 15 + ceil(3)
                     // + ceil(1.5) = 20; times amount 2 and multiplier 2, that is 80 gold.
                     GameManager.Instance.gold += (XPAmount +
                                                   Mathf.Ceil(XPAmount *
                                                              (ScarletScale.Instance.CachedGoldScale / 100f)) +
                                                   Mathf.Ceil(XPAmount * (Hero.Instance.Stats.GetFloatStat("Greed")
                                                                              .Current / 100))) * amount * multiplier;
                     ScarletGathering.Instance.PlayPickUpFeedback(true, false, true, false);
                     break;
                  case CurrencyType.Nightshard:
                     GameManager.Instance.nightShards += (XPAmount +
                                                          Mathf.Ceil(XPAmount *
                                                                     (ScarletScale.Instance.CachedNightshardScale /
                                                                      100f)) +
                                                          Mathf.Ceil(XPAmount *
                                                                     (Hero.Instance.Stats
                                                                         .GetFloatStat("Greed")
                                                                         .Current / 100))) * amount * multiplier;
                     ScarletGathering.Instance.PlayPickUpFeedback(true, false, false, true);
                     break;
                  case CurrencyType.Bloodgem:
                     GameManager.Instance.bloodGem += 1 * multiplier;
                     ScarletGathering.Instance.PlayPickUpFeedback(true, false, true, false);
                     break;
                  case CurrencyType.MoonPotion:
                     AlchemistMission.Instance.MoonCollected();
                     break;
                  case CurrencyType.SunPotion:
                     AlchemistMission.Instance.SunCollected();
                     break;
                  case CurrencyType.BloodPotion:
                     VampireMission.Instance.OnPotion();
                     break;
                  default:
                     // Any other currency type throws before the flags are cleared or the object
                     // is despawned.
                     throw new ArgumentOutOfRangeException();
               }

               activated = false;
               LeanPool.Despawn(gameObject, 0f);
               return;
            }
         }

         // PickUp runs every frame while target is set; its moving and mixing guard lets only the
         // first call start the sequence.
         if (target != null)
            PickUp();
      }

      private void OnDestroy()
      {
         MessageDispatcher.RemoveListener("XupXup", OnXupXup);
      }

      /// <summary>
      /// Pool reuse resets movement state. OnDisable clears mixing and makes non-mixer pickups
      /// mixable again, while mixer pickups keep what Init gave them.
      /// </summary>
      private void OnEnable()
      {
         isXupXup = false;
         moving = false;
      }


      private void OnDisable()
      {
         mixing = false;
         if (!isMixer)
         {
            isMixable = true;
         }
      }

      public void PickUp()
      {
         if (!moving && !mixing)
         {
            // The unlockable message is sent inside a try, so a failure there is logged and the
            // pickup still moves.
            try
            {
               if (throwUnlockableEventOnPickup)
               {
                  MessageDispatcher.SendMessage(this.gameObject, unlockableEvent, 1, 0f);
               }
            }
            catch (Exception e)
            {
               Debug.LogError(e);
             
            }

            // The pickup first backs away from Pos: at (2, 0) with Pos at the origin and
            // backwardsDistance 1.25, it goes to (3.25, 0), then Action flies it in.
            moving = true;
            var calculated = (transform.position - Pos).normalized;
            Vector3 backTarget =
               new Vector3(calculated.x * backwardsDistance + transform.position.x,
                  transform.position.y + calculated.y * backwardsDistance, 0);
            transform.DOMove(backTarget, backwardsDuration).OnComplete(Action);
            _pickUpFeedback.PlayFeedbacks();
         }
      }

      /// <summary>
      /// Pos is read once per tween, so the pickup flies to where the target stood when the tween
      /// began. With a target, timeGoingToHero acts as a speed; without one, it is a duration in
      /// seconds.
      /// </summary>
      private void Action()
      {
         (isXupXup
            ? transform.DOMove(Pos, xupXupSpeed).SetSpeedBased(true).SetEase(ease)
            : target == null
               ? transform.DOMove(Pos, timeGoingToHero).SetEase(ease)
               : transform.DOMove(Pos, timeGoingToHero).SetSpeedBased(true).SetEase(ease)).OnComplete(OnCompleteAtAll);
      }

      /// <summary>
      /// Credits the pickup by the same rules as the XupXup branch in Update.
      /// </summary>
      private void OnCompleteAtAll()
      {
         var multiplier = 1f;
         // If reading the corruption level throws, the multiplier stays 1 instead of the usual
         // minimum of 2.
         try
         {
            multiplier = Mathf.Clamp(ScarletScale.Instance.currentCorruptionLevel * 1.1f, 2, 8);
         }
         catch (Exception)
         {
        
         }

         switch (type)
         {
            case CurrencyType.XP:
               LevelManager.Instance.SendXP(XPAmount * amount);
               ScarletGathering.Instance.PlayPickUpFeedback(true, false, false, false);
               break;
            case CurrencyType.Gold:
               var gold = (XPAmount 
                           + Mathf.Ceil(XPAmount * (ScarletScale.Instance.CachedGoldScale / 100f)) 
                           + Mathf.Ceil(XPAmount * (Hero.Instance.Stats.GetFloatStat("Greed").Current / 100))) 
                          * amount * multiplier;
               GameManager.Instance.gold += gold ;
               ScarletGathering.Instance.PlayPickUpFeedback(true, false, true, false);
               break;
            case CurrencyType.Nightshard:
               GameManager.Instance.nightShards += (XPAmount 
                                                    + Mathf.Ceil(XPAmount * (ScarletScale.Instance.CachedNightshardScale / 100f)) 
                                                    + Mathf.Ceil(XPAmount *
                                                       (Hero.Instance.Stats.GetFloatStat("Greed").Current / 100)))
                                                   * amount * multiplier;
               ScarletGathering.Instance.PlayPickUpFeedback(true, false, false, true);
               break;
            case CurrencyType.Bloodgem:
               GameManager.Instance.bloodGem += 1 * multiplier;
               ScarletGathering.Instance.PlayPickUpFeedback(true, false, true, false);
               break;
            case CurrencyType.MoonPotion:
               AlchemistMission.Instance.MoonCollected();
               break;
            case CurrencyType.SunPotion:
               AlchemistMission.Instance.SunCollected();
               break;
            case CurrencyType.BloodPotion:
               VampireMission.Instance.OnPotion();
               break;
            default:
               throw new ArgumentOutOfRangeException();
         }

         activated = false;
         // The plain pickup feedback plays after every currency, on top of any type-specific call
         // above.
         ScarletGathering.Instance.PlayPickUpFeedback(true, false, false, false);
         LeanPool.Despawn(gameObject, 0f);
      }

      /// <summary>
      /// isMixer marks merged pickups, whose sprite and isMixable come from Init.
      /// </summary>
      public bool isMixer;

      [Header("Mixer")] public bool isMixable = true;
      public Sprite[] phases = new Sprite[10];
      public SpriteRenderer spriteRenderer;
      public float dropTimespan;
      public bool mixing;
   }
}
