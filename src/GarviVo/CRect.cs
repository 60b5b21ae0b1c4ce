namespace GarviVo
{
    /// <summary>
    /// A rectangle held by its edges; right and bottom are one past the last column and row.
    /// </summary>
    public class CRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public CRect()
        {
        }

        public CRect(int l, int t, int r, int b)
        {
            SetPosition(l, t, r, b);
        }

        public void SetPosition(int l, int t, int r, int b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }

        public int Width() { return right - left; }
        public int Height() { return bottom - top; }
    }

    /// <summary>
    /// A straight line between two points, as CImage.DrawLine draws it.
    /// </summary>
    public class CLine
    {
        public POS2D m_start;
        public POS2D m_end;
    }
}
