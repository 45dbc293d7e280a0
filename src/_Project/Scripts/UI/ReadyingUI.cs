/*
 * Plays a ready-go text effect each time the object is enabled. It shows "READY?", waits two
 * seconds, then fades the text out while scaling it up. It then swaps the text to "GO!" and fades
 * it back in while shrinking it to normal size. The Outline is turned off for the transition and
 * turned back on at the end.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ReadyingUI : MonoBehaviour
{
    public GameObject textObj;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        // Resetting the text here means each re-enable starts again from "READY?".
        var text = textObj.GetComponent<Text>();
        text.text = "READY?";
        StartCoroutine(TextEffect());
    }

    private IEnumerator TextEffect()
    {
        yield return new WaitForSeconds(2.0f);
        yield return StartCoroutine(FadeOut());
        yield return StartCoroutine(FadeIn());
        textObj.GetComponent<Outline>().enabled = true;
    }

    private IEnumerator FadeOut()
    {
        textObj.GetComponent<Outline>().enabled = false;
        var text = textObj.GetComponent<Text>();
        const float duration = 0.1f;
        text.CrossFadeAlpha(0.0f, duration, false);
        textObj.transform.DOScale(new Vector3(6f, 6f, 6f), duration);
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator FadeIn()
    {
        var text = textObj.GetComponent<Text>();
        text.text = "GO!";
        const float duration = 0.4f;
        text.CrossFadeAlpha(1f, duration, false);
        textObj.transform.DOScale(Vector3.one, duration);
        // Yields only one frame, so the outline comes back while the 0.4 s fade and scale are
        // still running.
        yield return null;
    }
}
