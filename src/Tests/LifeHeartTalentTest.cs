/*
 * Checks that adding the LifeHeart talent raises the hero's maximum health by its scaling
 * percentage, and records one result.
 */
using MEC;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using PXTestingSuit;
using System.Collections.Generic;

namespace Tests
{
    public class LifeHeartTalentTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject LifeHeartTalent;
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
            var PlayerHealth = Hero.Instance.Health;
            yield return 0f;
            // The baseline is taken one frame in, before the talent is added.
            float startHp = PlayerHealth.Attribute.Max;
            //Delay for code registrar!
            yield return Timing.WaitForSeconds(2f);
            //ACT
            var talentRef = Megatron.Instance.AddTalentOnTarget(LifeHeartTalent, Hero.Instance.gameObject);
            // The scaling value is read right after adding, indexed by the talent's level.
            float hpIncrement = talentRef.scaling[talentRef.talentLevel];
            yield return Timing.WaitForSeconds(0.5f);
            float currentHp = PlayerHealth.Attribute.Max;

            // Example: a baseline of 100 and a scaling of 10 give an expected 110.
            float expectedHp = startHp + (startHp * (hpIncrement / 100));
            //ASSERT
            string description = $"Verificando se o LifeHeart Aumenta o HP";
            yield return Timing.WaitForSeconds(2f);
            // Passes within 1.25 either way. currentHp was sampled before this last two-second
            // wait, so the wait does not change the compared values.
            if (Mathf.Abs(expectedHp - currentHp) <= 1.25f)
            {
                Results.Add(new MegatronTestResult(description, true,
                    $"Aumentou o HP! - O Esperado era {expectedHp} o atual é {currentHp}")); 
            }
            else
            {
                Results.Add(new MegatronTestResult(description, false,
                    $"Não Aumentou o HP! - O Esperado era {expectedHp} o atual é {currentHp}")); 
            }
        }
    }
}
