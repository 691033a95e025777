/*
 * Names three sides of a cell: Left, Top and Right, valued zero to two.
 */
namespace Assets.Scripts.Themes
{
    public enum CellSide
    {
        Left,
        Top,
        Right
    }
}
