using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Timing helpers: a call after a delay, a call repeated at random intervals while its owner lives,
/// and a short shake.
/// </summary>
public class MgrTool : MonoBehaviour
{
    public void YieldMethod(float delay, Action action)
    {
        StartCoroutine(IE_YieldMethod(delay, action));
    }

    public void RandomMethod(GameObject owner, Action action, float min, float max)
    {
        StartCoroutine(IE_RandomMethod(owner, action, min, max));
    }

    public void TweenShake(GameObject go, float delay = 0f)
    {
        StartCoroutine(IE_TweenShake(go, delay));
    }

    IEnumerator IE_YieldMethod(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    IEnumerator IE_RandomMethod(GameObject owner, Action action, float min, float max)
    {
        while (owner)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(min, max));
            if (owner)
            {
                action();
            }
        }
    }

    /// <summary>
    /// Rocks the object about z for 0.4 s, fading out, and puts its rotation back.
    /// </summary>
    IEnumerator IE_TweenShake(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Quaternion rotation = go.transform.localRotation;
        for (float t = 0; t < 0.4f && go; t += Time.deltaTime)
        {
            float angle = 10f * Mathf.Sin(t * 50f) * (1f - t / 0.4f);
            go.transform.localRotation = rotation * Quaternion.Euler(0, 0, angle);
            yield return null;
        }
        if (go)
        {
            go.transform.localRotation = rotation;
        }
    }
}
