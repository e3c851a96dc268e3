/*
 * When this element's button is selected, opens the talent tooltip anchored to this element's
 * RectTransform and then hands it the serialized talent as its data.
 */
using TalvoNo;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class CurseViewer : MonoBehaviour
{
    public string curseId;
    [SerializeField] private Talent curse;
    [SerializeField] private PXButton button;

    private RectTransform _rt;

    private void Start()
    {
        button.select.action.AddListener(Call);
        _rt = transform as RectTransform;
    }

    private void Call()
    {
        TooltipManager.Instance.Open("talent", _rt);
        TooltipManager.Instance.SendData(curse);
    }
}
