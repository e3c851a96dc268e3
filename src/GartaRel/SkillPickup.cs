/*
 * Pickup triggered when a collider tagged LootSensor enters it. It spawns a skill prefab owned by
 * the hero, launches it a quarter second later, and returns itself to the Lean pool after
 * timeToDespawn seconds. The picked flag prevents a second trigger, and it is reset on enable and
 * disable so a pooled pickup starts unpicked.
 */
using System;
using Lean.Pool;
using JALMEFEN.Skills;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel {
  /// <summary>
  /// Selects how Cast launches the spawned skill.
  /// </summary>
  public enum SkillPickupTime {
    Location,
    Aura
  }

  public class SkillPickup : MonoBehaviour {
    public SkillPickupTime pickupType;
    public GameObject prefab;
    public float timeToDespawn = 3f;
    #region PRIVAR_VAR
    public bool picked;
    private Skill skill;
    #endregion

    void OnEnable() {
      this.picked = false;
    }

    void OnDisable() {
      this.picked = false;
    }

    void OnTriggerEnter2D(Collider2D other) {
      // The picked check stops further overlaps before despawn from spawning more skills.
      if (other.CompareTag("LootSensor") && !this.picked) {
        this.picked = true;
        Invoke(nameof(this.DestroyObject), this.timeToDespawn);
        var newSkill = Instantiate(this.prefab, this.transform.position, Unity.Mathematics.quaternion.identity);
        this.skill = newSkill.GetComponent<Skill>();
        this.skill.owner = Hero.Instance.gameObject;
        // Cast runs 0.25s later and reads the facing at that moment, not at pickup time.
        Invoke(nameof(this.Cast), .25f);
      }
    }

    #region PRIVATE_METHODS
    private void DestroyObject() {
      LeanPool.Despawn(this.gameObject);
    }

    /// <summary>
    /// Both modes aim right at 0 degrees or left at 180, depending on ScarletController's facing.
    /// Location launches at the pickup's position with no transform, while Aura passes the hero's
    /// transform.
    /// </summary>
    private void Cast() {
      switch (this.pickupType) {
        case SkillPickupTime.Location:
          this.skill.Launch(ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left,
                            ScarletController.Instance.IsFacingRight ? 0 : 180, null,
                            this.transform.position);
          break;
        case SkillPickupTime.Aura:
          this.skill.Launch(ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left,
                            ScarletController.Instance.IsFacingRight ? 0 : 180, Hero.Instance.transform);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    #endregion
  }
}
