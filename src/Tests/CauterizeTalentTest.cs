/*
 * Checks that the Cauterize talent heals the hero while burning is applied. The test adds the
 * talent to the hero and removes 80 health. Fifty dummies then apply BurningGift three times, five
 * seconds apart. It passes only if health ends above the value taken right after the damage.
 */
using System.Collections.Generic;
using MEC;
using TalvoNo;
using PXTestingSuit;
using AlmeTro.Talents;
using UnityEngine;

namespace Tests
{
    public class CauterizeTalentTest : MegatronTest
    {
        public GameObject Talent;
        public GameObject BurningGift;

        protected override void BootstrapTest()
        {
            TestingRoutine = Timing.RunCoroutine(RunTest());
        }

        public IEnumerator<float> RunTest()
        {
            Megatron.Instance.RemoveAllTalentsFromPlayer();
            Megatron.Instance.DisableHealthRegen();
            Megatron.Instance.DisableLeveling();
            var PlayerHealth = AlmeTro.RPG.Hero.Instance.Health;

            Megatron.Instance.AddTalentOnTarget(Talent, AlmeTro.RPG.Hero.Instance.gameObject);
            // Waits one frame so the talent is attached before health is changed.
            yield return 0f;

            PlayerHealth.Remove(80);
            
            // The baseline is read after the 80 damage, so only later changes count toward the
            // result.
            var startHp = PlayerHealth.Attribute.Current;
            
            var dummys = new List<TOSTalentProxy>();
            for (var i = 0; i < 50; i++)
            {
                var dummy = Megatron.Instance.CreateDummy();
                var dummyProxy = Megatron.Instance.GetDummyProxy(dummy);
                dummys.Add(dummyProxy);
                dummyProxy.AddTalent(BurningGift, PlayerProxy.gameObject);
            }
            
            yield return Timing.WaitForSeconds(5);
            
            foreach (var dummyProxy in dummys)
            {
                // Null entries in the list are skipped.
                if (dummyProxy != null) dummyProxy.AddTalent(BurningGift, PlayerProxy.gameObject);
            }
            
            yield return Timing.WaitForSeconds(5);
            
            foreach (var dummyProxy in dummys)
            {
                if (dummyProxy != null) dummyProxy.AddTalent(BurningGift, PlayerProxy.gameObject);
            }

            var title = "Testando se o Cauterize ta curando!";
            
            // Equal health counts as a failure; the hero must end strictly higher.
            if (PlayerHealth.Attribute.Current > startHp)
                Results.Add(new MegatronTestResult(title, true, $"Curou, antes tinha {startHp} de HP, agora o atual é {PlayerHealth.Attribute.Current}"));
            else
                Results.Add(new MegatronTestResult(title, false, $"Curou, antes tinha {startHp} de HP, agora o atual é {PlayerHealth.Attribute.Current}"));
        }
    }
}
