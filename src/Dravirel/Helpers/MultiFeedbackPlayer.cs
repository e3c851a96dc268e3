/*
 * Collects the MMFeedbacks component of every direct child once at Awake. PlayFeedbacks plays the
 * first one whose GameObject name matches the given string; an unknown name does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Dravirel.Helpers
{
    public class MultiFeedbackPlayer : MonoBehaviour
    {
        private List<MMFeedbacks> _feedbacks = new List<MMFeedbacks>();
        
        private void Awake()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                MMFeedbacks mm = transform.GetChild(i).GetComponent<MMFeedbacks>();
                // A child without the component adds a null entry; the lookup skips it.
                _feedbacks.Add(mm);
            }
        }

        public void PlayFeedbacks(string feedback)
        {
            var fd = _feedbacks.FirstOrDefault((f) => f != null && f.name == feedback);
            if (fd != null)
            {
                fd.PlayFeedbacks();
            }
        }
    }
}
