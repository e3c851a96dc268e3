/*
 * Checks that Pyromancy applies burning. The hero's own hitbox strikes a dummy in 100 rounds of 25
 * hits each. Each round that ends with the dummy carrying a burning talent counts once. The test
 * passes in Results when at least 5 of the 100 rounds count.
 */
using System.Collections.Generic;
using MEC;
using TalvoNo;
using PXTestingSuit;
using AlmeTro.RPG;
using UnityEngine;

namespace Tests
{
    public class PyromancyTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject PyromancyTalent;
        protected override void BootstrapTest()
        {
            TestingRoutine =
                Timing.RunCoroutine(RunTest());
        }

        public IEnumerator<float> RunTest()
        {
            // ARRANGE
            Megatron.RemoveAllTalentsFromPlayer();
            Megatron.DisableHealthRegen();
            Megatron.DisableLeveling();
            
            yield return 0f;
            
            Megatron.AddTalentOnTarget(PyromancyTalent, Hero.Instance.gameObject);
            
            yield return 0f;

            GameObject dummy = Megatron.CreateDummy();
            var hitbox = Megatron.GetHitboxFromThisOwner(Hero.Instance.gameObject);
            var dummyHurtbox = Megatron.GetDummyHurtbox(dummy);
            
            // Counts rounds, not hits, so a round with several activations still adds only one.
            int burningCount = 0;
            
            for (int i = 0; i < 100; i++)
            {
                yield return 0f;
                //5 hits = 20% chance of activation
                //25 hits = 100% of activation
                for (int j = 0; j < 25; j++)
                {
                    hitbox.HitHurtbox(dummyHurtbox);
                    // Each hit is followed by a frame wait, so one round spans at least 25 frames.
                    yield return 0f;
                }

                // Burning is checked only once per round, after all 25 hits.
                if (Megatron.DummyHasTalent(dummy, "burning"))
                {
                    burningCount++;
                }
                
                yield return 0f;
            }
            
            string description = $"Testando se o Pyromancy é aplicado!";
            // Example: 5 counted rounds out of 100 pass; 4 fail.
            if (burningCount >= 5)
            {
                Results.Add(new MegatronTestResult(description, true,
                    $"Aplicado mais do que 5 vezes, ta safe!")); 
            }
            else
            {
                Results.Add(new MegatronTestResult(description, false,
                    $"Aplicado {burningCount}, tem algum BO ae!"));
            }
        }
    }
}
