/*
 * Serializable entry for one spawn option: prefab, percent chance, corruption threshold, allowed
 * events, an optional unlock name and a time-based bonus curve. Unlocked finds the matching
 * unlockable and caches it.
 */
using System;
using System.Linq;
using JALMEFEN.Utility;
using UnityEngine;
using RangeAttribute = UnityEngine.RangeAttribute;

namespace GartaRel {
  [Serializable]
  public class Spawnable {
    public GameObject prefab;
    [Range(0, 100)]
    public float chance;
    public int minimumCorruption;
    /// <summary>
    /// By default an entry is allowed only during the "default" event.
    /// </summary>
    public string[] events = new string[] { "default" };
    public string unlock;
    public CurveToggle rateOverTime;
    private ScarletUnlockable _unlockable;
    private bool _check;

    public bool Unlocked {
      get {
        // The search runs at most once after the database exists. If nothing matches, _check stays
        // true and Unlocked returns false from then on.
        if (!_check && this._unlockable == null && UnlockableDatabase.Instance != null) {
          this._unlockable = UnlockableDatabase.Instance.unlockables.FirstOrDefault(u => u != null && u.triggerName.Equals(this.unlock));
          this._check = true;
          if (_unlockable != null) {
            _unlockable.Load();
          }
        }

        return _unlockable != null && _unlockable.unlocked;
      }
    }


  }
}
