/*
 * Checks that the Cryomancy talent applies freeze through hits. After the talent is added, the
 * hero's hitbox hits one dummy 25 times per round over 100 rounds, one hit per frame. Each round
 * where the dummy holds "freeze" afterwards adds to burningCount, and the test passes once five
 * rounds do.
 */
using System.Collections.Generic;
using MEC;
using PXTestingSuit;
using UnityEngine;

namespace Tests
{
    public class CryomancyTest : MegatronTest
    {
        public GameObject CryomancyTalent;

        protected override void BootstrapTest()
        {
            TestingRoutine = Timing.RunCoroutine(RunTest());
        }

        public IEnumerator<float> RunTest()
        {
            Megatron.RemoveAllTalentsFromPlayer();
            Megatron.DisableHealthRegen();
            Megatron.DisableLeveling();
            
            // Each frame wait lets removal and setup finish before the next step.
            yield return 0f;
            
            Megatron.AddTalentOnTarget(CryomancyTalent, AlmeTro.RPG.Hero.Instance.gameObject);
            
            yield return 0f;
            
            var dummy = Megatron.CreateDummy();
            var hitbox = Megatron.GetHitboxFromThisOwner(AlmeTro.RPG.Hero.Instance.gameObject);
            var dummyHurtbox = Megatron.GetDummyHurtbox(dummy);

            var burningCount = 0;
            
            for (var i = 0; i < 100; i++)
            {
                yield return 0f;
                
                for (var j = 0; j < 25; j++)
                {
                    hitbox.HitHurtbox(dummyHurtbox);
                    yield return 0f;
                }

                // Counts rounds, not hits: at most one is added per 25-hit round, so the total is
                // between 0 and 100.
                if (Megatron.DummyHasTalent(dummy, "freeze"))
                    burningCount++;
                
                yield return 0f;
            }

            var title = "Testando se o Cryo é aplicado!";
            
            // Passing needs freeze present in at least 5 of the 100 rounds.
            if (burningCount >= 5)
                Results.Add(new MegatronTestResult(title, true, "Aplicado mais do que 5 vezes, ta safe!"));
            else
                Results.Add(new MegatronTestResult(title, false, $"Aplicado {burningCount}, tem algum BO ae!"));
        }
    }
}
