namespace OpenCvSharp
{
    // 定义一个尺寸
    public struct CvSize
    {
        public double Width;
        public double Height;

        public CvSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public static explicit operator CvSize(Size2d size)
        {
            return new CvSize(size.Width, size.Height);
        }
    }
}
