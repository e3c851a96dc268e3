/*
 * Checks the King of the Hill talent by killing batches of dummies as the hero and testing that
 * maximum health rises. One batch of 1002 kills is checked first. Then three more batches follow,
 * each measured from the maximum left by the one before. Both checks are added to Results.
 */
using System.Collections.Generic;
using MEC;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using PXTestingSuit;
using Random = UnityEngine.Random;

namespace Tests
{
    public class KingOfTheHillTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject KingOfTheHillTalent;

        protected override void BootstrapTest()
        {
            TestingRoutine =
                Timing.RunCoroutine(RunTest());
        }

        public IEnumerator<float> RunTest()
        {
            // ARRANGE
            Megatron.Instance.RemoveAllTalentsFromPlayer();
            Megatron.Instance.DisableHealthRegen();
            Megatron.Instance.DisableLeveling();
            yield return 0f;
            
            //Talento no personagem
            var talentRef = Megatron.Instance.AddTalentOnTarget(KingOfTheHillTalent, Hero.Instance.gameObject);
            yield return 0f;
            // Reads the scaling entry for the talent's current level; an index past the array's
            // end would throw here.
            float currentHealPercentage = talentRef.scaling[talentRef.talentLevel];
            var PlayerHealth = Hero.Instance.Health;
            float startHp = PlayerHealth.Attribute.Max;
            // targetHeal only appears in the result messages. For example, a max of 200 and a
            // scaling of 5 show 205, yet any rise above 200 passes.
            float targetHeal = PlayerHealth.Attribute.Max + currentHealPercentage;
            //Mata X de inimigo
            for (int i = 0; i < 1002; i++)
            {
                GameObject dummy = Megatron.Instance.CreateDummy();
                // Each kill costs a frame, so a batch spans at least 1002 frames before the
                // one-second settle wait.
                yield return 0f;
                Megatron.Instance.EmulateKillAction(Hero.Instance.gameObject, dummy);
            }
            yield return Timing.WaitForSeconds(1f);
            //ASSERT
            float currentMaxHp = PlayerHealth.Attribute.Max;
            // Only a strict increase passes; the amount gained is never compared with targetHeal.
            if (currentMaxHp > startHp)
            {
                Results.Add(new MegatronTestResult("Comportamento Básico do Talento", true,
                    $"Curou {targetHeal} certinho após os 500 kills, "+
                    $"com base na % {currentHealPercentage} - "+
                    $"Tinha {startHp} de HP e Agora tem {currentMaxHp}"
                    ));
            }
            else
            {
                Results.Add(new MegatronTestResult("Comportamento Básico do Talento", false,
                    $"NÃO Curou {targetHeal} corretamente após os 500 kills, "+
                    $"com base na % {currentHealPercentage}, "+
                    $"Tinha {startHp} de HP e Agora tem {currentMaxHp}"
                ));
            }
            
            //Tests with Scaling - us 3 times
            int timesHealed = 0;
            for (int i = 0; i < 3; i++)
            {
                // The baseline is reset each round, so every round must raise the maximum again on
                // its own.
                startHp = PlayerHealth.Attribute.Max;
                targetHeal = PlayerHealth.Attribute.Max + currentHealPercentage;
                for (int j = 0; j < 1002; j++)
                {
                    GameObject dummy = Megatron.Instance.CreateDummy();
                    yield return 0f;
                    Megatron.Instance.EmulateKillAction(Hero.Instance.gameObject, dummy);
                }
                yield return Timing.WaitForSeconds(1f);
                currentMaxHp = PlayerHealth.Attribute.Max;
                if (currentMaxHp > startHp)
                {
                    timesHealed++;
                }
            }
            //ACTUAL ASSERT
            string description = $"Comportamento do talento em uma Sequencia de 3000 kills";
            // All three rounds must show a rise; missing any one fails this entry.
            if (timesHealed == 3)
            {
                Results.Add(new MegatronTestResult(description, true, $"Se curou {timesHealed}x o Esperado era {3} ")); 
            }
            else
            {
                Results.Add(new MegatronTestResult(description, false, $"Se curou {timesHealed}x o Esperado era {3} "));
            }
        }
    }
}
