using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a newly drawn view in by one of the kinds in Transitions, over the 0.4 seconds that
/// SceneManager waits before it removes the old view.
/// </summary>
public static class LayerTransitions
{
    const float duration = 0.4f;

    public static void doTransition(MonoBehaviour runner, Transitions kind, GameObject view)
    {
        runner.StartCoroutine(animate(kind, view));
    }

    static IEnumerator animate(Transitions kind, GameObject view)
    {
        float width = Screen.width, height = Screen.height;
        Vector3 to = view.transform.localPosition, from = to;
        Vector3 scaleTo = view.transform.localScale, scaleFrom = scaleTo;
        float alphaFrom = 1f, alphaTo = 1f;
        switch (kind)
        {
            case Transitions.fadeInTransition: alphaFrom = 0f; break;
            case Transitions.fadeOutTransition: alphaTo = 0f; break;
            case Transitions.slideInFromRightTransition: from = to + new Vector3(width, 0, 0); break;
            case Transitions.slideInFromLeftTransition: from = to - new Vector3(width, 0, 0); break;
            case Transitions.slideOutToRightTransition: to = from + new Vector3(width, 0, 0); break;
            case Transitions.slideOutToLeftTransition: to = from - new Vector3(width, 0, 0); break;
            case Transitions.slideUpTransition: from = to - new Vector3(0, height, 0); break;
            case Transitions.slideDownTransition: from = to + new Vector3(0, height, 0); break;
            case Transitions.flipHTransition: scaleFrom = new Vector3(0, scaleTo.y, scaleTo.z); break;
            case Transitions.flipVTransition: scaleFrom = new Vector3(scaleTo.x, 0, scaleTo.z); break;
            case Transitions.scaleInTransition: scaleFrom = Vector3.zero; break;
            case Transitions.scaleOutTransition: scaleTo = Vector3.zero; break;
        }
        CanvasGroup group = view.GetComponent<CanvasGroup>();
        for (float t = 0f; t < duration && view != null; t += Time.deltaTime)
        {
            float k = t / duration;
            view.transform.localPosition = Vector3.Lerp(from, to, k);
            view.transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, k);
            if (group != null) group.alpha = Mathf.Lerp(alphaFrom, alphaTo, k);
            yield return null;
        }
        if (view == null) yield break;
        view.transform.localPosition = to;
        view.transform.localScale = scaleTo;
        if (group != null) group.alpha = alphaTo;
    }
}
