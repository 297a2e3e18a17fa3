using System.Collections;
using UnityEngine;

public enum LoadType
{
    LoadingCacheStreamFadeAsync,
    LoadingStreamFadeAsync,
    StreamAsync
}

/// <summary>
/// Loads a level after a delay. The loading and fade views that the type names are art that the
/// game lacks, so every type loads the level the same way.
/// </summary>
public class MgrLevel : MonoBehaviour
{
    public void Load(string levelName, float delay, LoadType type)
    {
        StartCoroutine(IE_Load(levelName, delay));
    }

    IEnumerator IE_Load(string levelName, float delay)
    {
        yield return new WaitForSeconds(delay);
        Application.LoadLevel(levelName);
    }
}
