/*
 * Checks that Soul Gather restores current health after kills. The hero is cut to a quarter of its
 * current health and 501 dummies are killed as the hero. The new current health must then match
 * the reduced value plus the talent's scaling entry, within 1.25. The same cycle repeats three
 * more times, and both checks are added to Results.
 */
using MEC;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using PXTestingSuit;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Tests
{
    public class SoulGatherTalentTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject SoulGatherTalent;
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
            var talentRef = Megatron.Instance.AddTalentOnTarget(SoulGatherTalent, Hero.Instance.gameObject);
            yield return 0f;
            // In targetHeal below, the scaling entry is added as a flat amount of health, not
            // applied as a percentage.
            float currentHealPercentage = talentRef.scaling[talentRef.talentLevel];
            var PlayerHealth = Hero.Instance.Health;
            // Example: 200 current health gives 150 damage, leaving 50. With a scaling entry of
            // 10, the target is 60.
            float damage = PlayerHealth.Attribute.Current * 0.75f;
            Debug.Log(damage);
            PlayerHealth.Remove(damage);
            float startHp = PlayerHealth.Attribute.Current;
            float targetHeal = PlayerHealth.Attribute.Current + currentHealPercentage;
            //Mata X de inimigo
            for (int i = 0; i < 501; i++)
            {
                GameObject dummy = Megatron.Instance.CreateDummy();
                yield return 0f;
                // Each kill waits one frame first, so a batch spans at least 501 frames before the
                // one-second settle wait.
                Megatron.Instance.EmulateKillAction(Hero.Instance.gameObject, dummy);
            }
            yield return Timing.WaitForSeconds(1f);
            //ASSERT
            float currentMaxHp = PlayerHealth.Attribute.Current;
            // currentMaxHp is read from Attribute.Current. It must land within 1.25 of targetHeal,
            // so too much healing fails as well as too little.
            if (Megatron.Instance.CompareFloat(currentMaxHp,targetHeal,1.25f))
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
                // Each round removes 75% of whatever health is left, so the baseline shrinks. From
                // 60, the next start is 15 and the target is 25.
                PlayerHealth.Remove(PlayerHealth.Attribute.Current * 0.75f);
                startHp = PlayerHealth.Attribute.Current;
                targetHeal = PlayerHealth.Attribute.Current + currentHealPercentage;
                for (int j = 0; j < 501; j++)
                {
                    GameObject dummy = Megatron.Instance.CreateDummy();
                    yield return 0f;
                    Megatron.Instance.EmulateKillAction(Hero.Instance.gameObject, dummy);
                }
                yield return Timing.WaitForSeconds(1f);
                currentMaxHp = PlayerHealth.Attribute.Current;
                // The same 1.25 window applies each round, and timesHealed counts the rounds that
                // land inside it.
                if (Megatron.Instance.CompareFloat(currentMaxHp,targetHeal,1.25f))
                {
                    timesHealed++;
                }
            }
            //ACTUAL ASSERT
            string description = $"Comportamento do talento em uma Sequencia de 1500 kills";
            // This entry passes only if all three rounds passed.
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
