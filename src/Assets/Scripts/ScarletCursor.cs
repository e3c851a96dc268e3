/*
 * Shows a crosshair in the aim direction for non-mouse control schemes. The crosshair hides under
 * the Keyboard&Mouse scheme, with auto-aim on, or when aim is not controllable. Otherwise it
 * reapplies the settings-chosen sprite each frame.
 */
using Dravirel.Helpers;
using JALMEFEN.Input;
using JALMEFEN.SpacialOrientation;
using GartaRel;
using UnityEngine;

public class ScarletCursor : MonoBehaviour
{
    public Transform crosshair;
    public SpacialOrientation aim;
    private SpriteRenderer _spriteRenderer;
    private Sprite _defaultSprite;

    private const string Scheme = "Keyboard&Mouse";

    private void Start()
    {
        _spriteRenderer = crosshair.GetComponent<SpriteRenderer>();
        _defaultSprite = _spriteRenderer.sprite;
    }

    private void Update()
    {
        if (PXInputManager.PlayerInput.currentControlScheme == Scheme)
        {
            crosshair.gameObject.SetActive(false);
            return;
        }

        if (ScarletController.Instance.AutoAim || !aim.controllable)
        {
            crosshair.gameObject.SetActive(false);
            return;
        }

        _spriteRenderer.sprite = JALMEFEN.Settings.SettingsController.Instance.aimCursors[JALMEFEN.Settings.SettingsController.Data.aimCursor];

        crosshair.gameObject.SetActive(true);
        // Places the crosshair at the aim point scaled by 4, in local space.
        crosshair.localPosition = aim.currentThetaPoint * 4;
    }
}
