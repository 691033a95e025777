/*
 * Five ground kinds, Cube2 to Cube8, valued zero to four in order.
 */
namespace Assets.Scripts.Themes
{
    public enum GroundType
    {
        Cube2,
        Cube3,
        Cube5,
        Cube6,
        Cube8
    }
}
