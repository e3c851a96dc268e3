/*
 * Base for mastery behaviours, which subclasses complete through Activate. Start fills the
 * variables dictionary with placeholder tokens such as "{Faith}", each mapped to a value and a
 * color. ToString takes the localized description and swaps each token for its value inside a
 * rich-text color tag. Type returns the localized subtype name, tinted by the group its subtype
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JALMEFEN.Language;
using JALMEFEN.Utility;
using UnityEngine;
using TalvoNo;
using GartaRel.Masteries;
using Sirenix.OdinInspector;
using AlmeTro.RPG;

public abstract class Mastery : SerializedMonoBehaviour
{
    public string intlID;
    public string defaultName;
    public Sprite icon;
    public TalentSubtype type;
    public MasteryScaling faithScaling;
    public MasteryScaling perseveranceScaling;
    public MasteryScaling occultismScaling;
    
    [TextArea(15, 30)]
    public string description;
    
    /// <summary>
    /// This must be non-null before Start runs, since Start only assigns keys into it.
    /// </summary>
    public Dictionary<string, VariableText> variables;

    public abstract void Activate();

    protected void Start()
    {
        // The three stat values are read only once here, so later stat changes do not reach them;
        // without a hero these tokens keep whatever they held.
        if (Hero.Instance != null)
        {
            variables["{Faith}"] = new VariableText(Hero.Instance.Stats.GetFloatStat("Faith").CurrentInt.ToString(),
                "#FFD16C");
            variables["{Perseverance}"] =
                new VariableText(Hero.Instance.Stats.GetFloatStat("Perseverance").CurrentInt.ToString(), "#C3EA00");
            variables["{Occultism}"] = new VariableText(Hero.Instance.Stats.GetFloatStat("Occultism").CurrentInt.ToString(),
                "#BF58ED");
        }
        
        // The base, bonus and description tokens start empty, so until other code sets them they
        // are replaced by an empty colored span.
        variables["{faithBase}"] = new VariableText("", "#DAC5BF");
        variables["{persBase}"] = new VariableText("", "#DAC5BF");
        variables["{occultBase}"] = new VariableText("", "#DAC5BF");
        
        variables["{faithBonus}"] = new VariableText("", "#FFD16C");
        variables["{persBonus}"] = new VariableText("", "#C3EA00");
        variables["{occultBonus}"] = new VariableText("", "#BF58ED");
        
        // Numbers are formatted with the current culture, so 2.5 prints as "2,5" where the decimal
        // separator is a comma.
        variables["{faithUnit}"] =
            new VariableText(faithScaling.unit.ToString(CultureInfo.CurrentCulture), "#FFD16C");
        variables["{faithScale}"] = new VariableText(faithScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture),
            "#FFD16C");
        
        variables["{persUnit}"] =
            new VariableText(perseveranceScaling.unit.ToString(CultureInfo.CurrentCulture), "#C3EA00");
        variables["{persScale}"] = new VariableText(perseveranceScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture),
            "#C3EA00");
        
        variables["{occultUnit}"] =
            new VariableText(occultismScaling.unit.ToString(CultureInfo.CurrentCulture), "#BF58ED");
        variables["{occultScale}"] = new VariableText(occultismScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture),
            "#BF58ED");
        
        variables["{faithDescription}"] =
            new VariableText("",
                "#DAC5BF");
        variables["{persDescription}"] =
            new VariableText("",
                "#DAC5BF");
        variables["{occultDescription}"] =
            new VariableText("",
                "#DAC5BF");

        // These labels come from Intl, with the English text as fallback.
        variables["{faithW}"] = new VariableText(Intl.Get("faith", "Faith"), "#FFD16C");
        variables["{perseveranceW}"] = new VariableText(Intl.Get("perseverance", "Perseverance"), "#C3EA00");
        variables["{occultismW}"] = new VariableText(Intl.Get("occultism", "Occultism"), "#BF58ED");

        variables["{physicalDmg}"] = new VariableText(Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
        variables["{magicalDmg}"] = new VariableText(Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");

        variables["{mastery}"] = new VariableText(Intl.Get("mastery", "Mastery"), "#DB9559");
        variables["{forEvery}"] = new VariableText(Intl.Get("forEvery", "for every"), "#DAC5BF");
    }
    
    public override string ToString()
    {
        // Looks up "<intlID>-description" and falls back to the serialized description.
        var str = Intl.Get(intlID + "-description", description);
        
        foreach (var replaceMap in variables)
        {
            // Every occurrence of a key is replaced; for example, "{Faith}" holding 12 becomes
            // "12" wrapped in a color tag built from that entry's Hex.
            str = str.Replace(replaceMap.Key, "<color=#" + replaceMap.Value.Hex + ">" + replaceMap.Value.value + "</color>");
        }

        return str;
    }

    public string Type()
    {
        string color;
        string value;
        
        // Three groups share a color each: Smith, Engineer and Alchemist; Priest, Templar and
        // Paladin; Elementalist, Necromancer and Bloodmancer. Any other subtype gets no color.
        switch (type)
        {
            case TalentSubtype.Smith:
            case TalentSubtype.Engineer:
            case TalentSubtype.Alchemist:
                color = "#DA6244";
                break;
            case TalentSubtype.Priest:
            case TalentSubtype.Templar:
            case TalentSubtype.Paladin:
                color = "#CD8A11";
                break;
            case TalentSubtype.Elementalist:
            case TalentSubtype.Necromancer:
            case TalentSubtype.Bloodmancer:
                color = "#AE3FF4";
                break;
            default:
                color = "";
                break;
        }

        // The lowercase enum name is the localization key, so Paladin looks up "paladin" with
        // "Paladin" as fallback.
        value = Intl.Get(type.ToString().ToLower(), type.ToString());
        
        // An empty color returns the bare name; otherwise the name is prefixed with an opening
        // color tag.
        return color == "" ? value : "<color=" + color + ">" + value;
    }
}
