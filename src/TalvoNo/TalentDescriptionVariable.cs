/*
 * Fills a description placeholder with text built by the assigned action.
 */
using System;
using AlmeTro.RPG;

namespace TalvoNo
{
    [Serializable]
    public class TalentDescriptionVariable
    {
        public string variable;
        public Action action;

        public string Parse(string source)
        {
            return source.Replace(variable, action.BuildDescriptionFragment());
        }
    }
}
