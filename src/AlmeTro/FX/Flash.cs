/*
 * Flashes a sprite by swapping its material in timed coroutines. Start finds the Hurtbox and
 * Health components if they are unset, subscribes one of two damage handlers to the hurtbox's
 * OnTakeDamage, and caches the renderer's starting material as the default to restore. A hit
 * either runs a fixed number of flash cycles or, with listenToIntangible, keeps flashing while the
 * hurtbox is intangible and the health is not dead. A separate hold mode is started and stopped by
 * callers. Every cycle shows the flash material, waits, restores the default and waits again.
 */
using System.Collections;
using JALMEFEN.HitboxSystem;
using UnityEngine;


namespace AlmeTro.FX
{
    public class Flash : MonoBehaviour
    {
        public bool isBuilding;
        public Hurtbox _health;
        public RPG.Health _playerHealth;
        
        [Header("Flash")]
        public Material flashMaterial;
        public float flashTimes = 5f;
        public float timeToFlash = 0.1f;
        public float timeToDefaultMaterial = 0.1f;
        public float flashDelay = 0.08f;
        Material defaultMaterial;
        [SerializeField]
        SpriteRenderer spriteRenderer;

        public bool isPlayer;

        public Material holdFlashMaterial;
        [Header("Hold")]
        public float holdFlashTimes = 99999f;
        public float holdFlashDelay = 0.08f;
        public float holdTimeToFlash = 0.05f;
        public float holdTimeToDefaultMaterial = 0.05f;

        public bool listenToIntangible;
        public void Start()
        {
            if (_health == null)
            {
                _health = GetComponent<Hurtbox>();
            }

            if (_playerHealth == null)
            {
                _playerHealth = GetComponent<RPG.Health>();
            }

            // Only one handler is subscribed, so a hit never triggers both flash modes.
            if (listenToIntangible)
            {
                _health.OnTakeDamage += StartFlasherIntangible;
            }
            else
            {
                _health.OnTakeDamage += StartFlasher;
            }

            GetDefaultMaterial();
        }

        public void OnEnable()
        {
            // Runs on re-enable once Start has cached the default, putting the sprite back on its
            // normal material.
            if (defaultMaterial != null)
            {
                StopCoroutine("FlasherCoroutine");
                spriteRenderer.material = defaultMaterial;
            }
        }

        public void GetDefaultMaterial()
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
            defaultMaterial = spriteRenderer.material;
        }


        public void StartFlasher(Hurtbox hurtbox, float hitValue)
        {
            // The null check lets a hit that arrives before Start cache the renderer and default
            // material itself.
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
                defaultMaterial = spriteRenderer.material;
            }

            // Unity cannot start a coroutine on an inactive object, so hits taken while hidden
            // produce no flash.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(FlasherCoroutine());
            }
        }

        IEnumerator FlasherCoroutine()
        {
            yield return new WaitForSeconds(flashDelay);
            // flashTimes is a float compared with an int counter, so 5 gives five cycles and 5.5
            // gives six. With the defaults, one hit lasts 0.08 + 5 × (0.1 + 0.1) = 1.08 seconds.
            for (int i = 0; i < flashTimes; i++)
            {
              spriteRenderer.material = flashMaterial;
              yield return new WaitForSeconds(timeToDefaultMaterial);
              spriteRenderer.material = defaultMaterial;
              yield return new WaitForSeconds(timeToFlash);
            }
        }

        public void StartFlasherHold()
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
                defaultMaterial = spriteRenderer.material;
            }

            // Started by name so that StopFlasherHold can stop it by the same name.
            StartCoroutine("FlasherCoroutineHold");
        }

        public void StopFlasherHold()
        {
            StopCoroutine("FlasherCoroutineHold");
            spriteRenderer.material = defaultMaterial;
        }

        IEnumerator FlasherCoroutineHold()
        {
            yield return new WaitForSeconds(holdFlashDelay);
            // With 99999 cycles, the loop in practice runs until StopFlasherHold stops it.
            for (int i = 0; i < holdFlashTimes; i++)
            {
                spriteRenderer.material = holdFlashMaterial;
                yield return new WaitForSeconds(holdTimeToDefaultMaterial);
                spriteRenderer.material = defaultMaterial;
                yield return new WaitForSeconds(holdTimeToFlash);
            }
        }

        IEnumerator FlasherIntangibleCoroutine()
        {
            yield return new WaitForSeconds(flashDelay);
            // The condition is checked once per cycle, so flashing ends up to one full cycle after
            // intangibility ends or death occurs.
            while (_health.intangible && !_playerHealth.isDead)
            {
                spriteRenderer.material = flashMaterial;
                yield return new WaitForSeconds(timeToDefaultMaterial);
                spriteRenderer.material = defaultMaterial;
                yield return new WaitForSeconds(timeToFlash);
            }

            // Leaves the sprite on its normal material, whichever condition ended the loop.
            spriteRenderer.material = defaultMaterial;
        }

        public void StartFlasherIntangible(Hurtbox hurtbox, float hitValue)
        {
                if (spriteRenderer == null)
                {
                    spriteRenderer = GetComponent<SpriteRenderer>();
                    defaultMaterial = spriteRenderer.material;
                }
                StartCoroutine("FlasherIntangibleCoroutine");
        }
    }
}
