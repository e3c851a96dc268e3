/*
 * Periodically rings the hero with pooled wall enemies. Update advances _timer while _running and
 * calls ArenaTrap once _timer is within one second of the rolled _chance. ArenaTrap spaces enemies
 * copies of wallMob evenly on a circle around the hero and despawns each after duration seconds.
 * It then rolls a new _chance and restarts the timer. The trap does not fire during boss fights
 * away from "scarletbridge", or while special monsters are alive.
 */
using Lean.Pool;
using Dravirel.Helpers;
using GartaRel;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

public class ArenaEvent : MonoBehaviour
{
    public static ArenaEvent Instance;
    
    public GameObject wallMob;

    public float radius;

    public int enemies;

    public float duration;
    
    public int minFrequency;
    public int maxFrequency;

    private int _chance;

    private bool _running;
    
    public float _timer;

    private Vector3 _center;
    
    void Start()
    {
        Instance = this;
        _chance = PXDice.Range(minFrequency, maxFrequency);
        _timer = 0f;
        _running = true;
    }

    private void Update()
    {
        if (_running)
        {
            _timer += Time.deltaTime; 
        }

        // This is a window check: with _chance 40 the trap fires as soon as _timer passes 39.
        if (Mathf.Abs(_timer - _chance) < 1)
        {
            ArenaTrap();
            _timer = 0f;
        }
    }
    public void ArenaTrap()
    {
        if (GameManager.Instance != null &&
            GameManager.Instance.bossFightIsHappening == true && ScarletScale.CurrentMapId != "scarletbridge")
            return;

        if (ScarletSpawner.Instance.SpecialMonsterAmount != 0)
            return;
        
        _center = Hero.Instance.transform.position;
        _running = false;
        for (int i = 0; i < enemies; i++)
        {
            // The division is on integers: 8 enemies step by 45 degrees (0 to 315), while 7 step
            // by 51, leaving a slightly wider gap between the last wall and the first.
            int angle = (360 / enemies) * i;
            Vector3 position = RandomCircle(_center, radius, angle);
            LeanPool.Despawn(LeanPool.Spawn(wallMob, position, Quaternion.identity), duration);
        }
        Instance._chance = PXDice.Range(minFrequency, maxFrequency);
        Instance._timer = 0f;
        Instance._running = true;
    }

    Vector3 RandomCircle(Vector3 center, float rad, int a)
    {
        float angle = a;
        Vector3 pos;
        // Sine drives x and cosine drives y, so angle 0 sits straight above the center on +y and
        // 90 sits to its right; z keeps the center's value.
        pos.x = center.x + rad * Mathf.Sin(angle * Mathf.Deg2Rad);
        pos.y = center.y + rad * Mathf.Cos(angle * Mathf.Deg2Rad);
        pos.z = center.z;
        return pos;
    }
}
