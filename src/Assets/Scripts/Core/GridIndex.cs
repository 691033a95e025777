/*
 * Column and row pair with component-wise addition and subtraction. As a struct it is copied by
 * value; for example, (2,3) + (1,-1) gives a new (3,2).
 */
namespace Assets.Scripts.Core
{
    public struct GridIndex
    {
        public int Column;
        public int Row;

        public GridIndex(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public static GridIndex operator +(GridIndex lhs, GridIndex rhs)
        {
            return new GridIndex(lhs.Column + rhs.Column, lhs.Row + rhs.Row);
        }

        public static GridIndex operator -(GridIndex lhs, GridIndex rhs)
        {
            return new GridIndex(lhs.Column - rhs.Column, lhs.Row - rhs.Row);
        }
    }
}
