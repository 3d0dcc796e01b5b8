/*
 * Plays Resources clips on numbered channels, each with its own AudioSource that is added to this
 * GameObject on first use and reused after, so a new sound cuts off only its own channel's sound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 语音播放（挂在场景物体 "ARVoice" 上）：按声道播放 Resources 里的声音，每个声道一个 AudioSource
/// </summary>
public class VoiceManager : MonoBehaviour
{
    private readonly Dictionary<int, AudioSource> channels = new Dictionary<int, AudioSource>();

    public void Play(string voice, int channel, bool loop)
    {
        AudioClip clip = Resources.Load<AudioClip>(voice);
        // A path that loads nothing only logs, leaving whatever the channel was playing untouched.
        if (clip == null)
        {
            Debug.Log("没有声音 " + voice);
            return;
        }
        AudioSource source;
        if (!channels.TryGetValue(channel, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            channels[channel] = source;
        }
        source.Stop();
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }

    public void Stop(int channel)
    {
        AudioSource source;
        if (channels.TryGetValue(channel, out source))
        {
            source.Stop();
        }
    }

    public void StopAll()
    {
        foreach (AudioSource source in channels.Values)
        {
            source.Stop();
        }
    }
}
