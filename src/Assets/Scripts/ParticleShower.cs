/*
 * Every frame, plays the particle system while the current event equals eventToPlay and stops it
 * otherwise. Play is skipped while already playing, so the effect is not restarted.
 */
using UnityEngine;

public class ParticleShower : MonoBehaviour
{
    public string eventToPlay = "default";

    private ParticleSystem _particleSystem;

    private void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (EventManager.Instance.currentEvent == eventToPlay)
        {
            if (!_particleSystem.isPlaying)
            {
                _particleSystem.Play();
            }
        }

        else
        {
            _particleSystem.Stop();
        }
    }
}
