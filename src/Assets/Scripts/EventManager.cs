/*
 * Holds the current world event id as a string and broadcasts "EventChange" whenever SetEvent
 * runs. Every 90 seconds after Start, CheckEvents may turn the default event into "snow" or the
 * night event into "snowNight". It stops on the "ocean" map, when snow is already active, when the
 * rainChance roll fails, and on "scarletbridge", "gartarel1" or endless runs.
 */
using Dravirel.Helpers;
using GartaRel;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public static EventManager Instance;

    public string currentEvent;

    public string defaultEvent= "default";
    public string nightEvent = "night";

    public float rainChance = 30;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        currentEvent = defaultEvent;

        InvokeRepeating("CheckEvents", 90f, 90f);
    }

    public void CheckEvents()
    {
        if (ScarletScale.Instance != null && ScarletScale.Instance.currentMap.id == "ocean")
        {
            return;
        }
        
        if (currentEvent == "snow" || currentEvent == "snowNight")
        {
            return;
        }

        if (!PXDice.GiveMe(rainChance))
        {
            return;
        }
        
        if (ScarletScale.CurrentMapId == "scarletbridge" || ScarletScale.CurrentMapId == "gartarel1" || ScarletScale.Instance.Endless)
        {
            return;
        }
        
        if (currentEvent == defaultEvent)
        {
            SetEvent("snow");
        } else if (currentEvent == nightEvent)
        {
            SetEvent("snowNight");
        }
            
    }

    /// <summary>
    /// Keeps snow through day and night changes: a request for nightEvent while "snow" gives
    /// "snowNight", and a request for defaultEvent while "snowNight" gives "snow". Any other
    /// request, such as defaultEvent while "snow", replaces the event as given. Every path sends
    /// "EventChange" with zero delay.
    /// </summary>
    public static void SetEvent(string ev)
    {
        switch (Instance.currentEvent)
        {
            case "snow":
            {
                if (ev == Instance.nightEvent)
                {
                    Instance.currentEvent = "snowNight";
                    com.ootii.Messages.MessageDispatcher.SendMessage("EventChange", 0f);
                    return;
                }

                break;
            }
            case "snowNight":
            {
                if (ev == Instance.defaultEvent)
                {
                    Instance.currentEvent = "snow";
                    com.ootii.Messages.MessageDispatcher.SendMessage("EventChange", 0f);
                    return;
                }

                break;
            }
        }

        Instance.currentEvent = ev;
        com.ootii.Messages.MessageDispatcher.SendMessage("EventChange", 0f);
    }
}
