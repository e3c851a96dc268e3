/*
 * A plain class holding only a private scroll position, with no behaviour.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace GartaRel
{
    public class CurveDataEditorScript
    {
        private Vector2 scroll;
    }
}
