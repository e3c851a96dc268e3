/*
 * Callers enqueue damage numbers with AddOnQueue; a coroutine started in Start dequeues at most
 * one message per frame and passes it to ValueMeter.Build, so a burst of ten hits shows its
 * numbers over ten frames. Instance is the last queue to wake.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.Responses
{
    /// <summary>
    /// Holds the arguments of one ValueMeter.Build call; as a struct, each enqueued message is its
    /// own copy.
    /// </summary>
    public struct DamageMeterMessage
    {
        public ValueMeter.ValueType valueType;
        public HitboxElement elementType;
        public Vector3 position;
        public float damageAmount;
        public bool isCritical;

        public DamageMeterMessage(ValueMeter.ValueType valueType, HitboxElement elementType, Vector3 position, float damageAmount, bool isCritical)
        {
            this.valueType = valueType;
            this.elementType = elementType;
            this.position = position;
            this.damageAmount = damageAmount;
            this.isCritical = isCritical;
        }
    }

    /// <summary>
    /// Builds the floating numbers one per frame, like FXQueue does with the impacts.
    /// </summary>
    public class DamageMeterQueue : MonoBehaviour
    {
        public Queue<DamageMeterMessage> messages = new Queue<DamageMeterMessage>();

        public static DamageMeterQueue Instance;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Stopping by name before starting keeps one Queue loop per component; a string-based
            // stop matches only loops started by name, as here.
            StopCoroutine("Queue");
            StartCoroutine("Queue");
        }

        public void AddOnQueue(ValueMeter.ValueType valueType, HitboxElement elementType, Vector3 position, float damageAmount, bool isCritical = false)
        {
            messages.Enqueue(new DamageMeterMessage(valueType, elementType, position, damageAmount, isCritical));
        }

        IEnumerator Queue()
        {
            while (true)
            {
                if (messages.Count > 0)
                {
                    // The message is dequeued before Build runs, so one that throws is logged and
                    // dropped. The catch keeps the endless loop alive for the next message on the
                    // next frame.
                    try
                    {
                        var m = messages.Dequeue();
                        ValueMeter.Build(m.valueType, m.elementType, m.position, m.damageAmount, m.isCritical);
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
}
