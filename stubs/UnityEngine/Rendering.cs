// Plain stand-in for Unity's engine: rendering, particles, physics bodies and camera. Nothing is drawn or simulated; missing
// art is a blank placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are discarded; Unity's Texture2D allocates pixels of that size and
        /// reports it.
        /// </summary>
        public Texture2D(int width, int height) { }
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
        public Color color { get; set; } = Color.white;
    }

    public sealed class MaterialPropertyBlock
    {
        public void SetTexture(int nameID, Texture value) { }
    }

    public class Renderer : Component
    {
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Emit, Play, Stop and Clear have empty bodies here, so no particles exist, unlike Unity.
        /// </summary>
        public void Emit(int count) { }
        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
        public void Clear(bool withChildren = true) { }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public bool isKinematic { get; set; }
        /// <summary>
        /// The transform moves at once; Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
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
