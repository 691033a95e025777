using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// Plays short effects by clip id. Ids come from ClipNameToId, which works before Init, so
    /// components can resolve them in field initializers. Clips load from Resources/Sounds.
    /// </summary>
    public static class SoundManager
    {
        private static readonly List<string> clipNames = new List<string>();
        private static readonly List<AudioClip> clips = new List<AudioClip>();
        private static AudioSource[] sources;
        private static int nextSource;

        /// <summary>
        /// The same name always gives the same id.
        /// </summary>
        public static int ClipNameToId(string clipName)
        {
            int id = clipNames.IndexOf(clipName);
            if (id < 0)
            {
                clipNames.Add(clipName);
                clips.Add(null);
                id = clipNames.Count - 1;
            }

            return id;
        }

        /// <summary>
        /// Creates the "SoundManager" object with sourcesCount sources routed to group. It is made
        /// again only when the previous one was destroyed with its scene.
        /// </summary>
        public static void Init(int sourcesCount, AudioMixerGroup group)
        {
            if (sources != null && sources[0] != null)
            {
                return;
            }

            var soundManager = new GameObject("SoundManager");
            sources = new AudioSource[sourcesCount];
            for (int i = 0; i < sourcesCount; i++)
            {
                sources[i] = soundManager.AddComponent<AudioSource>();
                sources[i].outputAudioMixerGroup = group;
            }

            nextSource = 0;
        }

        /// <summary>
        /// Each play takes the next source in turn, so up to as many effects as sources overlap.
        /// </summary>
        public static void Play(int id)
        {
            if (sources == null || sources[0] == null)
            {
                Debug.LogWarning($"SoundManager is not initialized, {clipNames[id]} is not played");
                return;
            }

            if (clips[id] == null)
            {
                clips[id] = Resources.Load<AudioClip>("Sounds/" + clipNames[id]);
                if (clips[id] == null)
                {
                    Debug.LogWarning($"Sound {clipNames[id]} not found");
                    return;
                }
            }

            sources[nextSource].PlayOneShot(clips[id]);
            nextSource = (nextSource + 1) % sources.Length;
        }

        public static void Play(string clipName)
        {
            Play(ClipNameToId(clipName));
        }
    }
}
