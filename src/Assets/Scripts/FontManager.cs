/*
 * Keeps one persistent font swapper. It picks a font set from the current language and the
 * pixel-or-regular style setting, then applies it to every TextMeshPro UI text in the loaded
 * scenes. It reapplies on language changes, style changes and each scene load. Other scripts can
 * restyle a single text through GetFont, or listen to UpdateFont after a full pass. For each text
 * it keeps whether it used the outlined or the default material, and swaps in the matching
 * material of the new set.
 */
using Dravirel;
using JALMEFEN.Language;
using JALMEFEN.Settings;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FontManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject, so a single
    /// manager survives scene loads.
    /// </summary>
    public static FontManager Instance;

    [SerializeField] private FontAsset globalPixelArt;
    [SerializeField] private FontAsset globalRegular;
    [SerializeField] private FontAsset jp;
    [SerializeField] private FontAsset kr;
    [SerializeField] private FontAsset cn;

    public event Action UpdateFont;

    /// <summary>
    /// Style setting 1 means pixel art; any other value selects the regular set.
    /// </summary>
    private bool Pixel { get => SettingsController.Data.fontStyle == 1; }
    private FontAsset _current;

    private void Awake()
    {
        if (Instance != null) 
        { 
            Destroy(gameObject); 
            return; 
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        _current = globalPixelArt;

        Intl.OnLanguageChange += SetFont;
        SettingsController.Instance.FontStyleChanged += SetFont;

        // A newly loaded scene brings new text objects, so the whole pass reruns on each load.
        SceneManager.sceneLoaded += (a, b) => {
            SetFont();
            SettingsController.Instance.FontStyleChanged += SetFont;
        };

        SetFont();
    }

    private void SetFont()
    {
        // Japanese, Korean, Simplified Chinese, Russian and Ukrainian always get a fixed set. Any
        // other id follows the style setting: fontStyle 1 gives globalPixelArt, anything else
        // gives globalRegular.
        var asset = Intl.currentLanguage.id switch
        {
            "ja" => jp,
            "ko" => kr,
            "zh-CN" => cn,
            "ru" => globalRegular,
            "uk" => globalRegular,
            _ => Pixel ? globalPixelArt : globalRegular
        };
        _current = asset;

        // Includes inactive objects and skips texts flagged isTextObjectScaleStatic.
        var texts = FindObjectsOfType<TextMeshProUGUI>(true).Where(tmp => !tmp.isTextObjectScaleStatic).ToList();
        foreach (var item in texts)
        {
            // The material must be chosen before the font is reassigned, because GetMaterial
            // compares the text's current font against each set.
            Material t = GetMaterial(item);
            item.font = _current.font;
            item.fontMaterial = t;
        }

        UpdateFont?.Invoke();
    }

    public void GetFont(ref TextMeshProUGUI tmp)
    {
        var t = GetMaterial(tmp);
        tmp.font = _current.font;
        tmp.fontMaterial = t;
    }

    private Material GetMaterial(TextMeshProUGUI tmp)
    {
        // Instantiated materials carry a parenthesized suffix such as "(Instance)"; stripping it
        // lets the name match the asset's outlined material name.
        string currentMat = RemoveInstance(tmp.fontMaterial.name);
        // A text counts as outlined only if its current font and material name both belong to the
        // same set's outlined pair; every other combination falls back to the default material.
        if ((tmp.font == globalRegular.font && currentMat == globalRegular.outlinedMaterial.name)
            || (tmp.font == globalPixelArt.font && currentMat == globalPixelArt.outlinedMaterial.name)
            || (tmp.font == jp.font && currentMat == jp.outlinedMaterial.name)
            || (tmp.font == kr.font && currentMat == kr.outlinedMaterial.name)
            || (tmp.font == cn.font && currentMat == cn.outlinedMaterial.name))
            return _current.outlinedMaterial;
        else
            return _current.defaultMaterial;
    }

    /// <summary>
    /// Removes every parenthesized part and then trailing spaces, e.g. "Outline (Instance)" becomes
    /// "Outline".
    /// </summary>
    static string RemoveInstance(string input) => Regex.Replace(input, @"\([^)]*\)", "").TrimEnd();

    [Serializable]
    class FontAsset
    {
        public TMP_FontAsset font;
        public Material defaultMaterial;
        public Material outlinedMaterial;
    }
}
