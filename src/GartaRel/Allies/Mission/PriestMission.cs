/*
 * Recruits the ally by escorting it to a cross. On start, the cross is placed at a random offset
 * from the ally, and the ally heads for it only while the hero stays within stayDistance. The
 * mission completes when the ally is within endDistance of that spot. ToString reports how much of
 * the start-to-cross distance has been covered.
 */
using JALMEFEN.Math;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class PriestMission : AllyMission
    {
        [SerializeField] private float minimumFinalDistance = 50f;
        [SerializeField] private float maximumFinalDistance = 75f;
        [SerializeField] private float stayDistance = 5f;
        [SerializeField] private float endDistance = 0.5f;
        [SerializeField] private GameObject crossPrefab;
        [SerializeField] private GameObject stayArea;
        
        private GameObject _cross;
        
        private Vector2 _startPosition;
        private Vector2 _finalPosition;

        protected override void Update()
        {
            base.Update();
            
            var inStay = Distance < stayDistance;

            if (!Started) return;

            // The target is the cross only while the hero is near; otherwise it is cleared, so
            // progress depends on the hero keeping up.
            Ally.follower.target = inStay ? _cross.transform : null;

            // Measured from the ally to the stored final position, not to the cross object.
            if (Vector2.Distance(_finalPosition, Position) < endDistance)
            {
                OnComplete();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            _finalPosition = Position + PXMath.RandomTorusPoint(minimumFinalDistance, maximumFinalDistance);
            _startPosition = Position;

            _cross = Instantiate(crossPrefab, _finalPosition, Quaternion.identity);
            
            stayArea.SetActive(true);

            Ally.follower.moveMode = true;
            Ally.follower.targetMinDistance = 0f;
        }

        protected override void OnComplete()
        {
            Destroy(_cross);
            
            stayArea.SetActive(false);

            // Restores a follow minimum of 5 after the 0 used to reach the cross.
            Ally.follower.targetMinDistance = 5f;
            base.OnComplete();
        }

        public override string ToString()
        {
            var rawStr = base.ToString();
            var distance = Vector2.Distance(Position, _finalPosition);
            var totalDist = Vector2.Distance(_startPosition,_finalPosition);
            // Before OnStart both positions are zero vectors, so totalDist is 0 and the guard
            // yields 0 instead of dividing by zero; for example, a total of 60 with 15 left gives
            // 75%.
            var percent = distance < totalDist
                ? (totalDist - distance) / totalDist * 100
                : 0f;
            
            // The cast truncates, so 74.9 prints 74.
            return rawStr + $"\n - ({(int) percent})%";
        }
    }
}
