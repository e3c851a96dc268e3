/*
 * Tints the Light2D on this object to match EventManager's current event. Init stores the light's
 * starting color and intensity as defaults and applies the current event at once. It also
 * subscribes to "EventChange", so every later event switch re-runs ChangeEvent; OnDestroy removes
 * the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;

[Serializable]
public class LightConfig
{
    public string id;
    public Color color;
    [Range(0, 1)] public float intensity;
}

public class DynamicLight : MonoBehaviour
{
    public List<LightConfig> events = new List<LightConfig>();

    private UnityEngine.Rendering.Universal.Light2D _light;
    private Color _defaultColor;
    private float _defaultIntensity;
    private bool _initialized;
    
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Awake and OnEnable both call Init, and this flag stops the defaults from being
        // recaptured after a tint and stops the listener from being added twice.
        if (_initialized)
        {
            return;
        }
        
        _initialized = true;
        
        _light = GetComponent<UnityEngine.Rendering.Universal.Light2D>();

        _defaultColor = _light.color;
        _defaultIntensity = _light.intensity;

        ChangeEvent(null);
        com.ootii.Messages.MessageDispatcher.AddListener("EventChange", ChangeEvent);
    }

    public void OnEnable()
    {
        Init();
    }

    private void OnDestroy()
    {
        com.ootii.Messages.MessageDispatcher.RemoveListener("EventChange", ChangeEvent);
    }

    private void ChangeEvent(com.ootii.Messages.IMessage rmessage)
    {
        if (EventManager.Instance == null)
        {
            return;
        }
        
        // The first non-null entry whose id equals the current event wins; with no match the
        // captured defaults come back.
        var foundEvent = events.FirstOrDefault(e => e != null && e.id == EventManager.Instance.currentEvent);

        if (foundEvent != null)
        {
            _light.color = foundEvent.color;
            _light.intensity = foundEvent.intensity;
        }
        else
        {
            _light.color = _defaultColor;
            _light.intensity = _defaultIntensity;
        }
       
    }
}
