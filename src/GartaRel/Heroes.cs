/*
 * Eight heroes, Vylat 0 to Maeve 7; in TalvoNo.PossibleHeroes, Maeve is 9 instead.
 */
using UnityEngine;

namespace GartaRel 
{
    public enum Heroes
    {
        Vylat, Ninn, Lance, Rhys, Allure, Veromus, Lyah, Maeve
    }
}
