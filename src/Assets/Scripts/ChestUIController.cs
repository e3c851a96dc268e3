/*
 * Shows a chest's talents on as many drop viewers as the list needs, lets the player discard some,
 * and grants the rest on close. Init fills the first viewers from the given list, and a coroutine
 * reveals them one at a time with a scale tween. Confirming through the Interact input closes the
 * panel, but only after the first reveal has finished. Discarding removes the talent from the
 * chosen list and plays a burn effect. Close then levels up or adds each remaining talent on the
 * hero.
 */
using com.ootii.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.UI;
using JALMEFEN.Utility;
using TalvoNo;
using GartaRel.Talents;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ChestUIController : UIController
{
    public static ChestUIController Instance;

    public TextMeshProUGUI gold;
    public List<ChestDropViewer> drops;

    public Sprite chestCursor;
    public Sprite chestIcon;

    public Material burningMaterial;

    public float startScale = 3f;
    public float duration = .1f;
    public float delayToNext = .2f;

    public Ease scaleEase = Ease.InCubic;

    public float discardDuration = 0.75f;

    private List<Talent> _chosenTalents = new List<Talent>();
    private static readonly int Threshold = Shader.PropertyToID("_Threshold");

    private void Awake()
    {
        Instance = this;
    }

    protected override void OnDestroy()
    {
        PXInputManager.Input.Player.Interact.performed -= ConfirmOnPerformed;
        base.OnDestroy();
    }

    protected override IEnumerator Start()
    {
        yield return base.Start();

        PXInputManager.Input.Player.Interact.performed += ConfirmOnPerformed;

        foreach (ChestDropViewer chestDropViewer in drops)
        {
            chestDropViewer.OnActionTwo += ChestDropDiscard;
        }
    }

    public override void Close()
    {
        base.Close();

        if (_chosenTalents == null)
        {
            return;
        }
        
        foreach (Talent drop in _chosenTalents)
        {
            // A talent the hero already owns with the same id is levelled up. Artifacts are always
            // added as a new talent, as are talents the hero does not own yet.
            Talent t = AlmeTro.RPG.Hero.Instance.TalentProxy.talents.FirstOrDefault(
                (Talent talent) => talent != null && talent.id.Equals(drop.id));

            if (t != null && t.talentType != TalentType.Artifact)
            {
                t.LevelUp();
            }

            else
            {
                AlmeTro.RPG.Hero.Instance.TalentProxy.AddTalent(drop.gameObject, AlmeTro.RPG.Hero.Instance.gameObject);
            }
        }

        MessageDispatcher.SendMessage("LevelUpTalent", 1f);
    }

    public GameObject Follow(Transform chest)
    {
        return PXObjectPointer.Instance.AddFollow(chestCursor, chestIcon, chest, chest.GetComponent<Renderer>());
    }

    public void Init(List<Talent> t)
    {
        // Stores the caller's list itself, so discards made with RemoveAll also change that list.
        _chosenTalents = t;

        foreach (ChestDropViewer chestDropViewer in drops)
        {
            chestDropViewer.gameObject.SetActive(false);
        }

        // GetRange throws if t holds more talents than there are viewers. Viewers beyond t.Count
        // stay hidden.
        List<ChestDropViewer> viewers = drops.GetRange(0, t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            viewers[i].Init(t[i], false);
        }

        StartCoroutine(StartRoutine(viewers));
    }

    private IEnumerator StartRoutine(List<ChestDropViewer> list)
    {
        // Blocks the confirm input until the first viewer's scale tween completes.
        hasBack = false;
        foreach (ChestDropViewer viewer in list)
        {
            viewer.generalCg.alpha = 1f;
            StartTween(viewer);
            // The realtime waits and the SetUpdate(true) tweens run on unscaled time, so the
            // reveal still plays when timeScale is zero.
            yield return new WaitForSecondsRealtime(delayToNext);
        }
        
        foreach (ChestDropViewer viewer in list)
        {
            viewer.button.interactable = true;
        }
    }

    private void StartTween(ChestDropViewer viewer)
    {
        var tr = viewer.transform;
        tr.gameObject.SetActive(true);
        tr.localScale = Vector3.one * startScale;
        tr.DOScale(1f, duration).SetEase(scaleEase).SetUpdate(true).OnComplete(() =>
        {
            hasBack = true;
            viewer.button.interactable = true;
        });

        AudioManager.Play("drop", "ui");
    }
    
    private void DiscardTween(ChestDropViewer viewer)
    {
        // The content fades out over half of discardDuration and the viewer is then hidden.
        // Meanwhile the burn material's _Threshold runs from 1 to -1 over the full duration.
        viewer.contentCg.DOFade(0f, discardDuration / 2f).OnComplete(() =>
        {
            ResetViewer(viewer);
        }).SetUpdate(true);

        viewer.bg.material = burningMaterial;
        AudioManager.Play("burning", "ui");

        viewer.bg.material.SetFloat(Threshold, 1f);
        viewer.bg.material.DOFloat(-1f, Threshold, discardDuration).SetUpdate(true);
    }

    private void ResetViewer(ChestDropViewer viewer)
    {
        viewer.contentCg.DOFade(1f, 0f).SetUpdate(true);
        viewer.generalCg.alpha = 0f;
        viewer.bg.material = null;
    }

    void ConfirmOnPerformed(InputAction.CallbackContext callbackContext)
    {
        if (!hasBack || !Active) return;
        
        UIManager.Instance.Close();
    }

    private void ChestDropDiscard(ChestDropViewer viewer)
    {
        _chosenTalents.RemoveAll(t =>
        {
            // Removes every entry with the viewer's id, so duplicates of the same talent are all
            // discarded together.
            return t != null && t.id == viewer.talent.id;
        });
        DiscardTween(viewer);
    }
}
