namespace Assets.Scripts.Themes
{
    /// <summary>
    /// One skin's entry in the skins shop.
    /// </summary>
    [System.Serializable]
    public class SkinShopData
    {
        public SkinType skinType;
    }
}
