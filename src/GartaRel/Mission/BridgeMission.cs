/*
 * Builds the objective text for a mission across the vertical map: a red title, a description
 * line, and an "or kill Vorgron" clause while a vorgron enemy is assigned. Init records the hero's
 * starting height and the map's final chunk distance.
 */
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;

namespace GartaRel.Mission
{
   public class BridgeMission:GameMission
   {
      [SerializeField] protected string id;
      [SerializeField] protected string defaultId;
      [SerializeField] protected string defaultDescription;
      [HideInInspector]
      public VerticalMapGenerator map;
      [HideInInspector]
      public Enemy vorgron;

      private const string TitleColor = "#F23D3D";
      private const string DescriptionColor = "#C2B49E";

      private float HeroPosition => Hero.Instance.transform.position.y;
      private float _finalDestination;
      private float _startDestination;

      public void Init()
      {
         // Must run after map is assigned, since it reads map.finalChunkDistance.
         _startDestination = HeroPosition;
         _finalDestination = map.finalChunkDistance;
      }

      public override string ToString()
      {
         // Rich text tags colour the title and set the description to size 14.
         string result = "<uppercase>" + $"<color={TitleColor}>" + JALMEFEN.Language.Intl.Get(id, defaultId) + "</uppercase>\n" + $"<size=14> - <color={DescriptionColor}>" + JALMEFEN.Language.Intl.Get(id + "-description", defaultDescription);
         if (vorgron != null)
         {
            result += " " + JALMEFEN.Language.Intl.Get("or-kill", "or kill") + " " + $"<color={TitleColor}>" + "Vorgron" + "</color>";
         }

         return result;
      }
   }
}
