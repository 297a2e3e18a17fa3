using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds by name: Play keeps one source a name, so replaying a looped sound that plays keeps it
/// going; MultPlay gives each call a one-shot of its own. The sound art is missing, so a clip not
/// found in Resources is a blank placeholder.
/// </summary>
public class MgrAudio : MonoBehaviour
{
    private Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();

    public AudioSource Play(string name, bool loop = false, float volume = 1f, float pitch = 1f)
    {
        AudioSource source;
        if (!m_Sources.TryGetValue(name, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = LoadClip(name);
            m_Sources[name] = source;
        }
        bool keep = loop && source.loop && source.isPlaying;
        source.loop = loop;
        source.volume = volume;
        source.pitch = pitch;
        if (!keep)
        {
            source.Play();
        }
        return source;
    }

    public void MultPlay(string name, float volume = 1f, float pitch = 1f)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = LoadClip(name);
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        Destroy(source, source.clip.length / pitch);
    }

    public AudioSource RandomPlay(string[] names, bool loop = false)
    {
        return Play(names[Random.Range(0, names.Length)], loop);
    }

    public bool IsPlaying(string name)
    {
        AudioSource source;
        return m_Sources.TryGetValue(name, out source) && source.isPlaying;
    }

    public void Stop(string name)
    {
        AudioSource source;
        if (m_Sources.TryGetValue(name, out source))
        {
            source.Stop();
        }
    }

    AudioClip LoadClip(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Audio/" + name);
        // 缺少音效资源时使用1秒的空白占位.
        return clip != null ? clip : AudioClip.Create(name, 44100, 1, 44100, false, false);
    }
}
