/*
 * Fades the panel's canvas group in over one second on open and out over one second on close. The
 * base close waits until that fade ends, and both fades use unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JALMEFEN.UI;
using UnityEngine;

public class FadeUIController : UIController
{
    public static FadeUIController Instance;
    
    private void Awake()
    {
        Instance = this;
    }

    public override void Open()
    {
        base.Open();
        canvasGroup.DOFade(1f, 1f).SetUpdate(true);
    }

    public override void Close()
    {
        canvasGroup.DOFade(0f, 1f).SetUpdate(true);
        StartCoroutine(CloseDelayed());
    }

    private IEnumerator CloseDelayed()
    {
        yield return new WaitForSecondsRealtime(1);
        base.Close();
    }
}
