/*
 * Holds the talents attached to one entity and is the way to add and remove them. AddTalent reads
 * the Talent on a prefab and then either refreshes an existing copy or spawns a new instance up to
 * maxStacks. It checks the weapon and relic limits, appends the instance to talents and raises the
 * add events. Beside the instance list, talentMap keeps a per-id counter that successful adds and
 * refreshes raise and removals lower. Four GlobalProxyDataHolder stores share keyed values by
 * type, and proxies can be linked into a parent and children tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using AlmeTro;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;

namespace TalvoNo
{
    public class TalentProxy : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so each proxy gets a distinct number for the run.
        /// </summary>
        public int PK;
        public List<Talent> talents = new List<Talent>();
        public List<Talent> weaponlimit = new List<Talent>();
        public List<Talent> relicLimit = new List<Talent>();
        public List<string> ignoreList = new List<string>();
        /// <summary>
        /// Per-id counter kept apart from talents; it can differ from the number of listed
        /// instances, since a refresh raises it without adding one.
        /// </summary>
        public Dictionary<string, int> talentMap = new Dictionary<string, int>();
        public GameObject mock;
        public bool ignoreGift;
        public GlobalProxyDataHolder<string> GlobalStrings = new GlobalProxyDataHolder<string>();
        public GlobalProxyDataHolder<int> GlobalIntegers = new GlobalProxyDataHolder<int>();
        public GlobalProxyDataHolder<float> GlobalFloats = new GlobalProxyDataHolder<float>();
        public GlobalProxyDataHolder<GameObject> GlobalGameObjects = new GlobalProxyDataHolder<GameObject>();

        public TalentManipulationEvent OnAddTalent;
        public TalentManipulationEvent OnRemoveTalent;
        public FusionManipulationEvent OnAddFusion;
        
        [HideInInspector] public Hero hero;

        
        private void Awake()
        {
           PK = AutoIncrement.GetUniqueRuntimeNumber();
        }


        void Start()
        {
            hero = this.GetComponent<Hero>();
            // The key set here is removed again right after, so after Start the integer store
            // holds no FREZE_TIME entry.
            GlobalIntegers.Set("FREZE_TIME", 20);
            GlobalIntegers.Get("FREZE_TIME");
            GlobalIntegers.HasKey("FREZE_TIME");
            GlobalIntegers.Remove("FREZE_TIME");
        }

        public void MockTalent()
        {
            AddTalent(mock, this.gameObject);
        }

        /// <summary>
        /// Takes a prefab, not a live talent. The Talent on it decides whether an existing copy is
        /// refreshed or a new instance is spawned or instantiated at this proxy's position.
        /// </summary>
        public void AddTalent(GameObject mock, GameObject giftSender = null)
        {
            var talent = mock.GetComponent<Talent>();
            if (talent != null)
            {
                // Gifts are dropped only when ignoreGift is set and the id is listed.
                if (ignoreGift && ignoreList.Contains(talent.id))
                {
                    return;
                }
            }

            // Computed once before any spawning, so a new weapon past the limit is turned away
            // before an instance exists.
            bool weaponSlotsFull = talent.talentType == TalentType.Weapon && weaponlimit.Count >= GameAssets.Instance.maxWeaponsCount;   // a weapon past the limit is not spawned

            // Refreshable talents keep at most one instance; a second add renews the existing one
            // instead of stacking.
            if (talent.isRefreshable)
            {
                //lets try to find if we already have this talent
                Talent t = talents.FirstOrDefault((t) => t.id == talent.id);
                if (t != null)
                {
                    //if we already have the talent and its marked as refreshable, we need to just refresh the duration
                    t.Refresh(this, giftSender);
                    RegisterWeakReference(talent.id);
                    // Returns before the add events below, so a refresh raises neither OnAddFusion
                    // nor OnAddTalent.
                    return;
                }
                else
                {
                    if (weaponSlotsFull)
                    {
                        return;
                    }
                    var go = (talent.poolable
                        ? LeanPool.Spawn(mock, this.transform.position, Quaternion.identity)
                        : Instantiate(mock, this.transform.position, Quaternion.identity));
                    // From here talent is the live instance, not the prefab's component.
                    talent = go.GetComponent<Talent>();
                    RegisterWeakReference(talent.id);
                    talent.Init(this, giftSender);
                }
            }
            else
            {
                // Non-refreshable talents stack. With maxStacks 3 and two copies found, a third is
                // spawned and both older copies are refreshed; with three found, nothing happens.
                var found = talents.FindAll((t) => t.id == talent.id);

                //we have too much of this buff already, we should not add more
                if (found.Count >= talent.maxStacks || weaponSlotsFull)
                {
                    return;
                }
                else
                {
                    var go = (talent.poolable
                        ? LeanPool.Spawn(mock, this.transform.position, Quaternion.identity)
                        : Instantiate(mock, this.transform.position, Quaternion.identity));
                    talent = go.GetComponent<Talent>();
                    talent.Init(this, giftSender);
                    RegisterWeakReference(talent.id);

                    // Existing stacks are renewed whenever a new one joins.
                    foreach (var f in found)
                    {
                        f.Refresh(this, giftSender);
                    }
                }
            }

            if (talent != null)
            {
                switch (talent.talentType)
                {
                    case TalentType.Weapon:
                    case TalentType.Fusion:
                        // The weapon limit applies only to weapons; fusions share the case but
                        // pass straight to the add.
                        if (weaponlimit.Count >= GameAssets.Instance.maxWeaponsCount && talent.talentType == TalentType.Weapon)
                        {
                            Debug.Log(talent.name + " ta com o tipo de talento marcado errado ein patrão");
                            break;
                        }

                        talents.Add(talent);
                        break;
                    case TalentType.Relic:
                        if (relicLimit.Count >= GameAssets.Instance.maxRelicsCount)
                        {
                            Debug.Log(talent.name + " ta com o tipo de talento marcado errado ein patrão");
                            break;
                        }
                        talents.Add(talent);

                        break;
                    case TalentType.Artifact:
                    case TalentType.TalentTree:
                    case TalentType.Effect:
                    case TalentType.Hidden:
                    case TalentType.Racial:
                    case TalentType.Glyph:
                    case TalentType.Rune:
                    case TalentType.Ability:
                    case TalentType.Page:
                    case TalentType.Curse:
                    case TalentType.Ultimate:
                        talents.Add(talent);
                        break;
                    default:
                        Debug.Log(talent.name + " ta com o tipo de talento marcado errado ein patrão");
                        break;
                }

                // Listener errors are logged rather than thrown out of AddTalent; if OnAddFusion
                // throws, OnAddTalent is skipped.
                try
                {
                    // Raised for every talent type that reaches this point, with the live
                    // instance.
                    OnAddFusion?.Invoke(talent);
                    OnAddTalent?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public void RegisterWeakReference(string talentId)
        {
            if (talentMap.ContainsKey(talentId))
            {
                talentMap[talentId]++;
            }
            else
            {
                talentMap.Add(talentId, 1);
            }
        }

        /// <summary>
        /// Resets an existing count to 1 instead of adding to it.
        /// </summary>
        public void RefreshWeakReference(string talentId)
        {
            if (talentMap.ContainsKey(talentId))
            {
                talentMap[talentId] = 1;
            }
            else
            {
                talentMap.Add(talentId, 1);
            }
        }

        public void RemoveWeakReference(string talentId, bool zeroFill = false)
        {
            if (talentMap.ContainsKey(talentId))
            {
                // Lowering never goes below zero: 2 becomes 1, 1 and 0 both become 0. The entry
                // stays in the map, and an unknown id is ignored.
                var count = Mathf.Clamp(talentMap[talentId] - 1, 0, 9999);
                talentMap[talentId] = zeroFill ? 0 : count;
            }
        }

        /// <summary>
        /// With removeAll, the counter drops to zero and every instance with the id leaves talents
        /// and weaponlimit. Otherwise the counter drops by one and only instances matching both id
        /// and sk are removed. OnRemoveTalent is raised either way, even when nothing matched.
        /// </summary>
        public void RemoveTalentFromProxyLists(string id, int sk, bool removeAll = false)
        {
            if (removeAll)
            {
                RemoveWeakReference(id, true);
                talents.RemoveAll((t) => t != null && t.id == id);
                weaponlimit.RemoveAll((t) => t != null && t.id == id);
            }
            else
            {
                RemoveWeakReference(id);
                talents.RemoveAll((t) => t != null && t.id == id && t.sk == sk);
                weaponlimit.RemoveAll((t) => t != null && t.id == id && t.sk == sk);
            }

            OnRemoveTalent?.Invoke();
        }

        /// <summary>
        /// Checks the live instance list; HasTalentFromWeakReference reads the counter instead.
        /// </summary>
        public bool HasTalent(string id)
        {
            return talents.Count((t) => t != null && t.id == id) > 0;
        }

        public int HasTalentFromWeakReference(string id)
        {
            if (talentMap.ContainsKey(id))
            {
                return talentMap[id];
            }

            return 0;
        }

        public int BlessingCount()
        {
            // Counts weaponlimit entries, not talents.
            return weaponlimit.Count;
        }

        /// <summary>
        /// Does nothing here; a subclass may override both listener methods.
        /// </summary>
        public virtual void AddListener(TriggerType trigger, TalentProxyEvent ev)
        {
        }

        public virtual void RemoveListener(TriggerType trigger, TalentProxyEvent ev)
        {
        }

        public TalentProxy parent;
        public List<TalentProxy> children = new List<TalentProxy>();

        /// <summary>
        /// A proxy with a parent sees only that parent; a root gets its own children list itself,
        /// so changes to the result change children.
        /// </summary>
        public List<TalentProxy> Relationships =>
            parent != null ? new List<TalentProxy> { parent } : children;

        public void AddChild(TalentProxy talentProxy)
        {
            // Sets both sides of the link.
            talentProxy.parent = this;
            children.Add(talentProxy);
        }

        public void RemoveChild(TalentProxy talentProxy)
        {
            talentProxy.parent = null;
            children.Remove(talentProxy);
        }


    }
}
