// Plain stand-in for Unity's engine: rendering, particles, physics bodies and camera. They keep their state only; missing art
// is a blank placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>A blank placeholder sprite.</summary>
    public class Sprite : Object { }

    public class Mesh : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>A stable id per property name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;
    }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.values.Clear();
            if (properties != null) foreach (var p in properties.values) block.values[p.Key] = p.Value;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            foreach (var p in block.values) dest.values[p.Key] = p.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public void Emit(int count) => particleCount += count;
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
        public void Clear(bool withChildren = true) => particleCount = 0;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public bool isKinematic { get; set; }
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in EngineHost.components)
                    if (c is Camera cam && !cam.m_Destroyed && cam.enabled && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera") && !cam.gameObject.IsAsset)
                        return cam;
                return null;
            }
        }
    }
}
