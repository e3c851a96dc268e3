/*
 * Shows a labelled health bar for one Health. Init reveals the bar, sets its text, and subscribes
 * to health changes and death. Each change pushes Normalized divided by 100 to the bar, and death
 * hides it.
 */
using GartaRel;
using JALMEFEN.UI;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
public class VoraxHealthBar : MonoBehaviour
{
    public static VoraxHealthBar Instance;

    [SerializeField] private GameObject obj;
    [SerializeField] private PXJuicyBar juicyBar;
    [SerializeField] private TextMeshProUGUI tmp;

    private Health _health;

    private void Awake()
    {
        Instance = this;
        juicyBar.Init(100f);
    }

    public void Init(Health health, string text)
    {
        obj.SetActive(true);
        tmp.text = text;
        health.OnHealthChangeNoValues += HealthChangedValues;
        health.OnDeath += Hide;
        _health = health;
    }

    private void HealthChangedValues() => juicyBar.SetProgress(_health.Normalized / 100f);

    private void Hide() => obj.SetActive(false);
}
