namespace OpenCvSharp
{
    // 定义一个尺寸
    public struct CvSize
    {
        /// <summary>
        /// A zero or negative side is refused by the drawing shapes' constructors.
        /// </summary>
        public double Width;
        public double Height;

        public CvSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
