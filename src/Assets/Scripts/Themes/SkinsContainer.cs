using UnityEngine;

namespace Assets.Scripts.Themes
{
    [CreateAssetMenu(fileName = "SkinsContainer", menuName = "Skins")]
    public class SkinsContainer : ScriptableObject
    {
        /// <summary>
        /// The skin a new or reset save starts with, unlocked and selected.
        /// </summary>
        public SkinType defaultSkin;
    }
}
