/*
 * Delegate taking one int; despite the leading I, it is not an interface.
 */
using UnityEngine;
using TalvoNo;
using PXWorld;
using GartaRel.Talents;

namespace GartaRel
{
    public delegate void ILevelManagerEventHandler(int value);
}
