namespace OpenCvSharp
{
    // 定义一条直线
    public struct CvLine
    {
        CvPoint _beginPoint;
        CvPoint _endPoint;

        public CvLine(CvPoint beginPoint, CvPoint endPoint)
        {
            _beginPoint = beginPoint;
            _endPoint = endPoint;
        }

        public CvPoint BeginPoint
        {
            get { return _beginPoint; }
            set { _beginPoint = value; }
        }

        public CvPoint EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        /// <summary>
        /// A struct property returns a copy, so a point is changed by setting BeginPoint or
        /// EndPoint whole, not through its fields.
        /// </summary>
        public double BeginX { get { return _beginPoint.X; } }
        public double BeginY { get { return _beginPoint.Y; } }
        public double EndX { get { return _endPoint.X; } }
        public double EndY { get { return _endPoint.Y; } }

        /// <summary>
        /// Direction counts: a line from A to B does not equal the line from B to A.
        /// </summary>
        public static bool operator ==(CvLine a, CvLine b)
        {
            return a._beginPoint.Equals(b._beginPoint) && a._endPoint.Equals(b._endPoint);
        }

        public static bool operator !=(CvLine a, CvLine b)
        {
            return !(a == b);
        }
    }
}
