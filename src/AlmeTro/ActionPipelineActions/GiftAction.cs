/*
 * A pipeline action that, when executed, gives a talent object to a receiving talent proxy at a
 * chosen level and rarity. Act hands straight to Apply, which skips the grant when the receiver is
 * missing, inactive in the hierarchy, or has a Health that is dead or below one point.
 * Cancellation and completion do nothing. The talent id, malice flag and gifter id are only stored
 * for code that reads the action.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.ActionPipelineActions
{
    public class GiftAction : IAction
    {
        public GameObject giftTalent;
        public string giftTalentId;
        public TalentProxy sender;
        public TalentProxy giftReceiver;
        public int level;
        public TalentRarity rarity;
        public bool isMaleficent;
        public string gifterID;

        public string PK { get; set; }
        public int SK { get; set; }
        public bool Completed { get; set; }
        public bool Cancelled { get; set; }
        public bool Allocated { get; set; }
        public bool InUse { get; set; }
        public float AllocatedAt { get; set; }
        public IActionPipelineHandler Emitter { get; set; }
        public IActionPipelineHandler Receiver { get; set; }

        public GiftAction(GameObject giftTalent, string giftTalentId, int level, TalentRarity rarity, TalentProxy sender, TalentProxy giftReceiver,
            IActionPipelineHandler emitter, IActionPipelineHandler receiver, bool isMaleficent, string gifterID)
        {
            this.giftTalent = giftTalent;
            this.giftTalentId = giftTalentId;
            this.sender = sender;
            this.giftReceiver = giftReceiver;
            this.Emitter = emitter;
            this.Receiver = receiver;
            this.level = level;
            this.rarity = rarity;
            this.isMaleficent = isMaleficent;
            this.gifterID = gifterID;
        }

        public void Act()
        {
            Apply();
        }

        void Apply()
        {
            // activeInHierarchy is false when this object or any of its parents is disabled, so a
            // proxy under a disabled parent receives nothing.
            if (giftReceiver != null && giftReceiver.gameObject.activeInHierarchy)
            {
                var receiver = giftReceiver.GetComponent<RPG.Health>();
                if (receiver != null)
                {
                    // A receiver with no Health component skips this check entirely. A current
                    // value below 1, such as 0, blocks the gift even before isDead is set.
                    if (receiver.isDead || receiver.Attribute.Current < 1)
                    {
                        return;
                    }
                }
                // Level and rarity are written onto the talent component before AddTalent, so the
                // receiver gets the configured values. sender is dereferenced here, so it must be
                // non-null.
                giftTalent.GetComponent<Talent>().talentLevel = level;
                giftTalent.GetComponent<Talent>().rarityLvl = rarity;
                giftReceiver.AddTalent(giftTalent, sender.gameObject);
            }
        }

        public void HandleCancelation()
        {
        }

        public void HandlePipelineCompletion()
        {
        }
    }
}
