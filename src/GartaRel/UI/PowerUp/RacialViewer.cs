/*
 * One racial talent button that holds the talent, its glyphs and the heroes it works with. It
 * shows the talent's level sprite and forwards select and action-one presses as events, passing
 * itself as the argument.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI.PowerUp
{
    public class RacialViewer : MonoBehaviour
    {
        public List<Heroes> works;
        public List<Sprite> levelSprites;
        public Talent talent;
        public Image level;
        public PXButton button;
        public List<Talent> glyphs;

        /// <summary>
        /// Reads PowerUpUIController.Instance, which is assigned in that controller's Awake.
        /// </summary>
        private PowerUpUIController Controller => PowerUpUIController.Instance;

        public event Action<RacialViewer> OnSelect;
        public event Action<RacialViewer> OnActionOne;

        private void Start()
        {
            // In demo builds the buttons are never wired, so neither event fires.
            if (Controller.Demo)
                return;
            button.select.action.AddListener(SelectBehaviour);
            button.actionOne.action.AddListener(ActionBehaviour);
        }
        
        public void Init()
        {
            talent.talentLevel = ScarletSave.Instance.characterTalents.TryGetValue(talent.id, out var state)
                ? state.talentLevel
                : 0;
            // The sprite index is offset by one: level 0 shows sprite 1 and the level 4 cap shows
            // sprite 5, so levelSprites needs at least six entries.
            level.sprite = levelSprites[talent.talentLevel + 1];
        }

        private void ActionBehaviour()
        {
            OnActionOne?.Invoke(this);
        }

        private void SelectBehaviour()
        {
            OnSelect?.Invoke(this);
        }
    }
}
