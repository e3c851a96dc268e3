/*
 * Holds a talent action handler and a shortcut to the shared input; Update is empty.
 */
using JALMEFEN.Input;
using TalvoNo;
using UnityEngine;

public class ImpactSimulator : MonoBehaviour
{
    public TalentActionHandler talentActionHandler;

    private PXSpacialOrientation Input => PXInputManager.Input;

    private void Update()
    {
    }
}
