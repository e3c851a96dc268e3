/*
 * Empty component with no behaviour in Start or Update.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
