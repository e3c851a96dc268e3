/*
 * Maps string ids to MMFeedbacks set in the inspector and plays the entry whose id matches; an
 * unknown id or an entry with no feedback is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.Utility {
    [System.Serializable] public class FeedbackSet {
        public string id;
        public MMFeedbacks feedback;
    }
    public class PXFeedbacker : MonoBehaviour {
        [SerializeField] private List<FeedbackSet> list;

        public void Play(string id) {
            // With duplicate ids, only the first matching entry plays.
            FeedbackSet set = list.FirstOrDefault(s => s.id.Equals(id));
            if (set == null || set.feedback == null) {
                return;
            }
            set.feedback.PlayFeedbacks();
        }
    }
}
