/*
 * Drives a direction arrow made of a head object and a resizable body sprite. Each frame it
 * rotates the whole arrow to the orientation's current angle plus angleOffset. While show is set,
 * it lengthens the body and pushes both parts outward at offset units per second until the head is
 * maxDistance from its start. When hidden, it resets the size and positions to the values captured
 * in Start. Those start values are read from the scene, unless ignoreStartPosition keeps the ones
 * set in the Inspector.
 */
using JetBrains.Annotations;
using UnityEngine;
using JALMEFEN.SpacialOrientation;
using JALMEFEN.Input;

namespace AlmeTro.Movement
{
    public class SkillArrow : MonoBehaviour
    {
        public JALMEFEN.SpacialOrientation.SpacialOrientation arrow;
        public float angleOffset = -90f;
        public float startAngle= -180f;
        public GameObject head;
        public SpriteRenderer body;
        public float offset = 0f;
        public Vector3 startLocalPosition;
        public Vector3 bodyLocalPosition;
        public Vector2 startSize;
        public float maxDistance = 5f;
        public bool show;
        public float currentDistance = 0f;
        public bool ignoreStartPosition;
    
        
        private void Start()
        {
            if(!ignoreStartPosition)
            {
                startLocalPosition = head.transform.localPosition;
                bodyLocalPosition = body.transform.localPosition;
            }
            startSize = body.size;
            // Initial facing, which the first Update replaces with the orientation angle.
            transform.eulerAngles = new Vector3(0, 0, startAngle);
            
            Invoke("Add", 2f);
        }

        void Add()
        {
            transform.eulerAngles = new Vector3(0, 0, arrow.currentTheta + angleOffset);
        }

        void Update()
        {
            if(!show)
            {
                body.size = startSize;
                body.transform.localPosition = bodyLocalPosition;
                head.transform.localPosition = startLocalPosition;
            }
            body.gameObject.SetActive(show);
            head.SetActive(show);
            
            transform.eulerAngles = new Vector3(0, 0, arrow.currentTheta + angleOffset);
            
            currentDistance = Vector2.Distance(head.transform.localPosition,startLocalPosition);
            // The check uses the distance from before this frame's step, so the head can pass
            // maxDistance by at most one step.
            if (show && currentDistance <= maxDistance)
            {
                body.size = new Vector2(1.39f, body.size.y + offset * Time.deltaTime);
                body.transform.localPosition = new Vector3(body.transform.localPosition.x, body.transform.localPosition.y + offset * Time.deltaTime, 1);
                head.transform.localPosition = new Vector3(head.transform.localPosition.x, head.transform.localPosition.y + offset * Time.deltaTime, 1);
            }
        }
    }
}
