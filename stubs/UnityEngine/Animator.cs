// Plain stand-in for Unity's engine: Animator. The scene gives it clips (AddClip); Play runs one, and when it has played its
// length in scaled time its end event (if any) is called by name on the GameObject's components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        class Clip { public string name, endEvent; public float length; }

        readonly List<Clip> clips = new List<Clip>();
        Clip playing;
        float elapsed;
        bool eventSent;

        public string CurrentState { get; private set; }

        /// <summary>Host side: the scene declares a state with its length and optional end-event method.</summary>
        public void AddClip(string name, float length, string endEventMethod = null)
        {
            clips.RemoveAll(c => c.name == name);
            clips.Add(new Clip { name = name, length = length, endEvent = endEventMethod });
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            var clip = clips.Find(c => c.name == stateName);
            if (clip == null) { Debug.LogWarning($"Animator.GotoState: State could not be found ({stateName})"); return; }
            playing = clip;
            CurrentState = stateName;
            elapsed = float.IsInfinity(normalizedTime) ? 0 : normalizedTime * clip.length;
            eventSent = false;
        }

        internal void Tick()
        {
            if (playing == null || eventSent) return;
            elapsed += Time.deltaTime;
            if (elapsed < playing.length) return;
            eventSent = true;
            if (!string.IsNullOrEmpty(playing.endEvent) && !EngineHost.SendMessage(gameObject, playing.endEvent))
                Debug.LogError($"AnimationEvent '{playing.endEvent}' on animation '{playing.name}' has no receiver!");
        }
    }
}
