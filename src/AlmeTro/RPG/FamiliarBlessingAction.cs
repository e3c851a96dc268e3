/*
 * Starts an endless coroutine that acts once every time seconds. With isJinn it gives the hero a
 * shell sized from current health. Otherwise it adds a level-valued modifier to a chosen stat,
 * which RemoveMod strips after secondsWithEffect. Each Act starts its own coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALMEFEN.Stats;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;

namespace AlmeTro.RPG
{
    public class FamiliarBlessingAction : TalvoNo.Action
    {
        public float time = 30;
        public float secondsWithEffect = 7;
        public JALMEFEN.Stats.AttributeType type;

        public TOSRpg.ExistingStats Stat;
        public bool isJinn;

        string modifierName = "familiarbless";

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            StartCoroutine(SeaBlessing());

        }

        public IEnumerator SeaBlessing()
        {
            while (true)
            {
                yield return new WaitForSeconds(time);

                try
                {
                    if (isJinn)
                    {
                        Health health = Hero.Instance.Health;

                        // The shell size is the level value as a percent of current health: 300
                        // health with value 10 gives 30. It is passed together with
                        // secondsWithEffect and the modifier name.
                        health.AddShell(health.Attribute.Current * (OwnerTalent.LevelValue<float>() / 100), secondsWithEffect, modifierName);

                    }
                    else
                    {
                        FloatStat stat = Hero.Instance.Stats.GetFloatStat(Stat.ToString());

                        if (stat != null)
                        {
                            // Rescheduling before re-adding lets a fresh pulse reset the removal
                            // timer, and removing the old modifier first keeps only one copy under
                            // the name.
                            CancelInvoke("RemoveMod");
                            Invoke("RemoveMod", secondsWithEffect);
                            stat.RemoveModifier(modifierName);
                            stat.AddModifier(new AttributeModifier(OwnerTalent.LevelValue<float>(), modifierName, 0, type));
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public void RemoveMod()
        {
            // Looks the stat up again from the enum name instead of keeping a reference from the
            // coroutine.
            FloatStat stat = Hero.Instance.Stats.GetFloatStat(Stat.ToString());

            if (stat != null)
                stat.RemoveModifier(modifierName);
        }
    }
}
