/*
 * Gives an enemy a random curse each time its Enemy.OnSpawn event fires, and clears any curse from
 * an earlier spawn first. Below corruption level 8 nothing is rolled. Otherwise the old curse is
 * cleared: the health modifier, damage calculator, effect, coroutine, damage listener and
 * material. A new curse is then rolled, with double the chance during blood rain. Any curse spawns
 * its effect and material. Blazing also adds a health modifier and swaps the hitbox damage
 * calculator. Regenerator heals every second unless the enemy was hit in the last five seconds. A
 * Blazing enemy leaves an area behind when about to die.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean.Pool;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;
using Enemy = AlmeTro.Talents.Enemy;
using Random = UnityEngine.Random;

namespace GartaRel
{
    public class CurseManager : MonoBehaviour
    {
        /// <summary>
        /// The chance value passed to PXDice.GiveMe when rolling for a curse.
        /// </summary>
        private readonly float CURSE_CHANCE = 1.5f;
        private readonly float REGENERATOR_COOLDOWN_AFTER_TAKE_DAMAGE = 5f;
        
        private CurseTypes curseType;

        private Enemy _enemy;
        public bool HasCurse => _fx != null || curseType != CurseTypes.None;
        public Hitbox hitbox;
        Health _health;
        Hurtbox _hurtbox;
        public SpriteRenderer _spriteRenderer;
        Material _defaultShader;
        private GameObject _fx;
        /// <summary>
        /// Restarted on each hit; while it runs, Regenerator skips its healing.
        /// </summary>
        PXTimer _regenerator_cooldown_timer = new PXTimer();

        void Awake()
        {
            _enemy = GetComponent<Enemy>();
            _hurtbox = GetComponent<Hurtbox>();
            _health = GetComponent<Health>();
            if (_spriteRenderer != null)
            {
                _defaultShader = _spriteRenderer.material;
            }

            if (hitbox == null)
            {
                hitbox = GetComponent<Hitbox>();
            }
            
            // Subscribed once in Awake, so every later spawn of the same object reruns the curse
            // roll on this component.
            _enemy.OnSpawn += OnSpawn;
            _health.OnPreDeathProcessing += HealthOnOnPreDeath;
        }

        private void SetDamageEvent()
        {
            if (_hurtbox != null)
            {
                _hurtbox.OnTakeDamage += HurtboxOnOnTakeDamage;
            }
        }
        
        private void StopListenHurtboxDamageEvent()
        {
            if (_hurtbox != null)
            {
                _hurtbox.OnTakeDamage -= HurtboxOnOnTakeDamage;
            }
        }

        private void HurtboxOnOnTakeDamage(Hurtbox hurtbox, float hitvalue)
        {
            if (HasCurse && curseType == CurseTypes.Regenerator)
            {
                // Restarted on every hit, so damage that keeps coming keeps the healing paused.
                _regenerator_cooldown_timer.StartTimer(REGENERATOR_COOLDOWN_AFTER_TAKE_DAMAGE,true);
            }
        }

        void OnSpawn()
        {
            try
            {
                // No curse is rolled if ScarletScale is absent or the corruption level is below 8.
                if (ScarletScale.Instance == null || ScarletScale.Instance.currentCorruptionLevel < 8)
                {
                    
                    return;
                }
                
                if (HasCurse)
                {
                    try
                    {
                        // The removal by key is wrapped so that a failure is logged and the rest
                        // of the cleanup still runs.
                        _health.Attribute.RemoveModifier("blazing");
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                    SetHitboxDamageCalculatorAsDefault();
                    UnloadFx();
                    // Stopping by string only matches a coroutine started with the string
                    // overload, which is how Regenerator is started below.
                    StopCoroutine(nameof(Regenerator));
                    StopListenHurtboxDamageEvent();
                    SetDefaultShader();
                }

                // Rolls with CURSE_CHANCE, doubled to 3 while blood rain is active.
                bool hasCurse = BloodRainEvent.Instance.IsBloodRainHappening? PXDice.GiveMe(CURSE_CHANCE*2f, 2) : PXDice.GiveMe(CURSE_CHANCE, 2);
                if(hasCurse)
                {
                    curseType = RandomizeCurseType();
                    SetCursedMaterial(curseType);
                    SetCursedShader(curseType);
                    if (curseType == CurseTypes.Blazing)
                    {
                        try
                        {
                            // Adds 300 as a FlatPercentage modifier under the key "blazing", the
                            // same key removed at the next spawn.
                            _health.Attribute.AddModifier(new AttributeModifier(300f, "blazing", 0, AttributeType.FlatPercentage));
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }

                        // Only Blazing swaps the damage calculator, so other curses keep whatever
                        // calculator the hitbox already has.
                        SetCursedHitboxDamageCalculator(curseType);
                    }
                    else if(curseType == CurseTypes.Regenerator)
                    {
                        // Regenerator needs both pieces: the damage listener restarts the cooldown
                        // timer, and the coroutine does the healing.
                        SetDamageEvent();
                        StartCoroutine(nameof(Regenerator));
                    }
                    
                }
                else
                {
                    this.curseType = CurseTypes.None;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        void SetHitboxDamageCalculatorAsDefault()
        {
            hitbox.InjectDamageCalculator(new SimpleHitboxDamageCalculator());
        }

        void SetCursedHitboxDamageCalculator(CurseTypes curseType)
        {
            hitbox.InjectDamageCalculator(new CurseHandlerCalculator(curseType));
        }

        public IEnumerator Regenerator()
        {
            // Loops until stopped. Each pass waits one second, heals by CurseDirector's
            // healerValue (20 by default) if the cooldown timer is not running, then waits one
            // more frame.
            while (true)
            {
                yield return new WaitForSeconds(1);
                if(!_regenerator_cooldown_timer.IsRunning)
                { 
                    _health.Add(CurseDirector.Instance.healerValue,true,false, true);
                }
                yield return null;
            }
        }


        public CurseTypes RandomizeCurseType()
        {
            // Uses 1 as the lower bound, which skips 0 (None in CurseDirector's mapping). The
            // number returned is cast straight to CurseTypes.
            return (CurseTypes)PXDice.Range(1, 5);
        }

        void SetCursedMaterial(CurseTypes curseTypes)
        {
            GameObject curses = CurseDirector.Instance.GetFXForCurse(curseTypes);
            // Spawned from the pool at the enemy's position and parented to the enemy so it moves
            // with it; UnloadFx despawns it on the next spawn.
            _fx = LeanPool.Spawn(curses, transform.position, Quaternion.identity);
            _fx.transform.SetParent(transform);
            ParticleSystem particle = _fx.GetComponent<ParticleSystem>();
            if (particle != null)
            {
              
                particle.Play();
            }
        }

        void SetCursedShader(CurseTypes curseTypes)
        {
            if (_spriteRenderer != null)
            {
                Material curses = CurseDirector.Instance.GetShaderForCurse(curseTypes);
                _spriteRenderer.material = curses;
            }
        }

        void SetDefaultShader()
        {
            if (_spriteRenderer != null)
            {
                _spriteRenderer.material = _defaultShader;
            }
        }
        void UnloadFx()
        {
            if (_fx != null)
            {
                LeanPool.Despawn(_fx);
                _fx = null;
            }
        }

        /// <summary>
        /// Spawns CurseDirector's blazingArea at the enemy's position; an error is logged instead
        /// of being thrown, so death processing goes on.
        /// </summary>
        void HealthOnOnPreDeath() {

            if (curseType == CurseTypes.Blazing)
            {
                try
                {
                    LeanPool.Spawn(CurseDirector.Instance.blazingArea,
                        transform.position, Quaternion.identity);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
          
        }
    }
}
