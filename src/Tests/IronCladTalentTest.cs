/*
 * Checks an Ironclad gift and talent by letting a dummy's hitbox strike the hero and comparing
 * health before and after each hit. Three contexts run in order on the same hero and dummy. First,
 * the gift alone should absorb one hit. Next, a hit with no fresh gift should land. Last, with the
 * talent applied, each of four hits should meet a regranted gift. Each outcome is added to Results
 * as a pass or fail entry.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using PXTestingSuit;
using AlmeTro.RPG;
using UnityEngine;

namespace Tests
{
    public class IronCladTalentTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject IronCladTalent;
        public GameObject IronCladGift;
        /// <summary>
        /// Starts RunTest as a MEC coroutine and keeps its handle in TestingRoutine.
        /// </summary>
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
            
            GameObject dummy = Megatron.Instance.CreateDummy();
            Hitbox enemyHitbox = Megatron.Instance.GetDummyHitbox(dummy);
            var PlayerHealth = Hero.Instance.Health;
            // Waits one frame after the setup calls before anything is added or hit.
            yield return 0f;
            
            //CONTEXTO 1 - Pickup de Gift
            
            //ACT
            Megatron.Instance.AddTalentOnTarget(IronCladGift,Hero.Instance.gameObject);
            float startHp = PlayerHealth.Attribute.Current;
            enemyHitbox.HitHurtbox(PlayerHurtbox);
            //WAIT
            yield return Timing.WaitForSeconds(0.5f);
            //ASSERT
            float endHp = PlayerHealth.Attribute.Current;
            // Passes when health stays within the 0.1f margin given to CompareFloat, for example
            // 100 before and 100 after the hit.
            if (Megatron.Instance.CompareFloat(startHp, endHp, 0.1f))
            {
                Results.Add(new MegatronTestResult("Verificando se o Gift Ironclad Realmente Blocka Damage", true,
                    $"Dano Bloqueado com sucesso!"));
            }
            else
            {
                Results.Add(new MegatronTestResult("Verificando se o Gift Ironclad Realmente Blocka Damage", false,
                    $"O Ironclad não foi capaz de bloquear o dano!"));
            }
            
            //CONTEXTO 2 - Ironclad funciona mesmo depois de X DMGs (Teste de TimeSensitive)
            
            //ACT
            startHp = PlayerHealth.Attribute.Current;
            enemyHitbox.HitHurtbox(PlayerHurtbox);
            //WAIT
            yield return Timing.WaitForSeconds(0.5f);
            //ASSERT
            endHp = PlayerHealth.Attribute.Current;
            // A strict drop is needed. Nothing regrants the gift after context 1, so this hit is
            // expected to land.
            if (startHp > endHp)
            {
                Results.Add(new MegatronTestResult("Verificando se o player toma dano sem ironclad - Após o Ironclad ter tido efeito", true,
                    $"Dano tomado!"));
            }
            else
            {
                Results.Add(new MegatronTestResult("Verificando se o player toma dano sem ironclad - Após o Ironclad ter tido efeito", false,
                    $"Alguma coisa bloqueou o dano"));
            }
            
            //CONTEXTO 3 - Apliquei o talento do Ironclad! (atrapalha muito o 1!!)
            
            //ACT
            Megatron.Instance.AddTalentOnTarget(IronCladTalent,Hero.Instance.gameObject);
            //XLR8! - Deixei bem rápido aqui para acelerar o teste!
            Megatron.Instance.XLR8(10);
            yield return Timing.WaitForSeconds(3); //Espero q tenha virado pelo menos 1 hit
            //VARS
            int timesTakeDamage = 0;
            // Zero means every one of the four hits must be absorbed.
            int targetTimesTakeDamage = 0;
            //ACT;WAIT
            for (int i = 0; i < 4; i++)
            {
                startHp = PlayerHealth.Attribute.Current;
                enemyHitbox.HitHurtbox(PlayerHurtbox);
                yield return Timing.WaitForSeconds(0.15f);
                endHp = PlayerHealth.Attribute.Current;
                if (startHp > endHp)
                {
                    timesTakeDamage++;
                }
                // Holds the next hit until the hero carries a talent with id ironcladgift. If none
                // ever appears, the coroutine stays here and no result for this context is added.
                yield return Timing.WaitUntilTrue(() => PlayerProxy.talents.Count(t=>t.id == "ironcladgift") > 0);
                
            }
            //ASSERT
            string description = $"Verificando o comportamento geral do Ironclad conforme o tempo, aplicando ele 5x";
            // Only an exact match passes, so a single landed hit fails this context.
            if (timesTakeDamage == targetTimesTakeDamage)
            {
                Results.Add(new MegatronTestResult(description, true,
                    $"Tomou {timesTakeDamage} hits, o esperado era {targetTimesTakeDamage}")); 
            }
            else
            {
                Results.Add(new MegatronTestResult(description, false,
                    $"Tomou {timesTakeDamage} hits, o esperado era {targetTimesTakeDamage}"));
            }
            
            
        }
    }
}
