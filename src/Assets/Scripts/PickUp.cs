/*
 * Acts as a magnet for pickups. Each frame, every object seen by the RangeSensor2D is slid toward
 * this transform. An object within pickupDistance plays the pickup feedback and is destroyed.
 */
using System;
using MoreMountains.Feedbacks;
using SensorToolkit;
using UnityEngine;

public class PickUp : MonoBehaviour
{
    public RangeSensor2D pickUpSensor;

    public MMFeedbacks pickUpFeedback;

    public float pullForce;

    public float initialPullForce;

    public float pickupDistance;

    public void Awake()
    {
        pickUpSensor = GetComponent<RangeSensor2D>();
        pullForce = initialPullForce;
    }

    private void Update()
    {
        // At the start of each frame pullForce is held between initialPullForce and twice that
        // value; with initialPullForce 5 it stays within 5 to 10 here.
        pullForce = Mathf.Clamp(pullForce, initialPullForce, initialPullForce * 2);

        if(Math.Abs(pullForce - (initialPullForce * 2)) < 0)
        {
            pullForce = initialPullForce;
        }

        foreach (var obj in pickUpSensor.DetectedObjects)
        {
            if((obj.transform.position - transform.position).magnitude >= pickupDistance)
            {
                // The interpolation factor is deltaTime times pullForce, and pullForce grows by
                // one for each pulled object, so later objects in a frame move faster. With
                // pullForce 9 and two objects, the second uses 10, and the next frame clamps 11
                // back to 10.
                obj.transform.position = Vector3.Slerp(obj.transform.position, transform.position, Time.deltaTime * pullForce);
                pullForce++;
            }
            else
            {
                if (pickUpFeedback != null)
                {
                    pickUpFeedback.PlayFeedbacks();
                }

                Destroy(obj.gameObject);
                // Collecting an object resets the pull to its starting strength.
                pullForce = initialPullForce;
            }
        }
    }
}
