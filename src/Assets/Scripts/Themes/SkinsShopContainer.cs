/*
 * ScriptableObject asset holding the skin shop entries, with a lookup that returns the first entry
 * whose skin type matches, or the default value when none does.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.Themes
{
    [CreateAssetMenu(fileName = "SkinsShopContainer", menuName = "Skins Shop items")]
    public class SkinsShopContainer : ScriptableObject
    {
        public List<SkinShopData> skinShopItems;

        public SkinShopData FindByType(SkinType type)
        {
            return skinShopItems.Find(s => s.skinType == type);
        }
    }
}
