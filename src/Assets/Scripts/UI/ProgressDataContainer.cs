using System;
using Assets.Scripts.Themes;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A skin's icons on the collection screen, unlocked and locked.
    /// </summary>
    [Serializable]
    public class ProgressIconsData
    {
        public SkinType skinType;
        public Sprite icon;
        public Sprite iconLocked;
    }

    [CreateAssetMenu(fileName = "ProgressDataContainer", menuName = "Progress icons")]
    public class ProgressDataContainer : ScriptableObject
    {
        public ProgressIconsData[] progressIcons;
    }
}
