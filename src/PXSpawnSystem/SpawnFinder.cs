using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Math;
using PXSpawnSystem;
using Dravirel.Helpers;
using SensorToolkit;
using UnityEngine;

namespace PXSpawnSystem
{

    /// <summary>
    /// Finds a free spawn point inside a distance band around origin, using this object's
    /// RangeSensor2D as the probe.
    /// </summary>
    public class SpawnFinder : MonoBehaviour
    {
        public Transform origin;
        public float minimumSpawnDistance = 15f;
        public float maximumSpawnDistance = 30f;
        public List<RangeSensor2D> spawnAreas = new List<RangeSensor2D>();
        
        private RangeSensor2D _sensor2D;
        public GameObject mock;

        public void GetAllSpawnAreas()
        {
            // Only tagged objects carrying a RangeSensor2D count. Areas created later need another
            // call.
            spawnAreas = GameObject.FindGameObjectsWithTag("SpawnArea") //We find all areas
                .ToList()
                .Where(g => g.GetComponent<RangeSensor2D>() != null)
                .Select(g => g.GetComponent<RangeSensor2D>())
                .ToList();
        }
        
        void Start()
        {
            _sensor2D = GetComponent<RangeSensor2D>();
            GetAllSpawnAreas();
        }

        /// <summary>
        /// On success the callback gets the mob and the point. With no area in the band it gets
        /// null and a zero point.
        /// </summary>
        public void StartFinding(GameObject mob, SpawnSuccessCallback callback)
        {
            StartCoroutine(Find(mob, callback));
        }

        public IEnumerator Find(GameObject mob, SpawnSuccessCallback callback)
        {
            bool found = false;
            
            var idealSpawnAreas = spawnAreas.FindAll((s) =>
            {
                var distance = Vector2.Distance(origin.transform.position, s.transform.position); //Distance between spawnfinder and the spawnArea
                return distance >= minimumSpawnDistance && distance <= maximumSpawnDistance; //If its greater than minimum distance and smaller than the maximum
            }); //We first get all valid spawn areas


            if (idealSpawnAreas.Count > 0)
            {
                // Tries one random point per frame and keeps going until a free one is found.
                do
                {
                    var randomArea = idealSpawnAreas[PXDice.Range(0, idealSpawnAreas.Count)]; //we choose one area randomly
                    var spawnPoint = PXMath.RandomRadiusPoint(randomArea.SensorRange) +
                                     new Vector3(randomArea.transform.position.x, randomArea.transform.position.y); //We setup the spawnpoint as big as their range inside of it

                    _sensor2D.transform.position = spawnPoint; //we go to the point

                    // Pulse refreshes DetectedObjects immediately at the new position, so the
                    // check below sees this point.
                    _sensor2D.Pulse(); //we check if theres any mob there or anything using a range sensor
                    
                    if (_sensor2D.DetectedObjects.Count == 0) //apparently no collision and its all good for spawning in that point
                    {
                        found = true;
                        callback(mob, spawnPoint);
                        yield break;
                    }
                    else //theres something there, wait the next frame and try again.
                    {
                        yield return null;
                    }
                } while (!found); 
            }

            // Reached only when no area lies in the band. The failure callback comes one frame
            // later.
            yield return null;
            callback(null, Vector2.zero);
        }
    }
}
