/*
 * Keeps a row of buff icons in step with the hero's talents: after any talent is added or removed,
 * every icon is despawned and the row is rebuilt from the talents flagged to show as buffs.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.UI
{
    public class BuffUIController : MonoBehaviour
    {
        [SerializeField] private BuffViewer buffPrefab;
        [SerializeField] private Transform buffContainer;

        private readonly List<BuffViewer> _buffViewers = new List<BuffViewer>();

        private void Start()
        {
            Hero.Instance.TalentProxy.OnAddTalent += FillBuffs;
            Hero.Instance.TalentProxy.OnRemoveTalent += FillBuffs;
        }

        private void FillBuffs()
        {
            foreach (var viewer in _buffViewers)
            {
                LeanPool.Despawn(viewer);
            }

            _buffViewers.Clear();

            // The t check uses Unity's object truth test, so null or destroyed talent entries are
            // skipped.
            foreach (var talent in Hero.Instance.TalentProxy.talents.Where(t => t && t.showAsBuff))
            {
                // Repeated talents share one icon: two talents with the same id yield one viewer
                // whose counter goes up once.
                var existViewer = _buffViewers.FirstOrDefault(v => v.talent.id.Equals(talent.id));
                if (existViewer != null)
                {
                    existViewer.counter++;
                    continue;
                }

                var newViewer = Instantiate(buffPrefab, buffContainer);
                newViewer.Init(talent);
                _buffViewers.Add(newViewer);
            }
        }
    }
}
