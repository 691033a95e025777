/*
 * Tells CoinCollected handlers whether Pickup collected a coin or a chest.
 */
namespace Assets.Scripts.Tools
{
    public enum CoinType
    {
        Coin,
        Chest
    }
}
