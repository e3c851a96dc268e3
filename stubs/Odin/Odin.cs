// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes the game
// uses (no effect outside the editor) and the Serialized* base classes, here plain Unity base classes.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ToggleLeftAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class InlinePropertyAttribute : Attribute
    {
        public int LabelWidth;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class HideIfAttribute : Attribute
    {
        public string Condition;
        public bool Animate;
        public HideIfAttribute(string condition, bool animate = true) { Condition = condition; Animate = animate; }
    }

    public abstract class SerializedMonoBehaviour : MonoBehaviour { }
}
