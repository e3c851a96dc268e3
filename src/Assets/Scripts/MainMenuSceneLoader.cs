/*
 * Component whose Awake does nothing.
 */
using UnityEngine;

public class MainMenuSceneLoader : MonoBehaviour
{
	private void Awake()
    {
	}
}
