using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel
{    
    /// <summary>
    /// Talent view in easy-talents 
    /// </summary>
    public class DEVTalentView : MonoBehaviour
    {
        /// <summary>
        /// Holds the name of the Talent
        /// </summary>
        public TextMeshProUGUI uiTitle;
        
        /// <summary>
        /// talent
        /// </summary>
        public TalvoNo.Talent talent;
        /// <summary>
        /// Called to clear the search bar on the easy-talents UI
        /// </summary>
        
        public DEVClearTalentSearchDelegate ClearDelegate;

        /// <summary>
        /// Whether the hero already has the Talent
        /// </summary>
        public bool hasTalent;
        
        /// <summary>
        /// Button to add a talent
        /// </summary>
        public Button addButton;
        
        /// <summary>
        /// Button to level up a talent
        /// </summary>
        public Button levelUpButton;
        
        /// <summary>
        /// Button to delete a talent
        /// </summary>
        public Button deleteButton;
        
        /// <summary>
        /// Text holding talent level of owned skill
        /// </summary>
        public TextMeshProUGUI levelText;

        /// <summary>
        /// Initializes the view 
        /// </summary>
        /// <param name="talent"></param>
        /// <param name="clearDelegate"></param>
        /// <param name="hasTalent"></param>
        public void Init(TalvoNo.Talent talent, DEVClearTalentSearchDelegate clearDelegate,bool hasTalent)
        {
            // Buttons depend on ownership: add shows only when not owned, level-up and delete only
            // when owned.
            this.talent = talent;
            ClearDelegate = clearDelegate;
            this.hasTalent = hasTalent;
            
            uiTitle.text = talent.name;

            addButton.gameObject.SetActive(!hasTalent);
            levelUpButton.gameObject.SetActive(hasTalent);
            deleteButton.gameObject.SetActive(hasTalent);

            // For example, a level of 3 shows as "↑ 3".
            levelText.text = $"↑ {talent.talentLevel}";
        }

        /// <summary>
        /// Adds a talent to the player
        /// </summary>
        public void AddTalent()
        {
            // The hero is passed as the source of the added talent.
            Hero.Instance.TalentProxy.AddTalent(talent.gameObject,Hero.Instance.gameObject);
            try
            {
                // All three actions send "LevelUpTalent" with 1. Dispatch errors are swallowed so
                // ClearDelegate still runs.
                com.ootii.Messages.MessageDispatcher.SendMessage("LevelUpTalent",1);
            }
            catch
            { }
            // Init must set ClearDelegate before any button is pressed.
            ClearDelegate();
        }
        
        /// <summary>
        /// levels up a talent
        /// </summary>
        public void UpTalent()
        {
            talent.LevelUp();
            try
            {
                com.ootii.Messages.MessageDispatcher.SendMessage("LevelUpTalent",1);
            }
            catch
            { }
            ClearDelegate();
        }

        /// <summary>
        /// Deletes a talent
        /// </summary>
        public void DeleteTalent()
        {
            // Deletion sends the same "LevelUpTalent" message as adding and levelling.
            talent.Dispose();
            try
            {
                com.ootii.Messages.MessageDispatcher.SendMessage("LevelUpTalent",1);
            }
            catch
            { }
            ClearDelegate();
        }
    }
}
