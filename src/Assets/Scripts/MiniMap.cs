/*
 * Holds the minimap's spot list and visibility flag. Toggling stays locked until Init runs two
 * seconds after Start. Init unlocks it, hooks the map toggle input, starts a half-second loop that
 * prunes disabled spots, and broadcasts MiniMapInit. Each toggle flips visible and broadcasts
 * MiniMapToggle.
 */
using com.ootii.Messages;
using JALMEFEN.Input;
using GartaRel.Minimap;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class MiniMap : MonoBehaviour
{
    public static MiniMap Instance;

    public List<MiniMapSpot> spots = new List<MiniMapSpot>();

    public bool unlocked = true;
    public bool visible = true;

    private void Awake()
    {
        // Overrides the serialized default so the map cannot be toggled before Init.
        unlocked = false;
        Instance = this;
    }
    private void Start() => Invoke(nameof(Init), 2f);

    private void Init()
    {
        unlocked = true;
        StartCoroutine(Cleaning());
        PXInputManager.Input.Player.ToggleMap.performed += ToggleMap_performed;
        MessageDispatcher.SendMessage("MiniMapInit");
    }

    private void OnDestroy()
    {
        PXInputManager.Input.Player.ToggleMap.performed -= ToggleMap_performed;
    }

    private IEnumerator Cleaning()
    {
        // Unity's overloaded equality makes this false once the component is destroyed, which ends
        // the loop.
        while (this != null)
        {
            spots.RemoveAll(s => !s.enabled);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void ToggleMap_performed(InputAction.CallbackContext obj)
    {
        if (!unlocked) return;
        visible = !visible;
        MessageDispatcher.SendMessage("MiniMapToggle");
    }

    public List<MiniMapSpot> GetSpots() => spots;

    public void AddSpot(MiniMapSpot spot)
    {
        // Adding a spot that is already listed does nothing.
        if (!spots.Contains(spot))
            spots.Add(spot);
    }

    public void RemoveSpot(MiniMapSpot spot) => spots.Remove(spot);
}
