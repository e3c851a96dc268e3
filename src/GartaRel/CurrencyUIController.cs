/*
 * Each frame, copies four currency totals from GameManager.Instance into their text labels.
 */
using AlmeTro;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;

namespace GartaRel {
  public class CurrencyUIController : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI kills;
    [SerializeField] private TextMeshProUGUI gold;
    [SerializeField] private TextMeshProUGUI shards;
    [SerializeField] private TextMeshProUGUI bloodGem;

    void Update() {
      // The "0" custom format shows no decimals and rounds any fraction, so 12.6 is displayed as
      // 13.
      this.kills.text = $"{GameManager.Instance.hunterPoints:0}";
      this.gold.text = $"{GameManager.Instance.gold:0}";
      this.shards.text = $"{GameManager.Instance.nightShards:0}";
      this.bloodGem.text = $"{GameManager.Instance.bloodGem:0}";
    }
  }
}
