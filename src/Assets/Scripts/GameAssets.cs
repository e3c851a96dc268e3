/*
 * A scene-wide registry of prefabs, sprites and limits, reached through the static Instance; a
 * second copy destroys its own GameObject in Awake. In Start it warms the pool:
 * PrePoolMeterPrefabs spawns prePoolSize instances of each damage prefab and of the heal, shell
 * and death-effect prefabs. Each instance is spawned under the in-game canvas, one at a time, and
 * handed back after a second.
 */
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;

public class GameAssets : MonoBehaviour
{
    public static GameAssets Instance;

    [Header("UI")]
    public GameObject miniHealthBar;

    public Canvas ingameCanvas;
    
    [Header("Meters Prefabs")] [SerializeField]
    public GameObject criticalPrefab;

    [SerializeField] public GameObject[] damagePrefabs;

    [SerializeField] public GameObject healPrefab;

    [SerializeField] public GameObject shellPrefab;
    
    [Header("Death FX")]
    public GameObject deathFx;
    
    [Header("Effects")]
    public GameObject defaultBurning;
    public List<GameObject> defaultChill;
    public GameObject defaultCurse;
    public GameObject defaultFreeze;
    public GameObject defaultBleeding;
    public GameObject defaultHealingFX;
    public GameObject defaultFrostFire;
    public List<GameObject> defaultHalo;
    public GameObject defaultMark;
    public List<GameObject> defaultRoot;
    public GameObject dgTarget;
    
    public GameObject lastFaith;
    
    public GameObject shellFX;
    
    public GameObject allyShellFX;

    public List<GameObject> alchemicalMirrorFX;

    public GameObject fadingFormulaFX;

    [Header("Seta")]
    public Sprite eliteArrowPoint;
    public Sprite eliteArrowMarker;

    /// <summary>
    /// This is the number of instances created per prefab during warm-up; with the default of 30,
    /// each prefab takes 60 frames.
    /// </summary>
    public int prePoolSize = 30;

    public int maxWeaponsCount;
    public int maxRelicsCount;
    
    public void Awake()
    {
        if (Instance != null && Instance != this) 
        { 
            Destroy(this.gameObject); 
            return;
        }
        Instance = this; 
    }

    public void Start()
    {
        StartCoroutine(PrePoolMeterPrefabs());
    }

    /// <summary>
    /// Works through one prefab at a time, two frames per instance: with 4 damage prefabs and
    /// prePoolSize 30 the warm-up lasts (4 + 3) * 60 = 420 frames.
    /// </summary>
    public System.Collections.IEnumerator PrePoolMeterPrefabs()
    {
            
        foreach (GameObject g in damagePrefabs)
        {
            GameObject prefab = g;

            for (int i = 0; i < prePoolSize; i++)
            {
                GameObject instance = LeanPool.Spawn(prefab, ingameCanvas.transform);
                // Moved far off-screen so warm-up instances are not seen while active.
                instance.transform.position = new Vector3(-20000, -20000, 0);
                
                yield return null;
                
                // The one-second delay keeps instances spawned within the last second out of the
                // pool while the next ones spawn, so the pool creates new clones instead of
                // handing the same one back each time.
                LeanPool.Despawn(instance, 1f);
                
                yield return null;
            }
        }
        
        for (int i = 0; i < prePoolSize; i++)
        {
            GameObject prefab = LeanPool.Spawn(healPrefab, ingameCanvas.transform);
            prefab.transform.position = new Vector3(-20000, -20000, 0);
                
            yield return null;
                
            LeanPool.Despawn(prefab, 1f);
                
            yield return null;
        }
        
        for (int i = 0; i < prePoolSize; i++)
        {
            GameObject prefab = LeanPool.Spawn(shellPrefab, ingameCanvas.transform);
            prefab.transform.position = new Vector3(-20000, -20000, 0);
                
            yield return null;
                
            LeanPool.Despawn(prefab, 1f);
                
            yield return null;
        }
        
        for (int i = 0; i < prePoolSize; i++)
        {
            // The death effect is also parented to the canvas during warm-up.
            GameObject prefab = LeanPool.Spawn(deathFx, ingameCanvas.transform);
            prefab.transform.position = new Vector3(-20000, -20000, 0);
                
            yield return null;
                
            LeanPool.Despawn(prefab, 1f);
                
            yield return null;
        }
       
    }
}
