// Plain stand-in for Unity's engine: Resources (files under <output>/Assets/Resources, found by name without extension),
// TextAsset and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
        public override string ToString() => text;
    }

    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        internal static void Forget() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) != name) continue;
                if (!cache.TryGetValue(file, out var asset)) cache[file] = asset = Read(file, name);
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        static Object Read(string file, string name)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".mixer":
                    var lines = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                    var mixer = new AudioMixer { name = lines.Length > 0 ? lines[0] : name };
                    mixer.groups.AddRange(lines.Skip(1).Select(g => new AudioMixerGroup(g)));
                    return mixer;
                case ".wav": case ".ogg": case ".mp3":
                    // The file's audio is not read; only the name is set, while Unity imports the
                    // clip's sound.
                    return new AudioClip { name = name };
                default:
                    return new TextAsset(File.ReadAllText(file)) { name = name };
            }
        }

        /// <summary>
        /// Nothing is unloaded and the cache is kept, while Unity frees unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
