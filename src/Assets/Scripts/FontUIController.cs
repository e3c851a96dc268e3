/*
 * Runs a first-launch font style picker. Tab clicks and the Next/Previous input actions move a
 * selected index, and each move previews that style through the settings controller. Play stores
 * that a style was chosen, saves, closes the UI and loads the main menu shortly after. Once the
 * stored flag is 1, opening the screen skips straight to Play.
 */
using com.ootii;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class FontUIController : UIController
{
    [SerializeField] private PXButton play;
    [SerializeField] private PXButton[] tabs;
    [SerializeField] private GameObject[] selectors;
    /// <summary>
    /// Selected tab; NextTab and PreviousTab keep it within 0 to tabs.Length-1, and it indexes both
    /// tabs and selectors, so the two arrays need matching lengths.
    /// </summary>
    public int _index;

    private GameObject _currentSelector;
    private PXButton _currentTab;

    protected override IEnumerator Start()
    {
        yield return base.Start();

        for (int i = 0; i < tabs.Length; i++)
        {
            // Copy of the loop variable so each listener captures its own index rather than the
            // final value of i.
            var buffer = i;
            tabs[i].pointerClick.action.AddListener(() => SetIndex(buffer));
        }

        play.pointerClick.action.AddListener(Play);

        PXInputManager.Input.UI.Next.performed += NextTab;
        PXInputManager.Input.UI.Previous.performed += PreviousTab;
    }

    protected override void OnDestroy()
    {
        // Removes the handlers added in Start so the input actions stop calling into this
        // destroyed component.
        PXInputManager.Input.UI.Next.performed -= NextTab;
        PXInputManager.Input.UI.Previous.performed -= PreviousTab;
        base.OnDestroy();
    }

    public override void Open()
    {
        if (SettingsController.Data.fontStyleSetted == 1)
        {
            UIManager.Instance.Close(false);
            Play();
            return;
        }

        // Each opening starts on tab 1, which also previews that style.
        SetIndex(1);
        base.Open();
    }

    private void Play()
    {
        SettingsController.Data.fontStyleSetted = 1;
        SettingsController.Data.Save();
        UIManager.Instance.Close(false);
        // Menu runs through a 0.1 second Invoke, so the scene load happens after this call and the
        // UI close have returned.
        Invoke(nameof(Menu), 0.1f);
    }

    private void NextTab(InputAction.CallbackContext callbackContext)
    {
        // Ignored at the last tab or while the screen is inactive; with 3 tabs, index 2 stays 2.
        if (_index >= tabs.Length - 1 || !Active)
            return;

        SetIndex(_index + 1);
    }

    private void PreviousTab(InputAction.CallbackContext callbackContext)
    {
        if (_index <= 0 || !Active)
            return;

        SetIndex(_index - 1);
    }

    /// <summary>
    /// Hides the previous selector and re-enables the previous tab, then shows the new selector,
    /// makes the new tab non-interactable and focused, and forwards the index as the font style.
    /// </summary>
    private void SetIndex(int index)
    {
        _index = index;

        if (_currentSelector != null)
            _currentSelector.SetActive(false);

        _currentSelector = selectors[_index];
        _currentSelector.SetActive(true);

        if (_currentTab != null)
            _currentTab.interactable = true;

        _currentTab = tabs[_index];
        _currentTab.interactable = false;

        EventSystem.current.SetSelectedGameObject(_currentTab.gameObject);

        SettingsController.Instance.FontStyleSetterOnValueChanged(index);
        AudioManager.Play("switch-tab");
    }

    private void Menu() => SceneManager.LoadScene("Main Menu");
}
