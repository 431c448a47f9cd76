/*
 * Base for UI screens that fades a CanvasGroup's alpha in coroutines, advancing it once per frame
 * by Time.deltaTime. FadeObjectInOut chains a fade in, a pause and a fade out, and subclasses
 * start these fades with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ABasicUIScreen : APlayableScreen
{
    protected virtual IEnumerator FadeObjectInOut(CanvasGroup p_canvasGroup, float p_duration = 3f, float p_inBetweenPause = 1.5f)
    {
        yield return FadeObjectIn(p_canvasGroup, p_duration);
        yield return new WaitForSeconds(p_inBetweenPause);
        yield return FadeObjectOut(p_canvasGroup, p_duration);
    }

    protected virtual IEnumerator FadeObjectIn(CanvasGroup p_canvasGroup, float p_duration)
    {
        float t = 0f;
        while (t < p_duration)
        {
            t += Time.deltaTime;
            // Clamp01 keeps alpha at 1 when the last frame overshoots; for example, a duration of
            // 0.5 with t reaching 0.52 gives 1, not 1.04.
            p_canvasGroup.alpha = Mathf.Clamp01(t / p_duration);
            yield return null;
        }
    }

    protected virtual IEnumerator FadeObjectOut(CanvasGroup p_canvasGroup, float p_duration)
    {
        float t = 0f;
        while (t < p_duration)
        {
            t += Time.deltaTime;
            p_canvasGroup.alpha = 1f - Mathf.Clamp01(t / p_duration);
            yield return null;
        }
    }
}
