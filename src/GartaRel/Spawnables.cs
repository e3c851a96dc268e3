/*
 * Rolls for a spawn each time the spawner is enabled and despawns what it made when disabled.
 * OnEnable makes a general roll scaled by Luck and filters entries by the current event and unlock
 * state. It then picks one entry, rolls that entry's chance plus any curve bonus, checks
 * corruption and spawns through LeanPool. Vendor spawners also register the object with
 * VendorManager. ClearCurrent drops the stored reference so that OnDisable leaves that object
 * alone.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using JALMEFEN.DayCycle.Time;
using Dravirel.Helpers;
using JALMEFEN.Utility;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel {
  public class Spawnables : MonoBehaviour {

    public float generalChance = 50;
    public List<Spawnable> spawnables = new List<Spawnable>();
    public bool isVendorSpawner;
    public GameObject current;
    /// <summary>
    /// Luck 0 gives a factor of 1. Luck 40 gives 1.5, turning a general chance of 50 into 75.
    /// </summary>
    private float Luck => 1 + Hero.Instance.Stats.GetFloatStat("Luck").Current / 80;

    void OnEnable() {
      if (spawnables.Count <= 0 || !PXDice.GiveMe(this.generalChance * this.Luck, 2)) {
        return;
      }

      List<Spawnable> availableList = this.spawnables.FindAll(
              s => s.events.Contains(EventManager.Instance.currentEvent) && (s.unlock == string.Empty || (s.unlock != string.Empty && s.Unlocked)));
      if (availableList.Count <= 0) {
        return;
      }
      Spawnable spawnable = availableList[PXDice.Range(0, availableList.Count)];
      // A null prefab or a failed second roll cancels the spawn. For example, chance 20 with a
      // Luck factor of 1.5 and a curve bonus of 5 rolls against 35.
      if (spawnable.prefab == null || !PXDice.GiveMe((spawnable.chance * this.Luck) + (spawnable.rateOverTime.enable ? spawnable.rateOverTime.curve.Evaluate(TimeCounter.Instance.TotalTime) : 0), 2)) {
        return;
      }
      // The corruption gate applies only when minimumCorruption is above zero and ScarletScale
      // exists.
      if (spawnable.minimumCorruption > 0 && ScarletScale.Instance != null && ScarletScale.Instance.currentCorruptionLevel < spawnable.minimumCorruption) {
        return;
      }

      if (this.isVendorSpawner) {
        // Only one vendor at a time: the spawn is skipped if the manager is missing or already has
        // a vendor.
        if (VendorManager.Instance == null || VendorManager.Instance.HasVendor) {
          return;
        }
        this.current = LeanPool.Spawn(spawnable.prefab, this.transform.position, Quaternion.identity);
        VendorManager.Instance.SetVendor(this.current, this);
      }
      else {
        if (spawnable.events.Contains(EventManager.Instance.currentEvent)) {
          this.current = LeanPool.Spawn(spawnable.prefab, this.transform.position, Quaternion.identity);
        }
      }
    }

    public void ClearCurrent() {
      this.current = null;
    }

    void OnDisable() {
      // The object is despawned only if it is still active in the hierarchy; the reference is
      // cleared either way.
      if (this.current != null && this.current.activeInHierarchy) {
        if (this.isVendorSpawner && VendorManager.Instance != null) {
          VendorManager.Instance.UnloadVendor();
        }
        LeanPool.Despawn(this.current);
      }
      this.current = null;
    }
  }
}
