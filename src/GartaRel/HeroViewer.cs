/*
 * Selection tile for one hero. Each frame it decides whether its button is clickable and which
 * lock overlay shows, and it forwards clicks to OnClicked subscribers. With the unlock toggle off,
 * the tile is left as it is. In demo mode, the demo lock is shown. Otherwise, the unlockable whose
 * trigger name matches the toggle text decides.
 */
using System;
using System.Linq;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using JALMEFEN.Utility;
using UnityEngine;

namespace GartaRel {
  public class HeroViewer : MonoBehaviour {
    public GameObject locked;
    public GameObject demoLock;
    public PXButton button;
    public Heroes hero;
    public StringToggle unlock;
    private ScarletUnlockable unlockable;
    public event Action OnClicked;

    void Awake() {
      this.button.pointerClick.action.AddListener(this.OnClickBehaviour);
    }

    void Update() {
      if (!this.unlock.enable) {
        return;
      }

      if (SettingsController.Instance.demo) {
        this.demoLock.SetActive(true);
        this.button.interactable = false;
        return;
      }

      // The lookup result is kept once found. While it stays null, the search is retried every
      // frame, and only while the database instance exists.
      if (this.unlockable == null && UnlockableDatabase.Instance != null) {
        this.unlockable = UnlockableDatabase.Instance.unlockables.FirstOrDefault(u => u != null && u.triggerName.Equals(this.unlock.text));
      }

      if (this.unlockable == null) {
        this.button.interactable = false;
        this.locked.SetActive(true);
        return;
      }

      // Load runs every frame before unlocked is read.
      this.unlockable.Load();
      this.button.interactable = this.unlockable.unlocked;
      this.locked.SetActive(!this.unlockable.unlocked);
    }

    private void OnClickBehaviour() {
      this.OnClicked?.Invoke();
    }
  }
}
