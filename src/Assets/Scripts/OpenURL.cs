/*
 * Exposes one method that opens a given URL through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OpenURL : MonoBehaviour
{
    public void Open(string url) => Application.OpenURL(url);
}
