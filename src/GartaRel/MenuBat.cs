/*
 * Decorative menu bat. Init places it at a random height on the left with a random scale and picks
 * a target on the right. Update then steers its Rigidbody2D toward that target, adding a sine
 * wobble and random vertical jitter. The object destroys itself five seconds after Awake.
 */
using JALMEFEN.Audio;
using Dravirel.Helpers;
using UnityEngine;

namespace GartaRel {
  public class MenuBat : MonoBehaviour {
    float _speed = 0;
    Vector2 _scale = Vector2.one;
    float _frequency = 0;
    float _amplitude = 0;
    float _yNoise = 0;
    Vector2 _destination;
    float _deviation;
    RectTransform _rt;
    Rigidbody2D _rb2d;

    void Awake() {
      this._rt = GetComponent<RectTransform>();
      this._rb2d = GetComponent<Rigidbody2D>();
      // Removed after 5 seconds whether or not it has reached its destination.
      Destroy(gameObject, 5f);
    }

    public void Init(float speed, float minimumScale, float maximumScale, float frequency, float amplitude, float noise,
                     Transform container, bool hasAudio) {
      this._speed = speed;
      this._frequency = frequency;
      this._amplitude = amplitude;
      this._yNoise = noise;
      // A random phase keeps bats spawned together from wobbling in step.
      this._deviation = PXDice.Range(0f, 2 * Mathf.PI);
      if (this._rt == null) {
        return;
      }
      float randomY = PXDice.Range(-20, -290);
      this._rt.anchoredPosition = new Vector2(-30, randomY);
      float randomScale = PXDice.Range(minimumScale, maximumScale);
      this._rt.localScale = new Vector3(randomScale, randomScale, 1);
      // Bats scaled above 1 are reparented under container.
      if (randomScale > 1) {
        this._rt.SetParent(container);
      }

      // The target height is drawn within 135 of the start and then clamped. For example, a start
      // of -250 draws from -385 to -115, which the clamp narrows to -290 to -115.
      float nextY = PXDice.Range(randomY - 135, randomY + 135);
      this._destination = new Vector2(1054, Mathf.Clamp(nextY, -290, -20));
      if (hasAudio) {
        AudioManager.Play("menu-bat", "sfx", 0.5f);
      }
    }

    void Update() {
      Vector2 destination = this._destination - this._rt.anchoredPosition;
      // The direction is normalized first, so speed alone sets the pace regardless of distance.
      // The wobble and noise are added to y after normalizing.
      destination = destination.normalized + new Vector2(0f, Mathf.Sin((Time.time + this._deviation) * this._frequency) * this._amplitude + PXDice.Range(-this._yNoise, this._yNoise));
      this._rb2d.velocity = destination * this._speed;
    }
  }
}
