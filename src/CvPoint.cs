namespace OpenCvSharp
{
    // 定义一个点
    public struct CvPoint
    {
        /// <summary>
        /// Mutable fields; changing a copy read from a property leaves the original as it was.
        /// </summary>
        public double X;
        public double Y;

        public CvPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
