// Plain stand-in for Unity's engine: the attributes the game's scripts carry (inspector hints).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute
    {
        /// <summary>
        /// Discards the height; Unity's SpaceAttribute keeps it in a height field.
        /// </summary>
        public SpaceAttribute(float height) { }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
