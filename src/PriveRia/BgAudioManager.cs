/*
 * A lazily created singleton that owns one AudioSource on a DontDestroyOnLoad object and plays
 * clips from URLs or from Resources through it. Downloaded clips are kept in memory by URL, so
 * asking for the same URL again plays it at once. Every play or stop request increases playSerial.
 * A download that started earlier only plays if no newer request came in while it ran, so a slow
 * download cannot override a later choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveRia
{
    // 背景音乐与提示音：播放网络上的声音文件（下载过的留在内存里）或 Resources 里的声音
    public class BgAudioManager
    {
        private static BgAudioManager instance;

        private readonly AudioSource audioSource;
        private readonly AudioHost host;
        private readonly Dictionary<string, AudioClip> downloaded = new Dictionary<string, AudioClip>();
        // 每次播放或停止加一，下载完成时已不是这次播放就不再播
        private int playSerial;

        // 声音物体上跑下载协程的脚本
        private sealed class AudioHost : MonoBehaviour
        {
        }

        public static BgAudioManager getInstance()
        {
            if (instance == null)
            {
                instance = new BgAudioManager();
            }
            return instance;
        }

        private BgAudioManager()
        {
            GameObject go = new GameObject("BgAudioManager");
            Object.DontDestroyOnLoad(go);
            audioSource = go.AddComponent<AudioSource>();
            host = go.AddComponent<AudioHost>();
        }

        public void PlayNetWorkFile(string url, bool loop = false)
        {
            playSerial++;
            AudioClip clip;
            if (downloaded.TryGetValue(url, out clip))
            {
                Play(clip, loop);
                return;
            }
            // The serial is taken now. For example, if PlayNetWorkFile(a) starts a download as
            // serial 1 and StopPlayAudio runs before it finishes, making serial 2, the finished
            // clip is cached but not played.
            host.StartCoroutine(Download(url, loop, playSerial));
        }

        private IEnumerator Download(string url, bool loop, int serial)
        {
            WWW www = new WWW(url);
            yield return www;
            // On failure nothing is cached, so the next call with this URL downloads it again.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("声音下载失败 " + url + ": " + www.error);
                www.Dispose();
                yield break;
            }
            AudioClip clip = www.GetAudioClip();
            www.Dispose();
            downloaded[url] = clip;
            if (serial == playSerial)
            {
                Play(clip, loop);
            }
        }

        // 循环播放 Resources 里的背景音乐，没有这个声音时返回 false
        public bool PlayResourcesFile(string resourcesPath)
        {
            playSerial++;
            AudioClip clip = Resources.Load<AudioClip>(resourcesPath);
            if (clip == null)
            {
                return false;
            }
            Play(clip, true);
            return true;
        }

        public void StopPlayAudio()
        {
            playSerial++;
            audioSource.Stop();
        }

        private void Play(AudioClip clip, bool loop)
        {
            // The source is stopped before the clip is swapped, so a new request always replaces
            // what was playing.
            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.Play();
        }
    }
}
