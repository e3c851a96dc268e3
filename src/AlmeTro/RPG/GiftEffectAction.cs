/*
 * After a successful chance roll, declares GiftAction messages on the ActionPipeline that hand the
 * talent prefab to a proxy, optionally copying the owner's level and rarity. For a DamageAction
 * the gift goes from the caster to either the caster or the target, depending on receiver. For any
 * other action the owner proxy gifts itself. With Replica propagation, ReplicateGift then declares
 * one more GiftAction for each non-null related proxy of the gifted one, and OnLevelIncrement
 * levels up a gift the owner already holds when giftLevelUp is set.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using Dravirel.Helpers;
using GartaRel;
using Sirenix.OdinInspector;
using System.Linq;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Talents;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class GiftEffectAction : Action
    {
        [Range(0, 100)] public float chance = 100;
        public PropagationType propagation;
        public ActionPointOfView receiver;
        public GameObject talent;
        public bool isMaleficent, giftScale, giftLevelUp;
        /// <summary>
        /// Set on each Act and read by ReplicateGift; every Act overwrites them.
        /// </summary>
        TOSTalentProxy _casterProxy, _targetProxy;

        public override void OnLevelIncrement()
        {
            if(!giftLevelUp) return;
            TalentProxy p = OwnerProxy as TalentProxy;
            // Returns unless the owner proxy already holds a talent with the gifted id, so
            // base.OnLevelIncrement and LevelUp run only for a gift already received.
            if (!p.HasTalent(talent.GetComponent<Talent>().id)) return;
            base.OnLevelIncrement();
            OwnerProxy.talents.Find(t => t.id == talent.GetComponent<Talent>().id).LevelUp();
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            Talent gifted = talent.GetComponent<Talent>();
            if (gifted == null) return;
            // The owner's icon is copied onto the prefab's Talent before the roll, so it applies
            // even when the gift does not happen.
            gifted.icon = OwnerTalent.icon;

            //Is gifted
            if (!PXDice.GiveMe(chance, 2)) return;

            // Declare action
            if (action is DamageAction d)
            {
                // Both hitbox owners must carry a TOSTalentProxy, since their gift handlers are
                // read when the message is built.
                _casterProxy = d.caster.Owner.GetComponent<AlmeTro.Talents.TOSTalentProxy>();
                _targetProxy = d.target.Owner.GetComponent<AlmeTro.Talents.TOSTalentProxy>();

                // With giftScale off, level 0 and TalentRarity.None are sent instead of the
                // owner's values; the caster is the source, and the receiving handler matches
                // whichever proxy is gifted.
                ActionPipeline.Instance.DeclareMessage
                (
                    new GiftAction
                    (
                        talent,
                        gifted.id,
                        giftScale ? OwnerTalent.talentLevel : 0,
                        giftScale ? OwnerTalent.rarityLvl : TalentRarity.None,
                        _casterProxy, // source
                        receiver is ActionPointOfView.Self ? _casterProxy : _targetProxy, //Gifted
                        _casterProxy.giftActionHandler,
                        receiver is ActionPointOfView.Self ? _casterProxy.giftActionHandlerReceiver : _targetProxy.giftActionHandlerReceiver,
                        isMaleficent,
                        OwnerTalent.id
                    )
                );

                // Replication starts from the proxy that received the gift; in the target case the
                // caster stays the sender of every copy.
                if (receiver is ActionPointOfView.Self)
                {
                    ReplicateGift(gifted, _casterProxy);
                    return;
                }
                ReplicateGift(gifted, _targetProxy, _casterProxy);
            }
            else
            {
                // Outside damage events the owner proxy is both source and receiver, and each
                // replicated copy is sent by its own related proxy.
                _casterProxy = (TOSTalentProxy)OwnerProxy;

                ActionPipeline.Instance.DeclareMessage
                (
                    new GiftAction
                    (
                        talent,
                        gifted.id,
                        giftScale ? OwnerTalent.talentLevel : 0,
                        giftScale ? OwnerTalent.rarityLvl : TalentRarity.None,
                        _casterProxy,
                        _casterProxy,
                        _casterProxy.giftActionHandler,
                        _casterProxy.giftActionHandlerReceiver,
                        isMaleficent,
                        OwnerTalent.id
                    )
                );

                ReplicateGift(gifted, _casterProxy);
            }
        }

        private void ReplicateGift(Talent t, TOSTalentProxy parentProxy, TOSTalentProxy senderProxy = null)
        {
            // Only Replica propagation fans out; any other PropagationType stops after the first
            // gift.
            if (propagation != PropagationType.Replica) return;
            // Null relationship entries are skipped, and each remaining entry must be a
            // TOSTalentProxy for the cast to succeed.
            foreach (TOSTalentProxy Cproxy in parentProxy.Relationships
            .Where(item => item != null).Select(item => (TOSTalentProxy)item))
            {
                // When no sender is passed, each related proxy sends the gift to itself through
                // its own giftActionHandler.
                ActionPipeline.Instance.DeclareMessage
                (
                    new GiftAction
                    (
                        talent,
                        t.id,
                        giftScale ? OwnerTalent.talentLevel : 0,
                        giftScale ? OwnerTalent.rarityLvl : TalentRarity.None,
                        senderProxy != null ? senderProxy : Cproxy, //sender
                        Cproxy, // gifted,
                        senderProxy != null ? senderProxy.giftActionHandler : Cproxy.giftActionHandler,
                        Cproxy.giftActionHandlerReceiver,
                        isMaleficent,
                        OwnerTalent.id
                    )
                );
            }
        }
    }
}
