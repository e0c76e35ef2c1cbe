using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace OpenCvSharp
{
    /// <summary>
    /// Base of every shape painted over an image. The imageMatrix handed to OnPaint is a 3x3
    /// CV_64F matrix that maps image coordinates to control coordinates; null means the points are
    /// in control coordinates already. Each Draw...Core helper returns the shape's handles in
    /// control coordinates, in the order that the shape's mouse code reads them.
    /// </summary>
    public abstract class CvDispObj : INotifyPropertyChanged
    {
        Color _color = Color.Red;
        float _penWidth = 1;
        bool _isControlCoordSystem = false;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged("Color");
                }
            }
        }

        [DefaultValue(1f)]
        public float PenWidth
        {
            get { return _penWidth; }
            set
            {
                if (_penWidth != value)
                {
                    _penWidth = value;
                    OnPropertyChanged("PenWidth");
                }
            }
        }

        /// <summary>
        /// False: the shape lives in image coordinates. True: in control coordinates, and it is
        /// painted without the image matrix.
        /// </summary>
        [DefaultValue(false)]
        public bool IsControlCoordSystem
        {
            get { return _isControlCoordSystem; }
            set
            {
                if (_isControlCoordSystem != value)
                {
                    _isControlCoordSystem = value;
                    OnPropertyChanged("IsControlCoordSystem");
                }
            }
        }

        public abstract void OnPaint(Graphics g, Mat imageMatrix);

        protected static CvPoint[] TransformPoints(Mat matrix, IEnumerable<CvPoint> points)
        {
            if (matrix == null)
                return points.ToArray();

            Point2d[] mapped = Cv2.PerspectiveTransform(points.Select(p => new Point2d(p.X, p.Y)), matrix);
            return Array.ConvertAll(mapped, p => new CvPoint(p.X, p.Y));
        }

        // 绘制直线: handles [begin, end]
        protected static CvPoint[] DrawLineCore(Graphics g, Pen pen, Mat matrix, CvLine line, bool drawHandles)
        {
            CvPoint[] handles = TransformPoints(matrix, new[] { line.BeginPoint, line.EndPoint });
            g.DrawLines(pen, ToPointF(handles));
            if (drawHandles) DrawHandles(g, pen, handles);
            return handles;
        }

        // 绘制圆弧: handles [centre, start, end]
        protected static CvPoint[] DrawArcCore(Graphics g, Pen pen, Mat matrix, CvCircle circle,
            double startAngle, double sweepAngle, bool drawHandles)
        {
            DrawArc(g, pen, matrix, circle.Center, circle.Radius, startAngle, sweepAngle);
            CvPoint[] handles = TransformPoints(matrix, new[]
            {
                circle.Center,
                PointOnCircle(circle.Center, circle.Radius, startAngle),
                PointOnCircle(circle.Center, circle.Radius, startAngle + sweepAngle),
            });
            if (drawHandles) DrawHandles(g, pen, handles);
            return handles;
        }

        // 绘制圆环: handles [centre, inner start, outer start, inner end, outer end, middle start, middle end]
        protected static CvPoint[] DrawRingCore(Graphics g, Pen pen, Mat matrix, CvCircle circle, double ringWidth,
            double startAngle, double sweepAngle, bool drawHandles)
        {
            double inner = circle.Radius - ringWidth / 2;
            double outer = circle.Radius + ringWidth / 2;
            double endAngle = startAngle + sweepAngle;
            DrawArc(g, pen, matrix, circle.Center, inner, startAngle, sweepAngle);
            DrawArc(g, pen, matrix, circle.Center, outer, startAngle, sweepAngle);
            CvPoint[] handles = TransformPoints(matrix, new[]
            {
                circle.Center,
                PointOnCircle(circle.Center, inner, startAngle),
                PointOnCircle(circle.Center, outer, startAngle),
                PointOnCircle(circle.Center, inner, endAngle),
                PointOnCircle(circle.Center, outer, endAngle),
                PointOnCircle(circle.Center, circle.Radius, startAngle),
                PointOnCircle(circle.Center, circle.Radius, endAngle),
            });
            if (drawHandles) DrawHandles(g, pen, handles);
            return handles;
        }

        // 绘制矩形: handles [centre, top left, top right, bottom right, bottom left]
        protected static CvPoint[] DrawRectCore(Graphics g, Pen pen, Mat matrix, CvRect rect, bool drawHandles)
        {
            CvPoint[] handles = TransformPoints(matrix, new[]
            {
                new CvPoint(rect.X + rect.Width / 2, rect.Y + rect.Height / 2),
                new CvPoint(rect.X, rect.Y),
                new CvPoint(rect.X + rect.Width, rect.Y),
                new CvPoint(rect.X + rect.Width, rect.Y + rect.Height),
                new CvPoint(rect.X, rect.Y + rect.Height),
            });
            g.DrawPolygon(pen, ToPointF(handles.Skip(1)));
            if (drawHandles) DrawHandles(g, pen, handles);
            return handles;
        }

        // 绘制旋转矩形: handles [centre, CalcRotatedRectPoints 0 to 7, rotation handle]
        protected static CvPoint[] DrawRotatedRectCore(Graphics g, Pen pen, Mat matrix, CvRotatedRect rect,
            bool drawCenter, bool drawDirection, bool drawDiagonals, bool drawHandles)
        {
            CvPoint[] points = CvOperator.CalcRotatedRectPoints(rect);
            double angle = rect.Angle * Math.PI / 180;
            // One image unit beyond the +Width edge, to find the direction of that axis on screen.
            CvPoint beyond = new CvPoint(points[4].X + Math.Cos(angle), points[4].Y + Math.Sin(angle));
            CvPoint[] mapped = TransformPoints(matrix, new[] { rect.Center }.Concat(points).Concat(new[] { beyond }));

            // The rotation handle lies 20 control units beyond the +Width edge, on the Width axis.
            CvPoint edge = mapped[5];
            double length = CvOperator.DistancePP(edge.X, edge.Y, mapped[9].X, mapped[9].Y);
            mapped[9] = new CvPoint(edge.X + (mapped[9].X - edge.X) / length * 20, edge.Y + (mapped[9].Y - edge.Y) / length * 20);

            PointF[] p = ToPointF(mapped);
            g.DrawPolygon(pen, new[] { p[1], p[2], p[3], p[4] });
            if (drawCenter)
            {
                g.DrawLine(pen, p[0].X - 4, p[0].Y, p[0].X + 4, p[0].Y);
                g.DrawLine(pen, p[0].X, p[0].Y - 4, p[0].X, p[0].Y + 4);
            }
            if (drawDirection) g.DrawLine(pen, p[0], p[9]);
            if (drawDiagonals)
            {
                g.DrawLine(pen, p[1], p[3]);
                g.DrawLine(pen, p[2], p[4]);
            }
            if (drawHandles) DrawHandles(g, pen, mapped);
            return mapped;
        }

        // 绘制多边形
        protected void DrawPolygonCore(Graphics g, Color color, Mat matrix, List<CvPoint> points, Brush vertexBrush, bool light)
        {
            CvPoint[] mapped = TransformPoints(matrix, points);
            PointF[] p = ToPointF(mapped);
            if (light)
            {
                using (Brush fill = new SolidBrush(Color.FromArgb(64, color)))
                {
                    g.FillPolygon(fill, p);
                }
            }
            using (Pen pen = new Pen(color, this.PenWidth))
            {
                g.DrawPolygon(pen, p);
            }
            foreach (PointF point in p)
            {
                g.FillEllipse(vertexBrush, point.X - 2.5f, point.Y - 2.5f, 5, 5);
            }
        }

        /// <summary>
        /// Draws the arc in steps of at most 5 degrees, so that any matrix maps it.
        /// </summary>
        private static void DrawArc(Graphics g, Pen pen, Mat matrix, CvPoint center, double radius, double startAngle, double sweep)
        {
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / 5));
            CvPoint[] points = new CvPoint[steps + 1];
            for (int i = 0; i <= steps; i++)
            {
                points[i] = PointOnCircle(center, radius, startAngle + sweep * i / steps);
            }
            g.DrawLines(pen, ToPointF(TransformPoints(matrix, points)));
        }

        // The point at angle degrees, measured as CvOperator.LineOrientation measures it.
        private static CvPoint PointOnCircle(CvPoint center, double radius, double angle)
        {
            double a = angle * Math.PI / 180;
            return new CvPoint(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a));
        }

        private static void DrawHandles(Graphics g, Pen pen, CvPoint[] handles)
        {
            using (Pen mark = new Pen(pen.Color))
            {
                foreach (CvPoint h in handles)
                {
                    g.DrawRectangle(mark, (float)h.X - 3, (float)h.Y - 3, 6, 6);
                }
            }
        }

        private static PointF[] ToPointF(IEnumerable<CvPoint> points)
        {
            return points.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
        }
    }
}
