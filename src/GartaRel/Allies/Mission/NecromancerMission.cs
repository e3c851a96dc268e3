/*
 * Recruits the ally by having it reach a spawned graveyard. After the start the ally follows the
 * hero 3 to 6 units away, and it completes the mission once it comes within endRange of the
 * graveyard. Completion and failure both fade the graveyard sprite over two seconds and then
 * destroy it; completion also widens the follow band to 7 to 15.
 */
using JALMEFEN.Math;
using GartaRel.Minimap;
using AlmeTro.RPG;
using DG.Tweening;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class NecromancerMission : AllyMission
    {
        [SerializeField] private GameObject graveyardPrefab;
        [SerializeField] private float graveyardMinimumSpawnDistance = 100f;
        [SerializeField] private float graveyardMaximumSpawnDistance = 150f;
        [SerializeField] private float graveyardRange = 50f;
        [SerializeField] private float endRange = 5f;
        
        
        private GameObject _graveyardInstance;

        protected override void OnStart()
        {
            base.OnStart();

            // The random point is used directly as the world position, with no base position
            // added.
            _graveyardInstance = Instantiate(graveyardPrefab, 
                PXMath.RandomTorusPoint(graveyardMinimumSpawnDistance, graveyardMaximumSpawnDistance), 
                Quaternion.identity);
            // Minimap area size is twice graveyardRange; for example, 50 gives 100.
            _graveyardInstance.GetComponent<MiniMapSpot>().areaSize = graveyardRange * 2;

            Ally.follower.moveMode = true;
            Ally.follower.target = Hero.Instance.transform;
            Ally.follower.targetMinDistance = 3f;
            Ally.follower.targetMaxDistance = 6f;
        }

        protected override void Update()
        {
            base.Update();
            
            if (!Started) return;

            // Measured from the ally's own position, so the hero has to lead it there.
            if (Vector2.Distance(transform.position, _graveyardInstance.transform.position) < endRange)
            {
                OnComplete();
            }
        }

        protected override void OnComplete()
        {
            if (_graveyardInstance != null)
            {
                _graveyardInstance.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
                // The delayed destroy matches the two second fade.
                Destroy(_graveyardInstance, 2f);
            }

            Ally.follower.targetMinDistance = 7f;
            Ally.follower.targetMaxDistance = 15f;
            
            base.OnComplete();
        }

        protected override void OnFailed()
        {
            _graveyardInstance.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
            Destroy(_graveyardInstance, 2f);
            
            base.OnFailed();
        }
    }
}
