/*
 * Declares only empty Start and Update methods, so attaching it changes nothing.
 */
using UnityEngine;

public class PXParticleParallax : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
