/*
 * Scene registry of talents and kits behind admin console commands: AddTalent gives the hero the
 * talent with a matching id, AddKit runs UseKit on the matching kit, and UpTalent levels up a
 * talent the hero already holds. Instance is set in Awake, so the commands need a database in the
 * loaded scene. Only UpTalent checks that the id was found.
 */
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using AlmeTro.RPG;
using Unity.Mathematics;
using UnityEngine;

namespace GartaRel
{
    public class ScarletDatabase : MonoBehaviour
    {
        public static ScarletDatabase Instance;

        public List<Talent> talents = new List<Talent>();
        public List<ScarletKit> kits = new List<ScarletKit>();

        public void Awake()
        {
            Instance = this;
        }
        
        [DebuggingEssentials.ConsoleCommand(DebuggingEssentials.AccessLevel.Admin)]
        public static void AddTalent(string id)
        {
            var talent = Instance.talents.FirstOrDefault(t => t.id == id);
            Hero.Instance.TalentProxy.AddTalent(talent.gameObject, Hero.Instance.gameObject);
        }

        [DebuggingEssentials.ConsoleCommand(DebuggingEssentials.AccessLevel.Admin)]
        public static void AddKit(string id)
        {
            var kit = Instance.kits.FirstOrDefault(k => k.id == id);
            kit.UseKit();
        }

        [DebuggingEssentials.ConsoleCommand(DebuggingEssentials.AccessLevel.Admin)]
        public static void UpTalent(string id)
        {
            var talent = Hero.Instance.TalentProxy.talents
                .FirstOrDefault(t => t.id == id);
            if(talent != null)
                talent.LevelUp();
        }
    }
}
