/*
 * Empty component with no behaviour in Start or Update.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
