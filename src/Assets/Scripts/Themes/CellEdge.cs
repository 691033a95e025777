/*
 * Names the four edges of a cell; declaration order gives Up zero.
 */
namespace Assets.Scripts.Themes
{
    public enum CellEdge
    {
        Up,
        Down,
        Left,
        Right
    }
}
