using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Handles the activation of Post Processing Global Volumes and changes the active one depending on the current
    /// map
    /// </summary>
    public class ScarletPostProcessingMapHandler : MonoBehaviour
    {
        /// <summary>
        /// The PostProcessing Global Volume made for the Nightpine Map
        /// </summary>
        public GameObject nightpinePP;
        
        /// <summary>
        /// The PostProcessing Global Volume made for the Plaguelands Map
        /// </summary>
        public GameObject plaguelandsPP;
        
        /// <summary>
        /// The PostProcessing Global Volume made for the Ocean Map
        /// </summary>
        public GameObject oceanPP;
        
        /// <summary>
        /// The PostProcessing Global Volume made for the ScarletBridge Map
        /// </summary>
        public GameObject scarletBridgePP;
        
        /// <summary>
        /// The PostProcessing Global Volume made for the STT Map
        /// </summary>
        public GameObject gartaRelPP;

        void Start()
        {
            // Only these three are switched off. scarletBridgePP and gartaRelPP keep their scene
            // state unless chosen below.
            nightpinePP.SetActive(false);
            plaguelandsPP.SetActive(false);
            oceanPP.SetActive(false);

            // Ids are compared exactly, so case and spelling must match the map ids.
            if (ScarletScale.CurrentMapId == "nightpine")
            {
                nightpinePP.SetActive(true);
            }
            else if (ScarletScale.CurrentMapId == "plaguelands")
            {
                plaguelandsPP.SetActive(true);
            }
            else if (ScarletScale.CurrentMapId == "ocean")
            {
                oceanPP.SetActive(true);
            }
            else if (ScarletScale.CurrentMapId == "scarletbridge")
            {
                scarletBridgePP.SetActive(true);
            }
            else
            {
                // Any other id, including null, falls back to this volume.
                gartaRelPP.SetActive(true);
            }
        }
    }
}
