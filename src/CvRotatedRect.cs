namespace OpenCvSharp
{
    /// <summary>
    /// A rectangle turned by Angle degrees about its centre. Angle is measured as
    /// CvOperator.LineOrientation measures it: the Width axis points along the angle, y down.
    /// </summary>
    public struct CvRotatedRect
    {
        CvPoint _center;
        CvSize _size;
        double _angle;

        public CvRotatedRect(CvPoint center, CvSize size, double angle)
        {
            _center = center;
            _size = size;
            _angle = angle;
        }

        public CvPoint Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double CenterX { get { return _center.X; } }
        public double CenterY { get { return _center.Y; } }

        public CvSize Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public double Width { get { return _size.Width; } }
        public double Height { get { return _size.Height; } }

        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public static bool operator ==(CvRotatedRect a, CvRotatedRect b)
        {
            return a._center.Equals(b._center) && a._size.Equals(b._size) && a._angle == b._angle;
        }

        public static bool operator !=(CvRotatedRect a, CvRotatedRect b)
        {
            return !(a == b);
        }
    }
}
