namespace OpenCvSharp
{
    // 定义一个圆
    public struct CvCircle
    {
        CvPoint _center;
        double _radius;

        public CvCircle(CvPoint center, double radius)
        {
            _center = center;
            _radius = radius;
        }

        public CvPoint Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double CenterX { get { return _center.X; } }
        public double CenterY { get { return _center.Y; } }

        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        /// <summary>
        /// Exact comparison with no tolerance: a radius computed as 59.9999999 does not equal 60.
        /// </summary>
        public static bool operator ==(CvCircle a, CvCircle b)
        {
            return a._center.Equals(b._center) && a._radius == b._radius;
        }

        public static bool operator !=(CvCircle a, CvCircle b)
        {
            return !(a == b);
        }
    }
}
