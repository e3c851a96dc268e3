/*
 * Tracks whether the object is in combat from OnHit and OnTakeDamage talent events, and shows a
 * meteor-charge effect on the hero once it has been out of combat long enough. OnEvent arms a
 * cooldown timer. Update counts that timer down and, once it reaches zero, clears isOnCombat and
 * accumulates outOfCombatTime. The HandleMeteorCharge coroutine reads outOfCombatTime to show the
 * effect, or hides it when the "meteorcharge" talent is absent.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Pool;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro.FX;
using AlmeTro.Talents;
using UnityEngine;
using TalvoNo;
using AlmeTro.ActionPipelineActions;

namespace AlmeTro.RPG
{
    public class CombatCheck : MonoBehaviour
    {
        public TOSTalentProxy tosTalentProxy;
        public bool isOnCombat = false;
        public float outOfCombatTime = 0; 
        public float combatCooldownTimer = 0;
        public float combatCooldownMin = 0f;
        public bool startCooldown = false;
        public bool resetCooldown = false;
        
        public GameObject defaultMeteorCharge;
        private EffectFXHandler _meteorChargeFX;

        private void Awake()
        {
            // The proxy is fetched in Awake because Start registers listeners on it and the
            // coroutine polls it.
            tosTalentProxy = GetComponent<TOSTalentProxy>();
        }

        private void Start()
        {
            tosTalentProxy.AddListener(TriggerType.OnHit, OnEvent);
            tosTalentProxy.AddListener(TriggerType.OnTakeDamage, OnEvent);
            
            _meteorChargeFX = new EffectFXHandler(Hero.Instance.transform, defaultMeteorCharge);
            _meteorChargeFX.Hide();
            
            StartCoroutine(HandleMeteorCharge());
        }

        private void OnDestroy()
        {
            _meteorChargeFX.Despawn();
        }

        private void OnDisable()
        {
            _meteorChargeFX.Despawn();
        }

        private void Update()
        {
            outOfCombatTime = Mathf.Clamp(outOfCombatTime, 0f, 9999f);
            // Clamping keeps the timer within 0 to combatCooldownMin. With the default
            // combatCooldownMin of 0, the timer is always forced to 0, so isOnCombat is cleared
            // every frame.
            combatCooldownTimer = Mathf.Clamp(combatCooldownTimer, 0f, combatCooldownMin);

            if (combatCooldownTimer == 0f)
            {
                isOnCombat = false;

                // Example: with combatCooldownMin = 2, a hit sets the timer to 2, and it drains
                // over about 2 seconds. Once a later frame clamps it to 0, outOfCombatTime grows,
                // and 3 seconds after that the meteor effect is shown.
                outOfCombatTime += Time.deltaTime;
            }
            else
            {
                outOfCombatTime = 0f;
            }

            if (combatCooldownTimer > 0f)
            {
                combatCooldownTimer -= Time.deltaTime;

                // A hit arriving while the timer runs sets resetCooldown, which puts the timer
                // back to full after this frame's decrement and then clears the flag.
                if (resetCooldown)
                {
                    combatCooldownTimer = combatCooldownMin;
                    resetCooldown = false;
                }
            }
        }
        
        public IEnumerator HandleMeteorCharge()
        {
            while (true)
            {
                // When the talent is present but outOfCombatTime is under 3, neither branch runs
                // and the effect keeps its current visibility.
                if (!tosTalentProxy.HasTalent("meteorcharge"))
                {
                    _meteorChargeFX.Hide();
                }
                else if (outOfCombatTime >= 3f)
                {
                    _meteorChargeFX.Show();
                }
            
                // Each pass waits one frame and then, while the proxy exists, another 0.1 seconds,
                // so the check runs about ten times per second.
                yield return null;
                if (tosTalentProxy != null)
                    yield return new WaitForSeconds(0.1f);
            }
        }
        
        private void OnEvent(Payload payload)
        {
            // Every OnHit or OnTakeDamage event restarts the cooldown at full length, so
            // continuous combat keeps outOfCombatTime at 0.
            isOnCombat = true;
            resetCooldown = true;
            combatCooldownTimer = combatCooldownMin;
        }
    }
}
