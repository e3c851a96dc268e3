/*
 * Recruits a frozen ally: the mission is won by destroying a freeze object whose health drives a
 * progress bar. Start places that object and hooks its health events, and OnStart shows the bar
 * full. Each hit sets the bar to the remaining health ratio, and the object's death runs
 * OnComplete. Completion fades the ice, pauses the base Update and runs the base completion after
 * two seconds.
 */
using System.Collections;
using DG.Tweening;
using JALMEFEN.UI;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class ElementalistMission : AllyMission
    {
        [SerializeField] protected PXJuicyBar barPrefab;
        [SerializeField] protected Health freezeMob;
        [SerializeField] protected SpriteRenderer freezeSprite;
        [SerializeField] protected Transform barPoint;
        [SerializeField] protected ParticleSystem breakFX;

        private static readonly int Frozen = Animator.StringToHash("Frozen");

        private PXJuicyBar _barInstance;

        protected override void Start()
        {
            base.Start();
            
            freezeMob.transform.localPosition = Vector3.zero;
            freezeMob.gameObject.SetActive(true);
            
            freezeMob.OnHealthChangeNoValues += OnHit;
            // The freeze object's death triggers success; this class adds no other route to
            // OnComplete.
            freezeMob.OnDeath += OnComplete;
        }

        protected override void OnStart()
        {
            base.OnStart();

            _barInstance = Instantiate(barPrefab, barPoint.position, Quaternion.identity,
                GameAssets.Instance.ingameCanvas.transform);
            
            _barInstance.Init(1f);
        }

        protected override void OnComplete()
        {
            freezeSprite.DOFade(0f, 2f);
            if (freezeMob != null)
            {
                // Unsubscribing before Kill keeps the death event from calling OnComplete a second
                // time.
                freezeMob.OnDeath -= OnComplete;
                freezeMob.Kill();
            }
            
            // Pause stops the base Update, so the countdown cannot reach OnFailed during the two
            // second delay.
            Pause = true;

            StartCoroutine(DelayedComplete());
            
            breakFX.Play();

            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }
        }

        private IEnumerator DelayedComplete()
        {
            yield return new WaitForSeconds(2f);

            Ally.animator.SetBool(Frozen, false);

            Destroy(freezeSprite.gameObject);
            
            base.OnComplete();
        }

        protected override void OnFailed()
        {
            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }
            
            base.OnFailed();
        }

        private void OnHit()
        {
            if (_barInstance != null)
            {
                // Health ratio: 30 of 100 sets the bar to 0.3, so the bar shrinks as the object
                // takes damage.
                _barInstance.SetProgress(freezeMob.Attribute.Current / freezeMob.Attribute.Max);
            }
        }
    }
}
