/*
 * Tracks active missions and shows them. A repeating routine rebuilds the mission text from each
 * mission's ToString every second. Removing a mission flashes a completed or failed flag, counts
 * completions and raises OnMissionUpdate.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class MissionManager : MonoBehaviour
    {
        public static MissionManager Instance;

        [SerializeField] private TextMeshProUGUI missionText;
        [SerializeField] private TextMeshProUGUI completedFlag;
        [SerializeField] private TextMeshProUGUI failedFlag;

        [SerializeField] private List<GameMission> missions;

        [HideInInspector] public int count;

        public event Action OnMissionUpdate;

        private void Awake()
        {
            // The singleton is set in Awake; missions reach it from OnStart, which runs later.
            Instance = this;
            // First refresh after one second, then one every second, so the times shown lag by up
            // to a second.
            InvokeRepeating(nameof(Routine), 1f, 1f);
        }

        private void Routine()
        {
            missionText.text = string.Empty;
            foreach (var m in missions)
            {
                missionText.text += m + "\n";
            }
        }

        /// <summary>
        /// There is no duplicate check; Remove drops only the first match.
        /// </summary>
        public void AddMission(GameMission mission) => missions.Add(mission);

        public void RemoveMission(GameMission mission, bool completed = true)
        {
            missions.Remove(mission);

            completedFlag.gameObject.SetActive(completed);
            failedFlag.gameObject.SetActive(!completed);

            if (completed)
            {
                HideFlag(completedFlag);
                // count tallies completed missions only.
                count += 1;
            }
            else
            {
                HideFlag(failedFlag);
            }
            
            OnMissionUpdate?.Invoke();
        }

        private static void HideFlag(TextMeshProUGUI flag)
        {
            // Resetting alpha makes a flag shown again start from fully visible, then fade over
            // two seconds and hide.
            flag.alpha = 1f;
            flag.DOFade(0f, 2f).onComplete += () => flag.gameObject.SetActive(false);
        }
    }
}
