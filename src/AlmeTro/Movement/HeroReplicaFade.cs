/*
 * Fades a sprite copy toward full transparency and destroys it once it is nearly invisible.
 */
using UnityEngine;

namespace AlmeTro.Movement
{
    public class HeroReplicaFade : MonoBehaviour
    {
        public float speed = 5f;
        private SpriteRenderer _renderer;

        private Color startColor;
        private Color targetColor;
    
    
        void Start()
        {
            _renderer = GetComponent<SpriteRenderer>();
            startColor = _renderer.color;
            targetColor = new Color(startColor.r,startColor.g,startColor.b,0);
        }
        void Update()
        {
            // Lerping toward the target moves a fixed fraction of the remaining gap each frame.
            // With speed 5 at 60 fps, alpha shrinks by about 8% per frame and drops below 0.0003
            // after roughly 100 frames.
            _renderer.color = Color.Lerp(_renderer.color,targetColor,speed *Time.deltaTime);
            if(_renderer.color.a <=0.0003f)
                Destroy(gameObject);
        }
    }
}
