/*
 * Scatters copies of the particle system ps around this object and plays them on demand; SpawnPS
 * has to run before PlayPS, which plays only what pss holds.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.Math;
using UnityEngine;
using Random = UnityEngine.Random;

public class DebugObjectSpawner : MonoBehaviour
{
    public ParticleSystem ps;
    private List<ParticleSystem> pss = new List<ParticleSystem>();

    void SpawnPS()
    {
        for(int i = 0; i < 5; i++)
        {
            for(int j = 0; j < 5; j++)
            {
                // This gives five rings with radius argument 5, 10, 15, 20 and 25, five systems
                // each, 25 in total.
                Vector2 position = PXMath.RandomRadiusPoint((i+1) * 5);
                ParticleSystem e = Instantiate(ps, transform.position + new Vector3(position.x, position.y), Quaternion.identity);
                pss.Add(e);
            }
        }
    }

    private void PlayPS()
    {
        // Inside this loop ps is each stored instance, not the prefab field.
        foreach (var ps in pss)
        {
            ps.Play();
        }
    }
}
