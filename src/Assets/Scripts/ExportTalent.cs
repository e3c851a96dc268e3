/*
 * Collects localization entries and skill data from talent and unlockable lists set in the
 * Inspector. Export appends id and text pairs to talentsExport, saves the whole list with ES3 to
 * an unencrypted file, and passes each pair to Intl.Get. JSONOutPutSkills builds a DataTalent
 * record for each skill or other talent that has a SkillNonRegular action, and writes the JSON
 * into the JSONOutput text field. RemoveDups removes repeated entries from the others list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TalvoNo;
using JALMEFEN.Language;
using GartaRel;
using AlmeTro.RPG;

public class ExportTalent : MonoBehaviour
{
    public static ExportTalent Instance;
    [TextArea]
    public string JSONOutput;

    public List<Talent> talents = new List<Talent>();
    public List<Talent> skills = new List<Talent>();
    public List<Talent> others = new List<Talent>();
    public List<ScarletUnlockable> unlockables = new List<ScarletUnlockable>();
    public List<ExportedTalent> talentsExport = new List<ExportedTalent>();

    public void JSONOutPutSkills()
    {
        List<DataTalent> dataTalents = new List<DataTalent>();
        // Skills come first, then others. Null entries are skipped.
        foreach (Talent t in new List<Talent>().Concat(skills).ToList().Concat(others).ToList())
        {
            if (t != null)
            {
                if (t.actions.FirstOrDefault(s => s is SkillNonRegular) != null)
                {
                    SkillNonRegular action = t.actions.FirstOrDefault(s => s is SkillNonRegular) as SkillNonRegular;

                    DataTalent data = new DataTalent();
                    data.title = t.talentName;
                    // Only the first non-regular skill's description is used, so the action must
                    // hold at least one. Its prefab must also carry a Skill component.
                    data.description = action._nonRegularSkills[0].baseDescription;
                    data.classifier = action.prefab.GetComponent<JALMEFEN.Skills.Skill>().data.GetType().ToString();
                    dataTalents.Add(data);
                }
            }
        }

        Debug.Log(dataTalents.Count);

        JSONOutput = JsonUtility.ToJson(new DataTalentContainer
        {
            talents = dataTalents
        });
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Export()
    {
        // talentsExport is not cleared before appending, so each call adds a further full set of
        // entries.
        foreach (Talent talent in talents)
        {
            if (talent != null)
            {
                talentsExport.Add(new ExportedTalent(talent.id, talent.talentName));
                talentsExport.Add(new ExportedTalent(talent.id + "-description", talent.description));
            }
        }

        foreach (Talent talent in skills)
        {
            if (talent != null)
            {

                talentsExport.Add(new ExportedTalent(talent.id, talent.talentName));

                Action action = talent.actions.FirstOrDefault(s => s is SkillNonRegular);
                if (action != null)
                {
                    SkillNonRegular skill = (SkillNonRegular)action;
                    // Each non-regular skill gets its own indexed key. A talent "fire" with two
                    // such skills yields "fire-description0" and "fire-description1".
                    for (int i = 0; i < skill._nonRegularSkills.Count; i++)
                    {
                        NonRegularSkill nonRegularAction = skill._nonRegularSkills[i];
                        talentsExport.Add(new ExportedTalent(talent.id + "-description" + i, nonRegularAction.baseDescription));
                    }
                }
                else
                {
                    // A skill without a SkillNonRegular action logs its id as an error and falls
                    // back to a single unindexed description key.
                    Debug.LogError(talent.id);
                    talentsExport.Add(new ExportedTalent(talent.id + "-description", talent.description));
                }
            }
        }

        foreach (Talent talent in others)
        {
            if (talent != null)
            {
                talentsExport.Add(new ExportedTalent(talent.id, talent.talentName));
                talentsExport.Add(new ExportedTalent(talent.id + "-description", talent.description));
            }
        }

        // This second pass over others adds each name again, plus indexed descriptions for those
        // with a SkillNonRegular action. Others without one get no indexed keys here.
        foreach (Talent talent in others)
        {
            if (talent != null)
            {

                talentsExport.Add(new ExportedTalent(talent.id, talent.talentName));

                Action action = talent.actions.FirstOrDefault(s => s is SkillNonRegular);
                if (action != null)
                {
                    SkillNonRegular skill = (SkillNonRegular)action;
                    for (int i = 0; i < skill._nonRegularSkills.Count; i++)
                    {
                        NonRegularSkill nonRegularAction = skill._nonRegularSkills[i];
                        talentsExport.Add(new ExportedTalent(talent.id + "-description" + i, nonRegularAction.baseDescription));
                    }

                }
            }
        }

        foreach (ScarletUnlockable unlockable in unlockables)
        {
            // Only unlockables with export set are written, keyed by triggerName.
            if (unlockable != null && unlockable.export)
            {
                talentsExport.Add(new ExportedTalent(unlockable.triggerName, unlockable.defaultTitle));
                talentsExport.Add(new ExportedTalent(unlockable.triggerName + "-description", unlockable.defaultDescription));
            }
        }

        ES3Settings settings = new ES3Settings("talents.es3", ES3.EncryptionType.None);
        ES3.Save("talents", talentsExport, settings);

        foreach (ExportedTalent talent in talentsExport)
        {
            Intl.Get(talent.id, talent.content, true);
        }
    }

    public void RemoveDups()
    {
        // Distinct keeps the first occurrence of each element, in the original order.
        others = others.Distinct().ToList();
    }


}
