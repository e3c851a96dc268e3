/*
 * Counts the unlocked entries in the unlockable database whose triggerName is listed in
 * subUnlockablesId and stores that count in currentAmount, recounting whenever a message arrives.
 */
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel
{
    public class ScarletMultiplexerUnlockable : ScarletUnlockable
    {
        public List<string> subUnlockablesId = new();

        public void CalculateCurrentAmount()
        {
            // Null entries are skipped. Two database entries that share a listed triggerName are
            // both counted.
            currentAmount = UnlockableDatabase.Instance.unlockablesInstance.Count(u =>
                u != null && subUnlockablesId.Contains(u.triggerName) && u.unlocked);
        }

        protected override void HandleReceiveEvent(IMessage rmessage)
        {
            CalculateCurrentAmount();
        }
    }
}
