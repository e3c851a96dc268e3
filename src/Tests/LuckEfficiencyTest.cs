/*
 * Measures chest drops rather than asserting anything. After adding the Cryomancy talent four
 * times, it kills 50000 dummies as the hero and stores the number of Chest-tagged objects in
 * chestCount. No entry is added to Results.
 */
using System.Collections.Generic;
using MEC;
using MoreMountains.Tools;
using TalvoNo;
using PXTestingSuit;
using AlmeTro.RPG;
using UnityEngine;

namespace Tests
{
    public class LuckEfficiencyTest : MegatronTest
    {
        [Tooltip("Talento a ser testado - Nao deve conter o script de Talent, apenas o TalentGenerator")]
        public GameObject CryomancyTalent;
        public int chestCount;
        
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
            
            // loot table é montada quando o talento é ativado (PELA PROPRIA LOGICA)
            for (int j = 0; j < 4; j++)
            {
                // All four adds happen in the same frame, before the single wait.
                Megatron.AddTalentOnTarget(CryomancyTalent, Hero.Instance.gameObject);
            }
        
            yield return 0f;
        
            for (int i = 0; i < 50000; i++)
            {
                GameObject dummy = Megatron.Instance.CreateDummy();
                // One frame passes per kill, so the run lasts at least 50000 frames.
                yield return 0f;
                Megatron.Instance.EmulateKillAction(Hero.Instance.gameObject, dummy);
            }
            
            // FindGameObjectsWithTag returns only active objects, so chests that are already
            // disabled are not counted.
            chestCount = GameObject.FindGameObjectsWithTag("Chest").Length;
        }
    }
}
