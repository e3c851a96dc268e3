/*
 * Fires a skill in response to pipeline events, choosing the launch point from the event type and
 * the start flags. The skill is cloned from skillPrefab under the object tagged SkillHolder. Awake
 * creates the instance and Setup wires its hitbox to the owner, with pure damage if requested, so
 * Setup depends on Awake having run. Act sets damage and gift, then launches; Dispose destroys the
 * instance. Summon, gift, death and damage events each have their own launch rules, and any other
 * event launches from the skill owner or the hero.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using TalvoNo;
using System.Collections.Generic;
using AlmeTro.ActionPipelineActions;
using UnityEngine;
using LifeCycleHook = TalvoNo.LifeCycleHook;
using Action = TalvoNo.Action;

namespace AlmeTro.RPG
{
    public class SkillAction : Action
    {
        [Header("Skill Settings")]
        public GameObject skillPrefab;
        /// <summary>
        /// One skill instance is reused for every trigger, so its damage and gift values carry over
        /// between calls.
        /// </summary>
        private GameObject _skillInstance;
        private Skill      _skill;
        
        [SerializeField] public bool startOnAlly;
        [SerializeField] public bool startOnTarget;
        [SerializeField] public bool startOnHero;
        [SerializeField] public bool startOnSelf;
        [SerializeField] public bool scaleDmg;
        [SerializeField] public bool pureDmg;
        [SerializeField] public bool scaleGift;
        [SerializeField] public bool replicateGift;
        [SerializeField] public List<GameObject> giftPrefab;

        /// <summary>
        /// Act stores the skill's damage here before changing it.
        /// </summary>
        private float _baseDmg;
        private float _baseSpeed;
        private int   _baseCol;
        private int   _baseAmount;
        
        public void Awake()
        {
            _skillInstance = Instantiate(skillPrefab, GameObject.FindWithTag("SkillHolder").transform);
            _skill         = _skillInstance.GetComponent<Skill>();
        }

        public override void Setup(Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            base.Setup(OwnerTalent, OwnerProxy);
            
            // Only a TOSTalentProxy registers the skill's hitbox; other proxies skip this step.
            if ((OwnerProxy as AlmeTro.Talents.TOSTalentProxy) != null)
            {
                (OwnerProxy as AlmeTro.Talents.TOSTalentProxy).RegisterHitbox(_skill.prefab.GetComponent<Hitbox>());
            }

            if (pureDmg)
            {
                _skill.prefab.GetComponent<Hitbox>().InjectDamageCalculator(new PureDamageCalculator());
            }
            
            // The fallback branch at the end of Act launches from this owner.
            _skill.owner = OwnerProxy.gameObject;
        }
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            // When scaleDmg is on, damage becomes the talent level value; otherwise it keeps
            // whatever the skill last held. Either way, it is then copied to the hitbox prefab's
            // base damage.
            _baseDmg = _skill.damage;
            
            if (scaleDmg)
            {
                _skill.damage = OwnerTalent.LevelValue<float>();
            }
            
            _skill.prefab.GetComponent<Hitbox>().baseDamage = _skill.damage;
            
            if (scaleGift)
            {
                // giftPrefab is indexed by talent level, so it needs one entry for each reachable
                // level.
                _skill.giftOnHit = giftPrefab[OwnerTalent.talentLevel];
            }
                
            switch (action)
            {
                case PipelinelessRawDataAction pipelinelessRawData:
                    // For a summon event with scaleDmg off, damage is the ally's maximum health
                    // plus that percentage of it. For example, 80 maximum health at a level value
                    // of 25 gives 80 + 20 = 100.
                    if (pipelinelessRawData.GetActionType() == "Summon")
                    {
                        GartaRel.Ally ally = pipelinelessRawData.GetGameObject().GetComponent<GartaRel.Ally>();

                        if (!scaleDmg)
                        {
                            _skill.damage = ally.health.Attribute.Max + (ally.health.Attribute.Max * (OwnerTalent.LevelValue<float>() / 100f));
                            _skill.prefab.GetComponent<Hitbox>().baseDamage = _skill.damage;
                        }
                        
                        // startOnHero and startOnAlly are checked separately, so with both set the
                        // skill launches twice.
                        if (startOnHero)
                        {
                            _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform);
                        }
                        
                        if (startOnAlly)
                        {
                            _skill.Launch(pipelinelessRawData.GetGameObject().transform.position,pipelinelessRawData.GetGameObject().transform.rotation.z, pipelinelessRawData.GetGameObject().transform);
                        }
                       
                    }
                    break;

                case GiftAction giftAction:
                    var giftReceiver = giftAction.giftReceiver.gameObject.transform;

                    GameObject gift;

                    // With replicateGift on, the received gift becomes the skill's on-hit gift
                    // only if it carries a damage-over-time action; otherwise the previous gift
                    // stays.
                    if (replicateGift)
                    {
                        gift = giftAction.giftTalent;
                        var       giftActions = gift.GetComponent<Talent>().actions;
                    
                        if (giftActions.Exists(a => a != null && a is DamageOverTimeAction))
                        {
                            _skill.giftOnHit = gift;
                        }
                    }
                    
                    if (startOnHero)
                    {
                        _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform);
                    }
                    else
                    {
                        _skill.Launch(giftReceiver.transform.position, giftReceiver.transform.rotation.z, giftReceiver.transform);
                    }
                    break;

                // Launch priority on death is the hero first, then the owner when startOnSelf is
                // set, then the dead unit's position.
                case DeathAction deathAction:
                    var target = deathAction._health.gameObject.transform;

                    if (startOnHero)
                    {
                        _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform);
                    }
                    else if (startOnSelf)
                    {
                        _skill.Launch(OwnerProxy.transform.position, OwnerProxy.transform.rotation.z, OwnerProxy.transform);
                    }
                    else
                    {
                        _skill.Launch(target.transform.position, target.transform.rotation.z, target.transform);
                    }
                    
                    break;
            }
            
            // Damage events launch from the target, else from the owner proxy when startOnAlly is
            // set, else from the hero. The null check guards only this last branch.
            if (action is DamageAction)
            {
                DamageAction damageAction = action as DamageAction;

                if (startOnTarget)
                {
                    _skill.Launch(damageAction.target.Owner.gameObject.transform.position,
                        damageAction.target.Owner.gameObject.transform.rotation.z,
                        damageAction.target.Owner.gameObject.transform);
                }
                else if (startOnAlly)
                {
                    _skill.Launch(OwnerProxy.transform.position, OwnerProxy.transform.rotation.z, OwnerProxy.transform);
                }
                else
                {
                    if (_skill != null)
                    {
                        _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform);
                    }
                    else
                    {
                        Debug.LogWarning("SkillAction.cs Null Skill Reference");
                    }
                }
            }
            else if (!(action is GiftAction || action is DeathAction ||
                       (action is PipelinelessRawDataAction summonData && summonData.GetActionType() == "Summon" && (startOnHero || startOnAlly))))
            {
                if (startOnTarget == true && !startOnHero)
                {
                    _skill.Launch(_skill.owner.transform.position, _skill.owner.transform.rotation.z, _skill.owner.transform);
                }
                else
                {
                    _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform);
                }
            }
        }
        
        public override void Dispose()
        {
            base.Dispose();
            // A later Act would work on the destroyed instance, so no trigger may follow this
            // call.
            Destroy(_skillInstance);
        }
    }
}
