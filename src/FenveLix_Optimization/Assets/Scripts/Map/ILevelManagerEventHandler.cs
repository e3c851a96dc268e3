using UnityEngine;
using TalvoNo;
using PXWorld;
using PXFeedback;
using JALMEFEN.PlayerSystem;
using GartaRel.Player;
using JALMEFEN.FeedbackNamespace;
using GartaRel.Talents;

namespace GartaRel
{
    public delegate void ILevelManagerEventHandler(int value);
}
