/*
 * While this object is enabled, it gets a pooled mini health bar on the in-game canvas, bound to
 * its Health and the pivot transform; the bar is despawned on disable and on destroy.
 */
using Lean.Pool;
using AlmeTro.RPG;
using AlmeTro.UI;
using UnityEngine;

public class EliteBar : MonoBehaviour
{
    public Transform pivot;

    private Health _health;
    private GameObject instance;
    private void Start()
    {
        _health = GetComponent<Health>();
    }

    private void OnDestroy()
    {
        LeanPool.Despawn(instance, 0);
    }

    private void OnDisable()
    {
        LeanPool.Despawn(instance, 0);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so Health is also fetched here for the first enable.
        if (_health == null)
        {
            _health = GetComponent<Health>();
        }
        instance = LeanPool.Spawn(GameAssets.Instance.miniHealthBar, GameAssets.Instance.ingameCanvas.transform);
        instance.GetComponent<MiniHealthBarManager>().Init(_health, pivot);
    }
}
