/*
 * Four skins, which a SkinShopData entry or SkinsContainer's defaultSkin can name.
 */
namespace Assets.Scripts.Themes
{
    public enum SkinType
    {
        Pig,
        Cow,
        Sheep,
        Chicken
    }
}
