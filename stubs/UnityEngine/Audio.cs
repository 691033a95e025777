// Plain stand-in for Unity's engine: audio (AudioSource, AudioClip, and UnityEngine.Audio's AudioMixer and AudioMixerGroup).
// No sound is played: a played clip is logged as "[audio] play <clip name>".
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip is null) return;
            isPlaying = true;
            EngineHost.Write("[audio] play " + clip.name);
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip is not null) EngineHost.Write("[audio] play " + clip.name);
        }
        bool paused;
        public void Stop() => isPlaying = paused = false;
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; isPlaying = true; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        /// <summary>The groups whose name contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.FindAll(g => g.name.Contains(subPath)).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name) { this.name = name; }
    }
}
