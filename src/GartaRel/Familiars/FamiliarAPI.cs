/*
 * Keeps one persistent familiar service that turns the serialized records into Familiar objects,
 * remembers which familiar is selected, and banks experience gained during play. Awake keeps the
 * first instance alive across scene loads and destroys any later copy. The selected id is read
 * from ScarletSave 1.5 seconds later in Init. Experience gathers in holdXp through
 * IncrementXpOnCurrentFamiliar and reaches the save only when SaveXP adds it to the selected
 * familiar's stored total. The prefab for the selected familiar comes from the level derived from
 * that saved total, or from forceLevel when forceDebugData is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaRel.Familiars
{
    public class FamiliarAPI : MonoBehaviour
    {
        [Header("Leveling")] public FamiliarLevelInfo familiarLevelInfo;
        public AnimationCurve priceScale = new AnimationCurve();
        public List<FamiliarRecord> familiarsDatabase = new List<FamiliarRecord>();
        public string currentFamiliarSelected = "";
        public static FamiliarAPI Instance;

        [Header("In-Game")] public int holdXp = 0;

        [Header("Force")] public bool forceDebugData = false;
        public int forceLevel = 6;

        public void Awake()
        {
            if (!Instance)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                // Init reads the save once, after the delay; if ScarletSave.Instance is still null
                // by then, the serialized selection is kept and nothing retries.
                Invoke(nameof(Init), 1.5f);
                return;
            }

            Destroy(gameObject);
        }

        private ScarletSave Save => ScarletSave.Instance;

        private void Init()
        {
            if (Save == null) return;
            currentFamiliarSelected = Save.currentFamiliarSelected;
        }

        public void Select(string id)
        {
            currentFamiliarSelected = id;
            Save.SaveCurrentFamiliarSelected(currentFamiliarSelected, true);
        }

        /// <summary>
        /// Floors the curve value at the given level, so a curve value of 12.7 at level 3 gives a
        /// price of 12.
        /// </summary>
        public int GetTalentPriceOnLevel(int level) => Mathf.FloorToInt(priceScale.Evaluate(level));

        public List<Familiar> Get()
        {
            var buffer = new List<Familiar>();

            foreach (var familiarRecord in familiarsDatabase)
            {
                if (familiarRecord == null) continue;
                // Null records are skipped, and each call builds new Familiar objects from the
                // records.
                buffer.Add(new Familiar(familiarRecord, Save, priceScale, familiarLevelInfo));
            }

            return buffer;
        }

        public Familiar GetById(string id)
        {
            var familiarRecord = familiarsDatabase.FirstOrDefault(f => f != null && f.id == id);
            if (familiarRecord != null) return new Familiar(familiarRecord, Save, priceScale, familiarLevelInfo);
            return null;
        }

        public void IncrementXpOnCurrentFamiliar(int xp)
        {
            // Only the in-memory counter grows here; SaveXP is what moves it into the save.
            holdXp += xp;
        }

        public void SaveXP()
        {
            if (string.IsNullOrWhiteSpace(currentFamiliarSelected) || Save == null || Save.familiarsState == null) return;
            // The guard above returns before holdXp is cleared, so XP gathered with no selection
            // or save stays pending for a later call.
            var incomingXp = holdXp;
            holdXp = 0;

            if (Save.familiarsState.ContainsKey(currentFamiliarSelected))
            {
                var currentSave = Save.familiarsState[currentFamiliarSelected];
                // A key whose stored state is null writes nothing, and because holdXp was already
                // zeroed, the pending amount is not kept.
                if (currentSave != null)
                {
                    // Adds the pending XP to the stored total. For example, 70000 stored plus
                    // 15000 pending gives 85000, which is level 2 under the default thresholds.
                    var newXp = currentSave.currentXp + incomingXp;
                    Save.SaveFamiliarState(new FamiliarState
                    {
                        currentXp = newXp,
                        id = currentFamiliarSelected
                    }, currentFamiliarSelected);
                }

                return;
            }

            // The first save for a familiar starts its total at the pending amount.
            Save.SaveFamiliarState(new FamiliarState
            {
                currentXp = incomingXp,
                id = currentFamiliarSelected
            }, currentFamiliarSelected);
        }

        public GameObject GetCurrentFamiliarPrefab()
        {
            var buffer = familiarsDatabase.FirstOrDefault(f => f != null && f.id == currentFamiliarSelected);
            if (buffer == null) return null;
            // With forceDebugData set, forceLevel (6 by default) is passed whatever the saved XP
            // is, although GetCurrentLevel itself only returns 1 to 3.
            return buffer.GetStageByLevel(forceDebugData ? forceLevel : GetFamiliarCurrentLevel(buffer.id)).prefab;
        }

        private int GetFamiliarCurrentLevel(string id)
        {
            // A missing save, state table or entry counts as level 1.
            if (Save == null || Save.familiarsState == null || !Save.familiarsState.ContainsKey(id)) return 1;
            var fs = Save.familiarsState[id];
            if (fs != null) return familiarLevelInfo.GetCurrentLevel(fs.currentXp);

            return 1;
        }
    }
}
