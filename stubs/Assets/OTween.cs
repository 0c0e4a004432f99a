// Stands in for the tween kit: ValueTo eases a float and reports it to the target by SendMessage.
using System.Collections;
using UnityEngine;

public class OTween : MonoBehaviour
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInOutSine,
    }

    // After delay, sends start, then update with the eased value each frame for duration (the last
    // one exactly to), then end. The runner is a component on target, so it stops with target.
    public static void ValueTo(GameObject target, EaseType ease, float from, float to, float duration, float delay, string start, string update, string end)
    {
        OTween tween = target.AddComponent<OTween>();
        tween.StartCoroutine(tween.Run(target, ease, from, to, duration, delay, start, update, end));
    }

    IEnumerator Run(GameObject target, EaseType ease, float from, float to, float duration, float delay, string start, string update, string end)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        target.SendMessage(start, null, SendMessageOptions.DontRequireReceiver);
        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            target.SendMessage(update, from + (to - from) * Ease(ease, elapsed / duration), SendMessageOptions.DontRequireReceiver);
            yield return null;
            elapsed += Time.deltaTime;
        }
        target.SendMessage(update, to, SendMessageOptions.DontRequireReceiver);
        target.SendMessage(end, null, SendMessageOptions.DontRequireReceiver);
        Destroy(this);
    }

    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.EaseInQuad: return t * t;
            case EaseType.EaseOutQuad: return t * (2.0f - t);
            case EaseType.EaseInOutQuad: return t < 0.5f ? 2.0f * t * t : 1.0f - 2.0f * (1.0f - t) * (1.0f - t);
            case EaseType.EaseInOutSine: return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
            default: return t;
        }
    }
}
