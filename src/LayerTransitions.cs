using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a newly drawn view in from the right or the left (the kinds of Transitions that
/// SceneManager uses), over the 0.4 seconds that SceneManager waits before it removes the old view.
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
        float width = Screen.width;
        Vector3 to = view.transform.localPosition, from = to;
        switch (kind)
        {
            case Transitions.slideInFromRightTransition: from = to + new Vector3(width, 0, 0); break;
            case Transitions.slideInFromLeftTransition: from = to - new Vector3(width, 0, 0); break;
        }
        for (float t = 0f; t < duration && view != null; t += Time.deltaTime)
        {
            view.transform.localPosition = Vector3.Lerp(from, to, t / duration);
            yield return null;
        }
        if (view == null) yield break;
        view.transform.localPosition = to;
    }
}
