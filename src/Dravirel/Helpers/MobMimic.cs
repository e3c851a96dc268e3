/*
 * Copies a target renderer's sprite and horizontal flip onto this object's renderer about three
 * times a second while enabled, not every frame. Once settings are loaded, an enemyOverlay of 0
 * hides this renderer and skips the copy. Any other value shows it again.
 */
using Dravirel.Helpers;
using AlmeTro.Talents;
using UnityEngine;

namespace Dravirel.Helpers
{
    public class MobMimic : MonoBehaviour
    {
        public SpriteRenderer targetSpriteRenderer;
        SpriteRenderer _itsRender;

        void Start()
        {
            _itsRender = GetComponent<SpriteRenderer>();
        }

        public void OnEnable()
        {
            // Cancelling first keeps repeated enables from stacking several repeating calls.
            CancelInvoke("SmartUpdate");
            InvokeRepeating("SmartUpdate", 0.35f, 0.35f);
        }

        public void OnDisable()
        {
            CancelInvoke("SmartUpdate");
        }

        public void SmartUpdate()
        {
            if (JALMEFEN.Settings.SettingsController.Instance != null && JALMEFEN.Settings.SettingsController.Data != null && _itsRender != null)
            {
                var v = JALMEFEN.Settings.SettingsController.Data;

                if (v.enemyOverlay == 0)
                {
                    if (_itsRender.enabled)
                    {
                        _itsRender.enabled = false;
                    }
                    
                    return;
                }
                else
                {
                    if (!_itsRender.enabled)
                    {
                        _itsRender.enabled = true;
                    }
                }
            }
           
            
            // Also reached when settings aren't available yet, so the copy runs and the renderer
            // keeps whatever enabled state it last had.
            if (_itsRender != null)
            {
                _itsRender.sprite = targetSpriteRenderer.sprite;
                _itsRender.flipX = targetSpriteRenderer.flipX;
            }
        }

       

    }
}
