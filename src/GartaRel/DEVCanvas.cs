/*
 * A developer panel that changes the hero and the scene at runtime through UI fields. It fills a
 * dropdown with every ExistingStats name and adds flat or percentage modifiers to the chosen stat.
 * It grants XP through ScarletLevel and shows per-weapon damage totals. It searches and lists
 * talents, and spawns enemy dummies near the hero. Talent views built by LoadTalents are given
 * Clear as a callback, which rebuilds the list from either the search text or the hero's own
 * talents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Stats;
using TalvoNo;
using Dravirel.Helpers;
using TMPro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class DevCanvas : MonoBehaviour
    {
        [Header("Dummy")]
        public GameObject objInstance;
        public TMP_InputField inputField;
        public GameObject defaultDummy;
        public List<GameObject> Enemies = new List<GameObject>();
        [Header("Talents")]
        public TMP_InputField searchField;
        public DEVTalentView talentSearchResult;
        public GameObject talentContainer;
        public List<Talent> Talents = new List<Talent>();

        public TMP_Dropdown dropdown;

        public TextMeshProUGUI damageText;
        

        public TMP_InputField attrBonus;

        void Start()
        {
            AddElements();
            // The first refresh comes after one second, then one every 0.75 seconds.
            InvokeRepeating(nameof(UpdateDamageNumbers), 1f, 0.75f);
        }

        void ConsoleOnPerformed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
        {
            objInstance.SetActive(!objInstance.activeSelf);
        }

        public void AddAttr()
        {
            string attr_bonus = attrBonus.text;
            // A "%" anywhere in the text makes the modifier a Percentage one, and the text without
            // "%" must parse as an integer. For example, "15%" gives 15 Percentage and "15" gives
            // 15 Flat. int.Parse throws on any other text, including empty text.
            bool percentage = attr_bonus.Contains("%");
            int value = int.Parse(attr_bonus.Replace("%", ""));
            string dd = dropdown.options[dropdown.value].text;
            Debug.Log(dd);
            // HP goes to the hero's Health attribute. Any other option is looked up as a float
            // stat by its exact dropdown text.
            if (dd == "HP")
            {
                AlmeTro.RPG.Hero.Instance.Health.Attribute.AddModifier(
                    new AttributeModifier(value, "dev", 0, percentage ? AttributeType.Percentage : AttributeType.Flat));
                AlmeTro.RPG.Hero.Instance.Health.Add(9999999f, true, false, true);
            }
            else
            {
                AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat(dd)
                    .AddModifier(new AttributeModifier(value, "dev", 0, percentage ? AttributeType.Percentage : AttributeType.Flat));
            }
        }

        public void ClearDamage()
        {
            ScarletTracker.Instance.damageByWeapon.Clear();
        }

        public void LevelUP(int times)
        {
            StopCoroutine(nameof(LevelUPCoroutine));
            StartCoroutine(LevelUPCoroutine(times));
        }

        void UpdateDamageNumbers()
        {
            // Rebuilds the whole text from damageByWeapon with one "key: total" line per entry at
            // two decimals; for example, a key "Bow" with 3.456 gives "Bow: 3.46".
            string damageDataText = "";
            foreach (var entry in ScarletTracker.Instance.damageByWeapon)
            {
                string weaponType = entry.Key;
                float totalDamage = entry.Value;
                string line = string.Format("{0}: {1:F2}", weaponType, totalDamage);
                damageDataText += line + "\n";
            }
            damageText.text = damageDataText;
        }
        public IEnumerator LevelUPCoroutine(int times)
        {
            for(int i = 0; i<times; i++)
            {
                // The XP for each step is the curve evaluated at the current level, clamped to 1
                // through maxLevel and rounded up. Only one grant is made per frame.
                int xpForNextLevel = Mathf.CeilToInt(LevelManager.Instance.xpCurve.Evaluate(Mathf.Clamp(ScarletLevel.Instance.current, 1, LevelManager.Instance.maxLevel)));
                ScarletLevel.Instance.AddXP(xpForNextLevel);
                yield return null;
            }
             
        }

        public void SpawnDummy()
        {
            string mobName = inputField.text;
            if (string.IsNullOrWhiteSpace(mobName))
            {
                CreateDummy(defaultDummy);
            }
            else
            {
                // Picks the first non-null prefab whose name contains the text, ignoring case. If
                // nothing matches, the result is null, which CreateDummy ignores.
                var mob = Enemies.FirstOrDefault(e => e != null && e.name.ToLower().Contains(mobName.ToLower()));
                CreateDummy(mob);
            }

        }

        public void AddElements()
        {
            dropdown.ClearOptions();
            // Options follow the names and order of the ExistingStats enum, and AddAttr uses those
            // names as stat keys.
            AlmeTro.RPG.TOSRpg.ExistingStats[] names = (AlmeTro.RPG.TOSRpg.ExistingStats[])Enum.GetValues(typeof(AlmeTro.RPG.TOSRpg.ExistingStats));
            TMP_Dropdown.OptionDataList cxOptions = new TMP_Dropdown.OptionDataList();
            foreach (var item in names)
            {
                cxOptions.options.Add(new TMP_Dropdown.OptionData(item.ToString()));
            }
            dropdown.options = cxOptions.options;
        }
        public void Search()
        {
            ClearTalentContainer();
            string searchValue = searchField.text.ToLower();
            // Lists only talents whose object name contains the search text and that the hero does
            // not yet have. Refresh lists the talents the hero owns and passes true instead.
            List<Talent> talentsFilter = Talents.FindAll(t => t != null && t.gameObject.name.ToLower().Contains(searchValue)
                                                              && !Hero.Instance.TalentProxy.HasTalent(t.id));
            LoadTalents(talentsFilter, false);
        }

        public void Refresh()
        {
            ClearTalentContainer();
            List<Talent> heroTalents = Hero.Instance.TalentProxy.talents;
            LoadTalents(heroTalents, true);
        }
        
        public void LoadTalents(List<Talent> talents, bool hasTalent)
        {
            foreach (var talent in talents)
            {
                if (talent == null) continue;
                var view = Instantiate(talentSearchResult, talentContainer.transform);
                view.Init(talent, Clear,hasTalent);
            }
        }

        public void Clear()
        {
            // Rebuilds whichever list is showing, judged by whether the search field is empty.
            if (string.IsNullOrEmpty(searchField.text))
            {
                Refresh();
            }
            else
            {
                ClearTalentContainer();
                Search();
            }

        }

        void ClearTalentContainer()
        {
            for (int i = talentContainer.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(talentContainer.transform.GetChild(i).gameObject);
            }
        }

        #region DummyEnemies

        public void CreateDummy(GameObject Dummy)
        {
            if (Dummy == null) return;

            float minDistance = 4f;
            float maxDistance = 8f;

            float randomAngle = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
            // randomRadius is a second angle from 0 to 2π. The dummy is placed along that
            // direction at a distance of maxDistance + minDistance·cos(randomAngle) from the hero.
            // That distance ranges from 4 to 12 units; for example, randomAngle of π/2 gives 8.
            float randomRadius = UnityEngine.Random.Range(0f, 2f * Mathf.PI);

            Vector3 randomPosition = new Vector3(
                Hero.Instance.transform.position.x + (maxDistance + minDistance * Mathf.Cos(randomAngle)) * Mathf.Cos(randomRadius),
                Hero.Instance.transform.position.y + (maxDistance + minDistance * Mathf.Cos(randomAngle)) * Mathf.Sin(randomRadius),
                0f
            );

            var dummy = Instantiate(Dummy, randomPosition, Quaternion.identity);
            // Adds a -100 Percentage modifier keyed "dummy" to MoveSpeed, so the prefab needs a
            // Stats component with that stat.
            dummy.GetComponent<Stats>().GetFloatStat("MoveSpeed")
                .AddModifier(new AttributeModifier(-100, "dummy", 0, AttributeType.Percentage));
        }

        #endregion
    }
}
