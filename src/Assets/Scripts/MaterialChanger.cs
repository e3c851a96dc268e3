/*
 * Swaps the material of the object's sprite or tilemap renderer to match the current event. Init
 * runs once from Awake. It stores the renderer's starting material as the fallback, applies an
 * event material if an event other than the default is active, and registers with
 * MaterialChangerEventManager. ChangeEvent picks the config whose id equals the current event, or
 * restores the fallback when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using GartaRel;

public class MaterialChanger : MonoBehaviour
{
    public List<MaterialConfig> events = new List<MaterialConfig>();
    private Material _defaultMaterial;
    public bool eventAdded;

    private bool _initialized;

    private SpriteRenderer _spriteRenderer;
    private TilemapRenderer _tilemapRenderer;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (!_initialized)
        {
            _initialized = true;

            _spriteRenderer = GetComponent<SpriteRenderer>();
            _tilemapRenderer = GetComponent<TilemapRenderer>();

            // A SpriteRenderer takes precedence; otherwise a TilemapRenderer must be present.
            if (_spriteRenderer != null)
            {
                _defaultMaterial = _spriteRenderer.material;
            }
            else
            {
                _defaultMaterial = _tilemapRenderer.material;
            }

            if (EventManager.Instance != null)
            {
                if (EventManager.Instance.currentEvent != EventManager.Instance.defaultEvent)
                {
                    ChangeEvent();
                }
            }

            // eventAdded is public, so presetting it to true skips registration.
            if (!eventAdded)
            {
                eventAdded = true;
                if (MaterialChangerEventManager.Instance != null)
                {
                    MaterialChangerEventManager.Instance.Add(this);
                }
            }
        }
    }

    public void ChangeEvent()
    {
        // EventManager.Instance must exist whenever this is called from outside Init.
        MaterialConfig materialConfig = events.FirstOrDefault(e => e != null && e.id == EventManager.Instance.currentEvent);

        if (materialConfig != null)
        {
            if (_spriteRenderer != null)
            {
                _spriteRenderer.material = materialConfig.material;
            }
            else
            {
                _tilemapRenderer.material = materialConfig.material;
            }
        }
        else
        {
            if (_spriteRenderer != null)
            {
                _spriteRenderer.material = _defaultMaterial;
            }
            else
            {
                _tilemapRenderer.material = _defaultMaterial;
            }
        }
    }
}

[System.Serializable]
public class MaterialConfig
{
    /// <summary>
    /// Compared with EventManager's currentEvent.
    /// </summary>
    public string id;
    public Material material;
}
