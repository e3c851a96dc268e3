/*
 * Copies GameManager's hunterPoints into the TextMeshProUGUI on the same object every frame, and
 * skips frames where the text or GameManager is missing.
 */
using TMPro;
using UnityEngine;
using AlmeTro;

namespace GartaRel
{
   public class HunterPointsTextView : MonoBehaviour
   {
      private TextMeshProUGUI _text;

      private void Start()
      {
         _text = GetComponent<TextMeshProUGUI>();
      }

      private void Update()
      {
         if (_text != null && GameManager.Instance != null)
         {
            _text.text = GameManager.Instance.hunterPoints.ToString();
         }
      }
   }
}
