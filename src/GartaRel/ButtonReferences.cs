/*
 * An asset holding the PlayStation, Xbox and keyboard sprite sets that ButtonGetter chooses
 * between.
 */
using JALMEFEN.Utility;
using UnityEngine;

namespace GartaRel
{
    [CreateAssetMenu(fileName = "ButtonReference", menuName = "New Button/Button", order = 0)]
    public class ButtonReferences : ScriptableObject
    {
        public SpriteToggle buttonPS;
        public SpriteToggle buttonXbox;
        public SpriteToggle keyboardKey;
    }
}
