/*
 * Empty component with no behaviour in Start or Update.
 */
using UnityEngine;

public class Layer : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
