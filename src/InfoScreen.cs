/*
 * Fills in the title and text, waits the given number of seconds, and fades the CanvasGroup out
 * over about one second of frame time before deactivating the object. Subclasses start it from
 * their own Start coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class InfoScreen : MonoBehaviour
{
    [SerializeField] private Text _title;
    [SerializeField] private Text _information;

    private CanvasGroup _canvasGroup;

    protected IEnumerator ShowInfoAndClose(string title, string text, float duration)
    {
        _canvasGroup = this.GetComponent<CanvasGroup>();
        _title.text = title;
        _information.text = text;

        yield return new WaitForSeconds(duration);

        float t = 0;

        while (t < 1f)
        {
            t += Time.deltaTime;
            _canvasGroup.alpha = 1 - t;
            yield return null;
        }

        this.gameObject.SetActive(false);
    }
}
