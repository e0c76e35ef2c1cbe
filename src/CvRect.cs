namespace OpenCvSharp
{
    // 定义一个矩形
    public struct CvRect
    {
        /// <summary>
        /// X, Y is the top-left corner: CvRect(50, 50, 40, 20) has its centre at (70, 60).
        /// </summary>
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public CvRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Every field must match exactly; there is no tolerance.
        /// </summary>
        public static bool operator ==(CvRect a, CvRect b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(CvRect a, CvRect b)
        {
            return !(a == b);
        }
    }
}
