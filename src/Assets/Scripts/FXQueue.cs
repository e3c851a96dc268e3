/*
 * Spreads impact effects over frames. Other code enqueues FXMessage entries into the public
 * messages queue. One coroutine, started in Start, dequeues at most one entry per frame, spawns
 * its PXImpact from the pool at the stored position, schedules a despawn after 2 seconds and plays
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Pool;
using Dravirel.Helpers;
using UnityEngine;

public struct FXMessage
{
    public PXImpact obj;
    public Vector2 position;

    public FXMessage(PXImpact obj, Vector2 position)
    {
        this.obj = obj;
        this.position = position;
    }
}
 
public class FXQueue : MonoBehaviour
{
    public Queue<FXMessage> messages = new Queue<FXMessage>();

    public static FXQueue Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Stopping by name first keeps this component from running two copies of the loop.
        StopCoroutine("Queue");
        StartCoroutine("Queue");
    }

    IEnumerator Queue()
    {
        while (true)    
        {
            // Ten messages queued in one frame are played over the next ten frames; an entry with
            // a null prefab is dropped.
            if (messages.Count > 0)
            {
                // An exception from one entry is logged and the loop goes on, so the coroutine
                // keeps running.
                try
                {
                    FXMessage currentObject = messages.Dequeue();

                    if (currentObject.obj != null)
                    {
                        PXImpact newObject = LeanPool.Spawn(currentObject.obj, currentObject.position, Quaternion.identity);
                        LeanPool.Despawn(newObject, 2f);
                        newObject.Play();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
            }

            yield return null;
        }
        
    }
}
