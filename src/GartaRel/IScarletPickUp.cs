/*
 * Contract for objects that respond when PickUp is called, which takes no arguments and returns
 * nothing.
 */
using UnityEngine;

namespace GartaRel
{
    public interface IScarletPickUp
    {
        void PickUp();
    }
}
