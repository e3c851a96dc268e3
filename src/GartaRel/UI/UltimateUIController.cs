/*
 * Each frame, shows the hero's special charge as the ratio special / specialNeeded on the progress
 * bar. Once that ratio reaches 1, it sets the animator's Full flag and shows the button.
 */
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class UltimateUIController : MonoBehaviour
    {
        [SerializeField] private Image progressBar;
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject button;

        private static readonly int Full = Animator.StringToHash("Full");

        private void Update()
        {
            var p = Hero.Instance.special / Hero.Instance.specialNeeded;
            progressBar.fillAmount = p;
            animator.SetBool(Full, p >= 1);
            button.SetActive(p >= 1);
        }
    }
}
