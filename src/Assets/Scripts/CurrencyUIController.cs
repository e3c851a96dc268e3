/*
 * Mirrors three currency totals from the save singleton into three text labels every frame,
 * rewriting a label only when its cached value differs from the saved one.
 */
using GartaRel;
using TMPro;
using UnityEngine;

public class CurrencyUIController : MonoBehaviour
{
    public TextMeshProUGUI gemAmount;
    public TextMeshProUGUI goldAmount;
    public TextMeshProUGUI bloodGem;

    private ScarletSave _save;
    /// <summary>
    /// Cached copies of the last totals written to the labels; comparing against them skips the
    /// string conversion and text assignment on frames where nothing changed.
    /// </summary>
    private int _goldValue;
    private int _gemValue;
    private int _bloodValue;

    private void Start() => _save = ScarletSave.Instance;

    private void Update()
    {
        if (_gemValue != _save.nightshard)
        {
            gemAmount.text = _save.nightshard.ToString();
            _gemValue = _save.nightshard;
        }

        if (_goldValue != _save.gold)
        {
            goldAmount.text = _save.gold.ToString();
            _goldValue = _save.gold;
        }

        if (_bloodValue != _save.bloodgem)
        {
            bloodGem.text = _save.bloodgem.ToString();
            _bloodValue = _save.bloodgem;
        }
    }
}
