/*
 * Once the UI manager exists, reacts to every UI close by waiting one frame and then showing the
 * loading object only if no UI is active.
 */
using JALMEFEN.UI;
using System.Collections;
using UnityEngine;
public class LoadingController : MonoBehaviour
{
    [SerializeField] private GameObject loadingObject;

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => UIManager.Instance != null);
        UIManager.Instance.OnCloseUI += () => StartCoroutine(Behaviour());
    }

    private IEnumerator Behaviour()
    {
        yield return null;
        loadingObject.SetActive(!UIManager.Instance.UIIsActive);
    }
}
