/*
 * Tracks the hero's allies, counting their slots per AllyType against limits held as FloatStat
 * objects, and keeps a separate list of familiars. AddSummon activates and revives an ally if
 * needed, lists it, starts its weapon, links its TalentProxy under the hero's and notifies
 * listeners. RemoveSummon undoes the listing and the link, keeps the removed GameObject inactive
 * in lastRemovedAlly and destroys the one kept before. Ally.OnDeath uses RemoveSummon's result to
 * decide whether to destroy itself.
 */
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Keeps the hero's followers: the allies summoned or recruited (counted in slots against a limit per ally type)
    /// and the familiars (SummonFollower).
    /// </summary>
    public class ScarletSummonManager : MonoBehaviour
    {
        public static ScarletSummonManager Instance;

        /// <summary>
        /// Base values for the stats built on the first MaxSize call; changing them afterwards has
        /// no effect.
        /// </summary>
        [SerializeField] private float championLimit = 99;
        [SerializeField] private float summonLimit = 3;
        [SerializeField] private float sentryLimit = 1;

        public List<Ally> allies = new List<Ally>();
        public List<SummonFollower> followers = new List<SummonFollower>();

        /// <summary>
        /// At most one removed ally is kept, because RemoveSummon destroys the previous one.
        /// </summary>
        [HideInInspector] public GameObject lastRemovedAlly;

        /// <summary>
        /// Raised by AddSummon and RegisterFollower, not on removal.
        /// </summary>
        public event System.Action OnAddFollower;

        public int currentSize => CurrentSize(AllyType.Summon).Current;

        private Dictionary<AllyType, FloatStat> _maxSizes;

        private void Awake()
        {
            Instance = this;
        }

        public FloatStat MaxSize(AllyType type)
        {
            if (_maxSizes == null)
            {
                _maxSizes = new Dictionary<AllyType, FloatStat>
                {
                    [AllyType.Champion] = new FloatStat("ChampionLimit", championLimit, 0, float.MaxValue),
                    [AllyType.Summon] = new FloatStat("SummonLimit", summonLimit, 0, float.MaxValue),
                    [AllyType.Sentry] = new FloatStat("SentryLimit", sentryLimit, 0, float.MaxValue),
                };
            }

            return _maxSizes[type];
        }

        public IntStat CurrentSize(AllyType type)
        {
            // Destroyed allies compare equal to null in Unity and are purged before counting.
            allies.RemoveAll(a => a == null);
            // Builds a new IntStat on each call holding the summed slots, e.g. two allies of the
            // type with 1 and 2 slots give 3.
            return new IntStat(type + "Size", allies.Where(a => a.type == type).Sum(a => a.slots), 0, int.MaxValue);
        }

        public bool CanSummonAlly(Ally ally)
        {
            // Example: with a summon limit of 3 and 2 slots used, an ally of 1 slot fits (3 <= 3)
            // but one of 2 does not; AddSummon does not check this itself.
            return CurrentSize(ally.type).Current + ally.slots <= MaxSize(ally.type).Current;
        }

        public void AddSummon(Ally ally)
        {
            // a replica of lastRemovedAlly comes inactive and dead
            if (!ally.gameObject.activeSelf)
            {
                // Activation comes first so that Revive, and StartCoroutine inside UseWeapon, act
                // on an active object.
                ally.gameObject.SetActive(true);
            }

            if (ally.health.isDead)
            {
                ally.health.Revive();
            }

            var hero = Hero.Instance;
            ally.hero = hero;
            allies.Add(ally);
            ally.UseWeapon(null, 0f);   // a summon fights the enemy its follower chases from the start

            var proxy = ally.GetComponent<TalentProxy>();
            // The Contains check keeps a re-added proxy from being linked twice.
            if (proxy != null && !hero.TalentProxy.children.Contains(proxy))
            {
                hero.TalentProxy.AddChild(proxy);
            }

            hero.TalentProxy.SimpleCallOnPostAddFollower(BuildAction(ally));
            OnAddFollower?.Invoke();
            com.ootii.Messages.MessageDispatcher.SendMessage("ally-join", 0f);
        }

        /// <summary>
        /// Takes a dead ally out of the summons; the last one removed is kept, inactive, to be replicated.
        /// </summary>
        public bool RemoveSummon(Ally ally)
        {
            // Returns false for an ally not in the list, which Ally.OnDeath then destroys.
            if (!allies.Remove(ally))
            {
                return false;
            }

            var hero = Hero.Instance;
            var proxy = ally.GetComponent<TalentProxy>();
            if (proxy != null && hero != null)
            {
                hero.TalentProxy.RemoveChild(proxy);
            }

            if (lastRemovedAlly != null && lastRemovedAlly != ally.gameObject)
            {
                Destroy(lastRemovedAlly);
            }

            lastRemovedAlly = ally.gameObject;
            // Deactivated rather than destroyed, so the GameObject stays available through
            // lastRemovedAlly.
            ally.gameObject.SetActive(false);

            if (hero != null)
            {
                hero.TalentProxy.SimpleCallOnRemoveFollower(BuildAction(ally));
            }

            com.ootii.Messages.MessageDispatcher.SendMessage("ally-remove", 0f);
            return true;
        }

        public void RegisterFollower(SummonFollower follower)
        {
            followers.Add(follower);
            follower.Init();
            OnAddFollower?.Invoke();
        }

        public void RemoveFollower(int pk)
        {
            // Also drops destroyed entries, and every follower with that pk is removed.
            followers.RemoveAll(f => f == null || f.pk == pk);
        }

        private PipelinelessRawDataAction BuildAction(Ally ally)
        {
            var action = new PipelinelessRawDataAction("Summon", 0, Hero.Instance.gameObject, ally.gameObject);
            action.SetActionType("Summon");
            action.SetGameObject(ally.gameObject);
            return action;
        }
    }
}
