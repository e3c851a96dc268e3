/*
 * One glyph slot that shows a talent's icon and level sprite and raises OnClicked or OnActionOne
 * with that talent. Init must run before Reload, because Reload reads the talent that Init
 * assigns.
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
    public class RacialGlyphViewer : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image level;
        [SerializeField] private PXButton button;
        [SerializeField] private List<Sprite> levelSprites;
        private Talent _talent;
        public Talent Talent => _talent;

        public event Action<Talent> OnClicked;
        public event Action<Talent> OnActionOne;

        private void Awake()
        {
            button.pointerClick.action.AddListener(OnClickedBehaviour);
            button.actionOne.action.AddListener(OnActionOneBehaviour);
        }

        private void OnClickedBehaviour()
        {
            // Nothing is raised while no talent has been assigned.
            if (_talent == null)
                return;
            OnClicked?.Invoke(_talent);
        }
        
        private void OnActionOneBehaviour()
        {
            if (_talent == null)
                return;
            OnActionOne?.Invoke(_talent);
            // Runs after the handlers so the sprite shows the level they saved.
            Reload();
        }
        
        public void Init(Talent t, AnimationCurve cost)
        {
            _talent = t;
            Reload();
        }

        public void Reload()
        {
            var dic = ScarletSave.Instance.characterTalents;
            // The level comes from the saved talent states, or is 0 when the id has none.
            // levelSprites is indexed by that level directly.
            _talent.talentLevel = dic.ContainsKey(_talent.id) ? dic[_talent.id].talentLevel : 0;
            icon.sprite = _talent.icon;
            level.sprite = levelSprites[_talent.talentLevel];
        }
    }
}
