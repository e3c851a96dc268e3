/*
 * Plays a feedback when the world event changes. On each "EventChange" message it plays the
 * MMFeedbacks of the first entry whose id equals EventManager's current event; an event with no
 * entry plays nothing. The listener is added in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using UnityEngine;

[System.Serializable]
public class EventFeedback
{
    public string id;
    public MMFeedbacks mmFeedback;
}


public class EventStartFeedback : MonoBehaviour
{
    public List<EventFeedback> feedbacks = new List<EventFeedback>();

    private void Start()
    {
        com.ootii.Messages.MessageDispatcher.AddListener("EventChange", OnEventStart);
    }

    private void OnDestroy()
    {
        com.ootii.Messages.MessageDispatcher.RemoveListener("EventChange", OnEventStart);
    }

    private void OnEventStart(com.ootii.Messages.IMessage rmessage)
    {
        var feedback = feedbacks.FirstOrDefault(f => f.id == EventManager.Instance.currentEvent);

        if (feedback != null)
        {
            feedback.mmFeedback.PlayFeedbacks();
        }
    }

    private void Update()
    {
        
    }
}
