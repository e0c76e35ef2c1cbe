/*
 * Interactive overlay shapes for an image view: a line, an arc, a ring, an axis-aligned rectangle,
 * a rotated rectangle and a freehand polygon, each painted onto a Graphics surface and reshaped
 * with the mouse. Each shape's OnPaint draws it, and every shape except the polygon stores the
 * handle points returned by its drawing helper in _dragPoints. OnMouseDown then tests the pointer
 * against those handles and records the grabbed one in _dragIndex, OnMouseMove applies the
 * pointer's step to that part, and OnMouseUp clears the grab, so a paint must come before the
 * first press. The polygon keeps its own build, vertex-drag and region-drag state, works in image
 * coordinates and reports selection and editing steps through its Verify event. The repaint and
 * handled flags, passed by reference, tell the caller to redraw and that the event was used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenCvSharp;
using System.ComponentModel;
using System.Linq;

namespace OpenCvSharp
{
    /// <summary>
    /// Base for the draggable shapes; the three fields below carry one drag from press through
    /// moves to release, and each subclass decides what a given handle index changes.
    /// </summary>
    public abstract class CvDrawObj : CvDispObj 
    {
        /// <summary>
        /// Index of the grabbed handle, or -1 when nothing is grabbed; it usually indexes
        /// _dragPoints, but the line also uses 2 for a grab on its body.
        /// </summary>
        internal int _dragIndex = -1;
        /// <summary>
        /// Pointer position at the last press or move, kept in control or image coordinates to
        /// match IsControlCoordSystem, so each move applies only the step since the previous event.
        /// </summary>
        internal CvPoint _dragPos = new CvPoint();
        /// <summary>
        /// Handle positions produced by the last OnPaint; the handle hit tests compare them with
        /// the control-space pointer ctlX, ctlY.
        /// </summary>
        internal CvPoint[] _dragPoints;

        protected CvDrawObj()
        {
        }

        /// <summary>
        /// The shapes other than the polygon return at once when _dragIndex is negative, so a move
        /// without a prior grab leaves them unchanged.
        /// </summary>
        public abstract void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled);

        /// <summary>
        /// Counts a hit when the two points are at most 2 units apart; for (10,10) and (11,11) the
        /// distance is about 1.41, so it returns true. The distance is always written out, so
        /// callers can rank several hits.
        /// </summary>
        protected bool IsCapture(double x1, double y1, double x2, double y2, out double distance)
        {
            distance = CvOperator.DistancePP(x1, y1, x2, y2);
            return distance <= 2;
        }

        /// <summary>
        /// Only the left button starts a grab. Handles are scanned from index 0 upward and the
        /// first one in range wins, so where handles overlap the lower index is taken.
        /// </summary>
        public virtual void OnMouseDown(double ctlX, double ctlY, double imgX, double imgY, MouseButtons button, ref bool repaint, ref bool handled)
        {
            if (button != MouseButtons.Left)
                return;

            // Cleared first so a press that misses every handle leaves no grab from an earlier
            // drag.
            _dragIndex = -1;

            // The start position is stored in the same system the moves will use, so the deltas in
            // OnMouseMove stay consistent.
            if (IsControlCoordSystem)
            {
                _dragPos.X = ctlX;
                _dragPos.Y = ctlY;
            }
            else
            {
                _dragPos.X = imgX;
                _dragPos.Y = imgY;
            }

            for (int i = 0; i < _dragPoints.Length; i++)
            {
                double dist;
                if (this.IsCapture(ctlX, ctlY, _dragPoints[i].X, _dragPoints[i].Y, out dist))
                {
                    // 控制点被按下
                    _dragIndex = i;
                    handled = true;
                    repaint = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Ends any grab; later moves do nothing until a new press picks a handle.
        /// </summary>
        public virtual void OnMouseUp(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
        {
            _dragIndex = -1;
        }

        public virtual void OnMouseEnter()
        {
        }

        public virtual void OnMouseLeave()
        {
        }

        /// <summary>
        /// Returns false to show the double click was not used; the polygon overrides this to
        /// report it.
        /// </summary>
        public virtual bool OnMouseDoubleClick()
        {
            return false;
        }

        // 定义一条直线
        public class CvDrawLine : CvDrawObj
        {
            /// <summary>
            /// The line's two endpoints; handle 0 moves the begin point, handle 1 the end point,
            /// and index 2 moves both.
            /// </summary>
            CvLine _line;

            public CvDrawLine(CvLine line)
            {
                _line = line;
            }

            [RefreshProperties(RefreshProperties.All)]
            public CvLine Line
            {
                get { return _line; }
                set
                {
                    // Only a real change is stored and raises PropertyChanged;
                    // RefreshProperties.All makes a property grid reload every property after an
                    // edit.
                    if (_line != value)
                    {
                        _line = value;
                        OnPropertyChanged("Line");
                    }
                }
            }

            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                using (Pen pen = new Pen(this.Color, this.PenWidth))
                {
                    // Passes null instead of the image matrix when the shape is in control
                    // coordinates; the returned points become the handles for the next press.
                    _dragPoints = DrawLineCore(g, pen, IsControlCoordSystem? null:imageMatrix, this.Line, true);
                }
            }

            public override void OnMouseDown(double ctlX, double ctlY, double imgX, double imgY, MouseButtons button, ref bool repaint, ref bool handled)
            {
                if (button != MouseButtons.Left)
                    return;

                // The endpoint test runs first; the line body is tested only when no endpoint was
                // grabbed.
                base.OnMouseDown(ctlX, ctlY, imgX, imgY, button, ref repaint, ref handled);

                if (_dragIndex < 0)
                {
                    // A press within 10 units of the line given by the first two handles grabs the
                    // whole line as index 2, a wider margin than the 2-unit endpoint capture.
                    if (CvOperator.DistancePl(ctlX,ctlY,
                        _dragPoints[0].X,_dragPoints[0].Y,
                        _dragPoints[1].X,_dragPoints[1].Y) <= 10)
                    {
                        _dragIndex = 2;
                        handled = true;
                        repaint = true;
                    }
                }
            }

            public override void OnMouseMove(double ctlX, double ctlY,double imgX,double imgY,ref bool repaint, ref bool handled)
            {
                if (_dragIndex < 0)
                    return;

                double dx;
                double dy;

                // The step is taken from the last stored position, which then moves to the
                // pointer: from (100,50) to (103,48) gives dx = 3, dy = -2, and the next move
                // measures from (103,48).
                if (IsControlCoordSystem)
                {
                    dx = ctlX - _dragPos.X;
                    dy = ctlY - _dragPos.Y;

                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;
                }
                else
                {
                    dx = imgX - _dragPos.X;
                    dy = imgY - _dragPos.Y;

                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                }

                CvLine line = this.Line;

                // Index 2 shifts both ends by the same step, so the line translates without
                // changing its length or direction.
                switch (_dragIndex)
                {
                    case 0: // 拖动起点
                        line.BeginPoint = new CvPoint(
                            this.Line.BeginX + dx,
                            this.Line.BeginY + dy);
                        break;
                    case 1: // 拖动终点
                        line.EndPoint =new CvPoint(
                            this.Line.EndX + dx,
                            this.Line.EndY + dy);
                        break;
                    case 2: // 拖动直线
                        line.BeginPoint = new CvPoint(
                            this.Line.BeginX + dx,
                            this.Line.BeginY + dy);
                        line.EndPoint = new CvPoint(
                            this.Line.EndX + dx,
                            this.Line.EndY + dy);
                        break;
                }

                // Writing back through the property raises the change notification when the line
                // differs.
                Line = line;
                repaint = true;
                handled = true;
            }
        }

        // 定义一个圆弧
        public class CvDrawCircle : CvDrawObj
        {
            /// <summary>
            /// Center and radius of the arc; the constructor and the setter keep the radius above
            /// zero.
            /// </summary>
            CvCircle _circle;
            /// <summary>
            /// Start and sweep default to the full circle, start 0 and sweep 360.
            /// </summary>
            double _startAngle = 0;
            double _sweepAngle = 360;
            /// <summary>
            /// When false, handle drags change only the radius and leave both angles as they are.
            /// </summary>
            bool _angleEnabled = false;

            public CvDrawCircle(CvCircle circle)
            {
                // A zero or negative radius is refused here with an exception, while the Circle
                // setter ignores such values without notice.
                if (circle.Radius <= 0)
                {
                    throw new ArgumentException("circle.Radius <= 0d", "circle");
                }

                _circle = circle;
            }

            [RefreshProperties(RefreshProperties.All)]
            public virtual CvCircle Circle
            {
                get { return _circle; }
                set
                {
                    // Equal values and radii of zero or less are ignored; only a real change
                    // raises PropertyChanged.
                    if (_circle != value && value.Radius > 0)
                    {
                        _circle = value;
                        OnPropertyChanged("Circle");
                    }
                }
            }

            [DefaultValue(0.0)]
            [RefreshProperties(RefreshProperties.All)]
            public virtual double StartAngle
            {
                get { return _startAngle; }
                set
                {
                    if (_startAngle != value)
                    {
                        // Values beyond ±360 are reduced with %, which keeps the sign: 450 becomes
                        // 90 and -450 becomes -90, while 360 and -360 themselves are kept.
                        if ((value < -360) || (value > 360))
                            _startAngle = value % 360;
                        else
                            _startAngle = value;

                        OnPropertyChanged("StartAngle");
                    }
                }
            }

            [DefaultValue(360.0)]
            [RefreshProperties(RefreshProperties.All)]
            public virtual double SweepAngle
            {
                get { return _sweepAngle; }
                set
                {
                    if (_sweepAngle != value)
                    {
                        // Only positive sweeps are stored, reduced modulo 360, so 450 becomes 90
                        // and 360, the full circle, stays 360. A sweep of zero or less leaves the
                        // stored value as it was, yet PropertyChanged is still raised.
                        if (value > 0)
                        {
                            _sweepAngle = value % 360 == 0 ? 360 : value % 360;
                        }
                        OnPropertyChanged("SweepAngle");
                    }
                }
            }

            [DefaultValue(false)]
            [RefreshProperties(RefreshProperties.All)]
            public virtual bool AngleEnabled
            {
                get { return _angleEnabled; }
                set
                {
                    if (_angleEnabled != value)
                    {
                        _angleEnabled = value;
                        OnPropertyChanged("AngleEnabled");
                    }
                }
            }

            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                using (Pen pen = new Pen(this.Color, this.PenWidth))
                {
                    // Start and sweep are passed on every paint, so angle changes made by a drag
                    // show on the next repaint.
                    this._dragPoints = DrawArcCore(g, pen, IsControlCoordSystem ? null : imageMatrix, this.Circle,
                        this.StartAngle,this.SweepAngle ,true);
                }
            }

            /// <summary>
            /// Repeats the base handle search but scans from the last handle down and stops at the
            /// first hit, so where handles overlap the highest index wins.
            /// </summary>
            public override void OnMouseDown(double ctlX, double ctlY, double imgX, double imgY, MouseButtons button, ref bool repaint, ref bool handled)
            {
                if (button != MouseButtons.Left)
                    return;

                _dragIndex = -1;
                if (IsControlCoordSystem)
                {
                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;
                }
                else
                {
                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                }

                for (int i = _dragPoints.Length - 1; i >= 0; i--)
                {
                    double dist;
                    if (this.IsCapture(ctlX, ctlY, this._dragPoints[i].X, this._dragPoints[i].Y, out dist))
                    {
                        // 控制点被按下
                        _dragIndex = i;
                        repaint = true;
                        handled = true;
                        break;
                    }
                }
            }

            public override void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                if (_dragIndex < 0)
                    return;

                double dx;
                double dy;
                double distance;
                double angle = 0;

                // Besides the step, the pointer's distance from the current center becomes a
                // candidate radius, and its direction from the center becomes a candidate angle
                // when angles are on; both use the center as it was before this move.
                if (IsControlCoordSystem)
                {
                    dx = ctlX - _dragPos.X;
                    dy = ctlY - _dragPos.Y;
                    distance = CvOperator.DistancePP(Circle.CenterX, Circle.CenterY, ctlX, ctlY);
                    if (_angleEnabled)
                    {
                        angle = CvOperator.LineOrientation(Circle.CenterX, Circle.CenterY, ctlX, ctlY);
                    }

                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;
                }
                else
                {
                    dx = imgX - _dragPos.X;
                    dy = imgY - _dragPos.Y;
                    distance = CvOperator.DistancePP(Circle.CenterX, Circle.CenterY, imgX, imgY);

                    if (_angleEnabled)
                    {
                        angle = CvOperator.LineOrientation(Circle.CenterX, Circle.CenterY, imgX, imgY);
                    }

                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                }

                CvCircle circle = this.Circle;

                // Index 0 moves the center by the step; 1 sets the radius and, with angles on, the
                // start angle; 2 sets the radius and, with angles on, the sweep.
                switch (_dragIndex)
                {
                    case 0: // 拖动整个圆弧
                        circle.Center = new CvPoint(
                            Circle.CenterX + dx,
                            Circle.CenterY + dy);
                        break;
                    case 1: // 拖动半径
                        circle.Radius = distance;
                        if (AngleEnabled)
                        {
                            StartAngle = angle;
                        }
                        break;
                    case 2: // 拖动半径和角度
                        circle.Radius = distance;
                        if (AngleEnabled)
                        {
                            // The sweep runs from the start to the pointer: with start 300 and
                            // pointer angle 30, 30 is not above 300, so the sweep is 360 + 30 -
                            // 300 = 90; when both angles are equal it becomes 360.
                            if (angle > this.StartAngle)
                            {
                                this.SweepAngle = angle - this.StartAngle;
                            }
                            else
                            {
                                this.SweepAngle = 360 + angle - this.StartAngle;
                            }
                        }
                        break;
                }

                // Written back through the setter, which ignores a zero radius, as when the
                // pointer sits on the center.
                Circle = circle;
                repaint = true;
                handled = true;
            }
        }

        // 定义一个圆环
        public class CvDrawRing : CvDrawCircle
        {
            /// <summary>
            /// Full width of the band, centered on Circle.Radius, so the ring spans from Radius -
            /// width/2 to Radius + width/2.
            /// </summary>
            private double _ringWidth;

            public CvDrawRing(CvCircle circle, double ringWidth)
                : base(circle)
            {
                // The base constructor checks the radius first, so a bad circle throws before the
                // width is checked.
                if (ringWidth <= 0)
                {
                    throw new ArgumentException("ringWidth <= 0d", "ringWidth");
                }

                _ringWidth = ringWidth;
            }

            [RefreshProperties(RefreshProperties.All)]
            public virtual double RingWidth
            {
                get { return _ringWidth; }
                set
                {
                    if (_ringWidth != value)
                    {
                        // A width of 2 * Radius or more would put the inner edge at zero or below,
                        // so such values are dropped without notice.
                        if (value < Circle.Radius * 2)
                        {
                            _ringWidth = value;
                            OnPropertyChanged("RingWidth");
                        }
                    }
                }
            }

            public override CvCircle Circle
            {
                get
                {
                    return base.Circle;
                }
                set
                {
                    // The ring needs RingWidth < 2 * Radius, as the RingWidth setter does, so the
                    // inner edge stays above zero. Circles that break this are ignored without notice.
                    if (value.Radius * 2 > RingWidth)
                        base.Circle = value;
                }
            }

            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                using (Pen pen = new Pen(this.Color, this.PenWidth))
                {
                    // The helper's returned handle points become the targets for the next press,
                    // and the index of the grabbed one picks a case in OnMouseMove.
                    this._dragPoints = DrawRingCore(g, pen, IsControlCoordSystem ? null : imageMatrix, this.Circle,
                        this.RingWidth,
                        this.StartAngle,
                        this.SweepAngle,
                        true);
                }
            }

            public override void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                if (_dragIndex < 0)
                    return;

                double dx;
                double dy;
                double distance;
                double angle = 0;

                // Same inputs as the arc: a step for moving, the pointer's distance from the
                // current center and, with angles on, the pointer's direction.
                if (IsControlCoordSystem)
                {
                    dx = ctlX - _dragPos.X;
                    dy = ctlY - _dragPos.Y;
                    distance = CvOperator.DistancePP(Circle.CenterX, Circle.CenterY, ctlX, ctlY);
                    if (AngleEnabled)
                    {
                        angle = CvOperator.LineOrientation(Circle.CenterX, Circle.CenterY, ctlX, ctlY);
                    }

                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;
                }
                else
                {
                    dx = imgX - _dragPos.X;
                    dy = imgY - _dragPos.Y;
                    distance = CvOperator.DistancePP(Circle.CenterX, Circle.CenterY, imgX, imgY);
                    if (AngleEnabled)
                    {
                        angle = CvOperator.LineOrientation(Circle.CenterX, Circle.CenterY, imgX, imgY);
                    }

                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                }

                // With Radius 50 and RingWidth 20, innerRadius is 40 and outerRadius is 60.
                double innerRadius = Circle.Radius - RingWidth / 2;
                double outerRadius = innerRadius + RingWidth;
                CvCircle circle = Circle;

                // Indexes 0, 5 and 6 behave as in the arc; 1 and 3 move the inner edge, and 2 and
                // 4 move the outer edge.
                switch (_dragIndex)
                {
                    case 0: // 拖动整个圆环
                        circle.Center = new CvPoint(
                            Circle.CenterX + dx,
                            Circle.CenterY + dy);
                        break;
                    case 1://移动内圆
                    case 3:
                        // Moving one edge keeps the other edge in place: the width and the middle
                        // radius both change. A drag that crosses the other edge is ignored.
                        innerRadius = distance;
                        if (innerRadius < outerRadius)
                        {
                            // Width is set before the circle, so it is checked against the old
                            // radius: with Radius 50 and RingWidth 20, dragging the inner edge to
                            // 30 gives width 30 and radius 45, and 30 is below 100, so both are
                            // kept.
                            RingWidth = outerRadius - innerRadius;
                            circle.Radius = (innerRadius + outerRadius) / 2;
                        }
                        break;
                    case 2://移动外圆
                    case 4:
                        outerRadius = distance;
                        // Dragging the outer edge of that same ring to 70 keeps the inner edge at
                        // 40 and gives width 30 and radius 55.
                        if (innerRadius < outerRadius)
                        {
                            RingWidth = outerRadius - innerRadius;
                            circle.Radius = (innerRadius + outerRadius) / 2;
                        }
                        break;
                    case 5: // 拖动半径
                        // Only the middle radius changes here, so the band keeps its width and
                        // moves with it.
                        circle.Radius = distance;
                        if (AngleEnabled)
                        {
                            StartAngle = angle;
                        }
                        break;
                    case 6: // 拖动半径和角度
                        circle.Radius = distance;
                        if (AngleEnabled)
                        {
                            if (angle > this.StartAngle)
                            {
                                this.SweepAngle = angle - this.StartAngle;
                            }
                            else
                            {
                                this.SweepAngle = 360 + angle - this.StartAngle;
                            }
                        }
                        break;
                }

                // An unchanged copy is ignored by the setter. For cases 1 to 6, the new radius
                // must still exceed half of RingWidth.
                Circle = circle;
                repaint = true;
                handled = true;
            }
        }

        // 定义一个矩形
        public class CvDrawRect : CvDrawObj
        {
            /// <summary>
            /// Axis-aligned rectangle; the constructor accepts a zero width or height, while the
            /// setter only takes values above zero.
            /// </summary>
            CvRect _rect;

            public CvDrawRect(CvRect rect)
            {
                if (rect.Width < 0 || rect.Height < 0)
                {
                    throw new ArgumentException("rect.Width < 0d || rect.Height < 0d", "rect");
                }

                _rect = rect;
            }

            [RefreshProperties(RefreshProperties.All)]
            public virtual CvRect Rect
            {
                get { return _rect; }
                set
                {
                    // A change is stored only when width and height are both above zero; otherwise
                    // the old rectangle stays.
                    if (value != _rect && value.Width > 0 && value.Height > 0)
                    {
                        _rect = value;
                        OnPropertyChanged("Rect");
                    }
                }
            }

            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                using (Pen pen = new Pen(this.Color, this.PenWidth))
                {
                    this._dragPoints = DrawRectCore(g, pen, IsControlCoordSystem ? null : imageMatrix, this.Rect, true);
                }
            }

            public override void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                if (_dragIndex < 0)
                    return;

                double dx;
                double dy;

                if (IsControlCoordSystem)
                {
                    dx = ctlX - this._dragPos.X;
                    dy = ctlY - this._dragPos.Y;

                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;
                }
                else
                {
                    dx = imgX - this._dragPos.X;
                    dy = imgY - this._dragPos.Y;

                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                }
                double centerX;
                double centerY;
                double half_w;
                double half_h;
                // Index 0 translates the rectangle; indexes 1 to 4 resize it symmetrically about
                // its current center, so the opposite side moves as well.
                switch (_dragIndex)
                {
                    case 0:
                        this.Rect = new CvRect(
                                        this.Rect.X + dx,
                                        this.Rect.Y + dy,
                                        this.Rect.Width,
                                        this.Rect.Height);
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        // half_w is the pointer's distance from the vertical line through the
                        // center, and half_h its distance from the horizontal one: for rect
                        // (10,20,40,30) the center is (30,35), and a pointer at (55,60) gives 25
                        // and 25 and the new rect (5,10,50,50).
                        centerX = this.Rect.X + this.Rect.Width / 2;
                        centerY = this.Rect.Y + this.Rect.Height / 2;
                        if (IsControlCoordSystem)
                        {
                            half_w = CvOperator.DistancePl(ctlX, ctlY, centerX, -1, centerX, 1);//控制点到X的距离
                            half_h = CvOperator.DistancePl(ctlX, ctlY, -1, centerY, 1, centerY);
                        }
                        else
                        {
                            half_w = CvOperator.DistancePl(imgX, imgY, centerX, -1, centerX, 1);//控制点到X的距离
                            half_h = CvOperator.DistancePl(imgX, imgY, -1, centerY, 1, centerY);
                        }

                        // A pointer on either center line gives a zero width or height, which the
                        // setter ignores, so the rectangle keeps its last size.
                        this.Rect = new CvRect(centerX - half_w, centerY - half_h, half_w * 2, half_h * 2);
                        break;
                }
                repaint = true;
                handled = true;
            }
        }

        // 定义一个旋转矩形
        public class CvDrawRotatedRect : CvDrawObj
        {
            /// <summary>
            /// Center, size and angle; the constructor needs both sides above zero, while the
            /// setter accepts any changed value.
            /// </summary>
            CvRotatedRect _rotatedRect;

            public CvDrawRotatedRect(CvRotatedRect rotatedRect)
            {
                if (rotatedRect.Width <= 0 || rotatedRect.Height <= 0)
                {
                    throw new ArgumentException("rotatedRect.Width <= 0d || rotatedRect.Height <= 0d", "rotatedRect");
                }

                _rotatedRect = rotatedRect;
            }

            [RefreshProperties(RefreshProperties.All)]
            public virtual CvRotatedRect RotatedRect
            {
                get { return _rotatedRect; }
                set
                {
                    if (_rotatedRect != value)
                    {
                        _rotatedRect = value;
                        OnPropertyChanged("RotatedRect");
                    }
                }
            }

            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                using (Pen pen = new Pen(this.Color, this.PenWidth))
                {
                    // The four flags go to the drawing helper unchanged; the handles it returns
                    // are the targets for the next press, and OnMouseMove reads indexes 0 to 9.
                    this._dragPoints = DrawRotatedRectCore(g, pen, IsControlCoordSystem ? null : imageMatrix, _rotatedRect, 
                        true, true, false, true);
                }
            }

            public override void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                if (_dragIndex < 0)
                    return;

                double dx;
                double dy;
                double pointerX;
                double pointerY;

                // pointerX and pointerY hold the pointer in the active coordinate system, so the
                // size and angle cases need not branch again.
                if (IsControlCoordSystem)
                {
                    dx = ctlX - this._dragPos.X;
                    dy = ctlY - this._dragPos.Y;

                    _dragPos.X = ctlX;
                    _dragPos.Y = ctlY;

                    pointerX = ctlX;
                    pointerY = ctlY;
                }
                else
                {
                    dx = imgX - this._dragPos.X;
                    dy = imgY - this._dragPos.Y;

                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;

                    pointerX = imgX;
                    pointerY = imgY;
                }

                // Points of the current rectangle are computed before any change, so sizes are
                // measured against the shape as it was at the start of this move.
                CvPoint[] rectPoints = CvOperator.CalcRotatedRectPoints(this.RotatedRect);
                CvRotatedRect rect = this.RotatedRect;

                // Each size is twice the pointer's distance from a line through two of the
                // computed points, so the rectangle grows or shrinks symmetrically about its
                // center: a pointer 30 units from the line through points 5 and 7 makes the width
                // 60.
                switch (_dragIndex)
                {
                    case 0: // 拖动整个矩形
                        rect.Center = new CvPoint(
                            rect.CenterX + dx,
                            rect.CenterY + dy);
                        break;
                    case 1: // 拖动四角
                    case 2:
                    case 3:
                    case 4:
                        // 计算宽度和高度
                        rect.Size = new CvSize(
                                2 * CvOperator.DistancePl(pointerX, pointerY, rectPoints[5].X, rectPoints[5].Y, rectPoints[7].X, rectPoints[7].Y),
                                2 * CvOperator.DistancePl(pointerX, pointerY, rectPoints[4].X, rectPoints[4].Y, rectPoints[6].X, rectPoints[6].Y));
                        break;
                    case 5: // 拖动宽
                    case 7:
                        // 计算宽度
                        rect.Size = new CvSize(
                            2 * CvOperator.DistancePl(pointerX, pointerY, rectPoints[5].X, rectPoints[5].Y, rectPoints[7].X, rectPoints[7].Y),
                            this.RotatedRect.Height);
                        break;
                    case 6: // 拖动高
                    case 8:
                        // 计算高度
                        rect.Size = new CvSize(
                            this.RotatedRect.Width,
                            2 * CvOperator.DistancePl(pointerX, pointerY, rectPoints[4].X, rectPoints[4].Y, rectPoints[6].X, rectPoints[6].Y));
                        break;
                    case 9: // 拖动角度
                        // The angle becomes the direction from the center to the pointer, in the
                        // convention LineOrientation returns.
                        rect.Angle = CvOperator.LineOrientation(rect.CenterX,rect.CenterY,  pointerX, pointerY);
                        break;
                }

                // Center, size and angle stay in one value that is written back once, raising one
                // change notification.
                this.RotatedRect = rect;
                repaint = true;
                handled = true;
            }
        }

        // 定义一个闭合的区域
        public class CvDrawPolygon : CvDrawObj
        {
            #region //--- 属性 ---//
            /// <summary>
            /// Outline color, red by default, changed by ChangeColor and passed to the polygon
            /// drawing.
            /// </summary>
            private Color _lineColor = Color.Red;
            /// <summary>
            /// Vertices in image coordinates; every pointer test in this class uses imgX and imgY.
            /// </summary>
            private List<CvPoint> _polygonPoints;
            /// <summary>
            /// True while points are being added; presses and moves grow the list, and a right
            /// click ends the mode.
            /// </summary>
            private bool _isBuildingPoints;
            private bool _isDraggingVertex;
            /// <summary>
            /// Hides the inherited _dragIndex; the polygon's methods use this one to name the
            /// vertex being dragged.
            /// </summary>
            private int _dragIndex = -1;
            /// <summary>
            /// Pointer position at the last vertex-drag step, separate from _dragPos, which drives
            /// region moves.
            /// </summary>
            private CvPoint _dragStartPoint;
            /// <summary>
            /// ID reported with most Verify events; it is -1 unless given to the first constructor
            /// or set by Changeid.
            /// </summary>
            private int iD = -1;
            /// <summary>
            /// Highlight flag passed to the drawing; hovering sets it while the pointer is inside
            /// the polygon.
            /// </summary>
            private bool _isLight = false;
            /// <summary>
            /// Held left button; while building, moves with it held add points, and it stops the
            /// hover cursor changes.
            /// </summary>
            public bool _PressLeftButton;//鼠标左键按下状态变量 
            /// <summary>
            /// Raised with a message when building ends, when an undo empties the build, and when
            /// the polygon is selected or double-clicked; all but the first also carry the ID.
            /// </summary>
            public event EventHandler<ModelEventArgs> Verify;//触发事件的核心
            /// <summary>
            /// Set by a press inside the polygon and cleared on release; while set, moves translate
            /// every vertex.
            /// </summary>
            private bool _isInRegion;//判断是否在多边形区域内
            /// <summary>
            /// Pending next vertex, drawn as the open edge to the pointer while building.
            /// </summary>
            private CvPoint _drawPoint;//绘画点
            /// <summary>
            /// When false, painting, presses and moves are skipped.
            /// </summary>
            private bool _isDisp;//判断是否显示
            private bool _isSelect;//判断是否该多边形被选也
            /// <summary>
            /// The one-argument form leaves ID at 0, which is how EndBuildingPoints raises its
            /// event.
            /// </summary>
            public class ModelEventArgs : System.EventArgs//触发委托的事件
            {
                public string Message { get; private set; }
                public int ID { get; private set; }

                public ModelEventArgs(string message)
                {
                    this.Message = message;
                }
                public ModelEventArgs(string message, int _iD)
                {
                    this.Message = message;
                    this.ID = _iD;
                }
            }
            /// <summary>
            /// Returns the live list, so a caller that changes it changes the polygon.
            /// </summary>
            public List<CvPoint> cvPoints
            {
                get { return _polygonPoints; }
            }
            public int ID
            {
                get { return iD; }
            }
            public bool IsBuildingPoints
            {
                get { return _isBuildingPoints; }
            }
            public bool IsDisp
            {
                get { return _isDisp; }
            }
            public bool IsSelect
            {
                get { return _isSelect; }
            }
            public Color DrawColor
            {
                get { return _lineColor; }
            }

            #endregion

            #region //--- 再定义方法 ---"

            //构造函数1：设计阶段，多边形手动绘制
            public CvDrawPolygon(Color brush, int ID = -1)
            {
                // Starts in build mode with an empty list, so the points come from the mouse.
                _polygonPoints = new List<CvPoint>();
                _isBuildingPoints = false;
                _isDraggingVertex = false;
                _isDisp = true;
                StartBuildingPoints();
                iD = ID;
                this._lineColor = brush;
            }
            //构造函数2：输入参数的形式来确定多边形的坐标点
            public CvDrawPolygon(List<CvPoint> cvPoints)
            {
                // Copies the given list, so later changes to the caller's list do not reach the
                // polygon.
                _polygonPoints = new List<CvPoint>(cvPoints);
                _isBuildingPoints = false;
                _isDraggingVertex = false;
                _isDisp = true;
                // Ends build mode; no handler can be attached yet inside the constructor, so
                // Verify raises nothing here. ID stays -1 and the color red.
                this.EndBuildingPoints();
            }
            //更改颜色
            public void ChangeColor(Color color)
            {
                this._lineColor = color;
            }
            //设置是否显示
            public void Set_disp(bool _disp)
            {
                this._isDisp = _disp;
                if (!_disp) _isSelect = false;//如果不显示，则取消选中
            }
            //设置是否被选中
            public void Set_isSelect(bool IsSelect)
            {
                this._isSelect = IsSelect;
            }
            //多边形高亮显示控制
            public void SetLight(bool Light)
            {
                _isLight = Light;
            }
            //更改ID号
            public void Changeid(int _id)
            {
                this.iD = _id;
            }
            //计算多边形面积
            public double Area
            {
                // Shoelace area of the current vertices; fewer than three vertices give 0.
                get { return CalculateArea(_polygonPoints); }
            }
            /// <summary>
            /// X1 and Y1 are the smallest vertex coordinates and X2 and Y2 the largest plus one,
            /// all truncated to integers, because the Rect's Width and Height fields carry the far
            /// corner; for x values 10.7 and 50.2, X1 is 10 and X2 is 51.
            /// </summary>
            public _Rect Box
            {
                get
                {
                    Rect rect = CalculateBoundingRect(_polygonPoints);
                    return new _Rect() { X1 = rect.X, Y1 = rect.Y, X2 = rect.Width, Y2 = rect.Height };
                }
            }
            /// <summary>
            /// A pair of corners, not an origin and a size.
            /// </summary>
            public struct _Rect
            {
                public double X1;
                public double Y1;
                public double X2;
                public double Y2;
            }


            /// <summary> 
            /// 设计样式后用来绘制每一帧,注意绘制需要加_isDisp判定，其他的函数里面直接判定是否存在绘制对象就行 只有该函数有_disp判定 
            /// </summary> 
            public override void OnPaint(Graphics g, Mat imageMatrix)
            {
                //不是编辑状态,绘制已构成多边形区域
                if (_polygonPoints.Count >= 3 && !_isBuildingPoints && this._isDisp)
                {
                    // Finished polygons are drawn only with three or more points and while shown;
                    // the image matrix is passed whether or not IsControlCoordSystem is set.
                    DrawPolygonCore(g, _lineColor, imageMatrix, _polygonPoints, Brushes.Cyan, this._isLight);
                    // The selection box needs a matrix; its two corners are mapped through it and
                    // truncated to whole pixels before the dashed rectangle is drawn.
                    if (this._isSelect && imageMatrix != null)
                    {
                        _Rect box = this.Box;
                        CvPoint tl = new CvPoint(box.X1, box.Y1);
                        CvPoint br = new CvPoint(box.X2, box.Y2);
                        CvPoint[] rect_points = new[] { tl, br };
                        rect_points = TransformPoints(imageMatrix, rect_points).ToArray();
                        var rect_point = Array.ConvertAll(rect_points, pt => new Point((int)pt.X, (int)pt.Y));
                        Rectangle rect = new Rectangle()
                        {
                            X = rect_point[0].X,
                            Y = rect_point[0].Y,
                            Width = rect_point[1].X - rect_point[0].X,
                            Height = rect_point[1].Y - rect_point[0].Y
                        };
                        Pen pen1 = new Pen(Brushes.OrangeRed, 2);
                        pen1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;//活动区域虚线边框
                        g.DrawRectangle(pen1, rect.X, rect.Y, rect.Width, rect.Height);
                        pen1.Dispose();
                    }
                }
                //是编辑状态,边绘制边构成多边形
                if (_isBuildingPoints)
                {
                    // 显示预览线
                    if (_polygonPoints.Count >= 2)
                    {
                        // 绘制当前多边形，并绘制预览边
                        var list = new List<CvPoint>(_polygonPoints);
                        // The preview point is added to a copy, so the open edge to the pointer is
                        // drawn without becoming a vertex.
                        list.Add(_drawPoint);
                        DrawPolygonCore(g, _lineColor, imageMatrix, list, Brushes.Red, false);
                    }
                    else
                    {
                        // With zero or one vertex there is no edge yet, so each point is shown as
                        // a 5-by-5 dot centered on it.
                        for (int i = 0; i < _polygonPoints.Count; i++)
                        {
                            CvPoint point = TransformPoints(imageMatrix, new[] { _polygonPoints[i] })[0];
                            g.FillEllipse(Brushes.Red, (float)(point.X - 2.5), (float)(point.Y - 2.5), 5, 5);
                        }
                    }
                }
            }
            #endregion


            #region //--- 绘制/抓取------

            //开启画点模式
            private void StartBuildingPoints()
            {
                _isBuildingPoints = true;
            }
            //直接关闭编辑模式
            public void EndBuildingPoints()
            {
                // Raised on every call, even when not building, so a right click on a finished
                // polygon also raises it.
                _isBuildingPoints = false;
                Verify?.Invoke(this, new ModelEventArgs("鼠标右键"));//结束编辑模式调用一次触发委托  (如此多次调用，需要严格的控制) 
            }
            //绘制过程的点击消除绘制点
            public void ReturnBackPoint()//返回之前的点
            {
                // Only while building: removes the newest vertex, and when the list is then empty,
                // including when it was empty already, raises the cancel event with the ID.
                if (_isBuildingPoints)
                {
                    if (_polygonPoints.Count >= 1)
                    {
                        _polygonPoints.RemoveAt(_polygonPoints.Count - 1);
                    }
                    if (_polygonPoints.Count == 0) Verify?.Invoke(this, new ModelEventArgs("标注取消", iD));
                }
            }

            public override void OnMouseDown(double ctlX, double ctlY, double imgX, double imgY, MouseButtons button, ref bool repaint, ref bool handled)
            {
                // Skips the press if another object already handled it or the polygon is hidden.
                if (handled || !this._isDisp) return;
                //-------------------------判断鼠标按下的是左键还是右键绘制模式---------------------//
                if (button == MouseButtons.Right)
                {   //如果按下的是右键：则直接退出编辑模式
                    // A right click ends building, drops any vertex grab and asks for a repaint,
                    // but does not mark the event handled.
                    EndBuildingPoints();
                    _dragIndex = -1;
                    repaint = true;
                }
                else
                {
                    if (button == MouseButtons.Left) _PressLeftButton = true;//按下左键
                    //如果按下的左键：
                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                    //在编辑模式下
                    if (_isBuildingPoints)
                    {
                        //将这一点放到预览点的位置
                        _drawPoint = new CvPoint(imgX, imgY);
                        repaint = true;
                        return;
                    }
                    //不在画图过程：判断按下的位置
                    //1.判断是否拖动顶点
                    double min = 999;
                    for (int i = 0; i < this._polygonPoints.Count; i++)
                    {
                        // 判断是否被抓取
                        double dist;

                        if (this.IsCapture(imgX, imgY, this._polygonPoints[i].X, _polygonPoints[i].Y, out dist))
                        {
                            // 控制点被按下
                            if (dist < min)
                            {
                                min = dist;
                                _isDraggingVertex = true;
                                _isInRegion = false;
                                _dragIndex = i;
                                repaint = true;
                                // Vertex drags measure their steps from here, not from _dragPos.
                                _dragStartPoint = new CvPoint(imgX, imgY);
                                System.Windows.Forms.Cursor.Current = Cursors.Hand;//鼠标样式
                            }
                        }
                    }
                    //2.判断是否进入选中区域
                    if (!_isBuildingPoints && !_isDraggingVertex)
                    {
                        CvPoint point = new CvPoint(imgX, imgY);
                        if (IsPointInPolygon(point, _polygonPoints))
                        {
                            System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
                            _isInRegion = true;
                            _isSelect = true;//多边形被选择
                            Verify?.Invoke(this, new ModelEventArgs("鼠标选中", iD));//触发委托
                        }
                        else { _isInRegion = false; _isSelect = false; }
                    }
                }
            }
            /// <summary>
            /// 判断点击位置是否在顶点
            /// </summary> 
            private bool IsOverVertex(double imgX, double imgY)
            {
                // Same 2-unit capture test as a press, used here only for the hover cursor.
                for (int i = 0; i < this._polygonPoints.Count; i++)
                {
                    // 判断是否被抓取
                    double dist;
                    if (this.IsCapture(imgX, imgY, this._polygonPoints[i].X, _polygonPoints[i].Y, out dist)) return true;
                }
                return false;
            }
            /// <summary>
            /// 判断点击位置是否在区域 
            /// </summary> 
            private bool IsOverRegion(double imgX, double imgY)
            {
                CvPoint point = new CvPoint(imgX, imgY);
                if (IsPointInPolygon(point, this._polygonPoints)) return true;
                else return false;
            }

            public override void OnMouseMove(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                if (!this._isDisp) { return; } //显示状态有误就终止函数   
                //鼠标光标形状的变化
                if (this._isBuildingPoints)
                {
                    //鼠标左键没有按下则是预览线的变化
                    if (!_PressLeftButton)
                    {
                        _drawPoint = new CvPoint(imgX, imgY);
                    }
                    else if (this.IsFixPoint(imgX, imgY)) //鼠标左键按下，则将预览状态待定点转换为固定点
                    {
                        //-------注意透视变换后的坐标是小数而图像像素索引必为整数------
                        this._polygonPoints.Add(new CvPoint(imgX, imgY));
                        _drawPoint = new CvPoint(imgX, imgY); //鼠标就紧跟在一个固定点之后的预览点移动
                    }
                    System.Windows.Forms.Cursor.Current = Cursors.Cross;
                    repaint = true;
                }
                else if (IsOverVertex(imgX, imgY) && !_PressLeftButton)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                }
                else if (IsOverRegion(imgX, imgY) && !_PressLeftButton)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
                }
                //鼠标按下的情况下

                if (_isDraggingVertex && _dragIndex >= 0 && !handled)
                {
                    double dx = imgX - _dragStartPoint.X;
                    double dy = imgY - _dragStartPoint.Y;
                    _polygonPoints[_dragIndex] = new CvPoint(_polygonPoints[_dragIndex].X + dx, _polygonPoints[_dragIndex].Y + dy);

                    // 更新拖拽起始点
                    _dragStartPoint = new CvPoint(imgX, imgY);
                    repaint = true;
                    handled = true;
                }
                // A region move lasts from a press inside the polygon until the release.
                if (this._isInRegion && !handled)
                {
                    // The step is measured from _dragPos, first set at the press, and every vertex
                    // moves by it, so shape and area stay the same.
                    double dx = imgX - this._dragPos.X;
                    double dy = imgY - this._dragPos.Y;
                    _dragPos.X = imgX;
                    _dragPos.Y = imgY;
                    for (int i = 0; i < this._polygonPoints.Count; i++)
                    {
                        _polygonPoints[i] = new CvPoint(_polygonPoints[i].X + dx, _polygonPoints[i].Y + dy);
                    }
                    repaint = true;
                    handled = true;
                }
                // The hover highlight follows the pointer when not building or dragging a vertex,
                // and a repaint is asked only when the state flips.
                if (!_isBuildingPoints && !_isDraggingVertex)
                {
                    CvPoint point = new CvPoint(imgX, imgY);
                    bool light = IsPointInPolygon(point, _polygonPoints);
                    if (light != this._isLight) { this._isLight = light; repaint = true; }
                }
            }
            //对不同始终状态下鼠标按键松开的解释
            public override void OnMouseUp(double ctlX, double ctlY, double imgX, double imgY, ref bool repaint, ref bool handled)
            {
                // A release ends a vertex drag; otherwise, while building and unless another
                // object handled it, a vertex is placed at the release point if it is far enough
                // from the last one.
                if (_isDraggingVertex)
                {
                    _isDraggingVertex = false;
                    _dragIndex = -1;
                }
                else if (_isBuildingPoints && !handled)//绘制点
                {
                    if (this.IsFixPoint(imgX, imgY)) _polygonPoints.Add(new CvPoint(imgX, imgY));
                    repaint = true;
                }
                // Cleared on every release, so a region move and the held-button state never
                // outlast the press.
                _PressLeftButton = false;//鼠标左键抬起状态
                _isInRegion = false;
            }
            /// <summary>
            /// 鼠标指针实体状态
            /// </summary> 
            public override void OnMouseEnter()
            {
                // The crosshair is shown on entry only while building.
                if (_isBuildingPoints)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Cross;
                }
            }
            /// <summary>
            /// 鼠标指针实体状态
            /// </summary> 
            public override void OnMouseLeave()
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
            /// <summary>
            /// 判断绘制阶段点的有效性（鲁棒性的问题：限制两个点距离的绘制，意味着画图是一个稀疏的过程）
            /// </summary> 
            private bool IsFixPoint(double imgX, double imgY)
            {
                // The first vertex is always accepted; later ones must be more than 10 units from
                // the previous vertex: with the last at (100,100), (106,108) is exactly 10 away
                // and refused, while (107,108) is about 10.6 away and accepted.
                if (_polygonPoints.Count >= 1)
                {
                    CvPoint point = _polygonPoints[_polygonPoints.Count - 1];
                    double dist;
                    this.IsCapture(imgX, imgY, point.X, point.Y, out dist);
                    if (dist > 10)
                    {
                        return true;
                    }
                }
                else return true;
                return false;
            }
            /// <summary>
            /// 触发委托，使可选控制开启
            /// </summary> 
            public override bool OnMouseDoubleClick()
            {
                // Only a selected polygon reports the double click and returns true, telling the
                // caller it was used.
                if (_isSelect) { this.Verify?.Invoke(this, new ModelEventArgs("双击鼠标", iD)); return true; }
                else return false;
            }
            #endregion

            #region //--- 静态算法 --- 

            // 判断点是否在多边形内部
            private static bool IsPointInPolygon(CvPoint point, List<CvPoint> polygon)
            {
                // Even-odd ray test: each edge that crosses the horizontal line through the point
                // to its left flips the result. One endpoint must have a smaller Y than the point
                // and the other an equal or larger one, so a vertex on that line counts once,
                // horizontal edges are skipped and the division never has a zero divisor. An empty
                // or single-point list gives false.
                bool result = false;
                int j = polygon.Count - 1;
                for (int i = 0; i < polygon.Count; i++)
                {
                    if ((polygon[i].Y < point.Y && polygon[j].Y >= point.Y || polygon[j].Y < point.Y && polygon[i].Y >= point.Y) &&
                        (polygon[i].X <= point.X || polygon[j].X <= point.X))
                    {
                        // X where the edge meets the line through the point; the check before it
                        // skips edges that lie wholly to the right.
                        if (polygon[i].X + (point.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < point.X)
                        {
                            result = !result;
                        }
                    }
                    j = i;
                }
                return result;
            }
            // 计算多边形面积
            private static double CalculateArea(List<CvPoint> points)
            {
                // Shoelace sum over each edge to the next vertex, wrapping at the end: for (0,0),
                // (4,0), (4,3), (0,3) the sum is 24, giving area 12, and the absolute value makes
                // the vertex order irrelevant.
                int n = points.Count;
                double area = 0;
                if (n < 3)
                    return area;            //少于三个点不成图形
                for (int i = 0; i < n; i++)
                {
                    int j = (i + 1) % n;
                    area += points[i].X * points[j].Y;
                    area -= points[j].X * points[i].Y;
                }
                area = Math.Abs(area) / 2;
                return area;
            }

            // 计算多边形的最小外接矩形
            private static Rect CalculateBoundingRect(List<CvPoint> points)
            {
                // A null or empty list gives an empty Rect. Coordinates are truncated to int, and
                // maxX + 1 and maxY + 1 go in the width and height places, which Box reads as the
                // far corner.
                if (points == null || points.Count == 0)
                {
                    return new Rect();
                }
                int minX = int.MaxValue;
                int minY = int.MaxValue;
                int maxX = int.MinValue;
                int maxY = int.MinValue;
                foreach (CvPoint point in points)
                {
                    if (point.X < minX)
                        minX = (int)point.X;
                    if (point.Y < minY)
                        minY = (int)point.Y;
                    if (point.X > maxX)
                        maxX = (int)point.X;
                    if (point.Y > maxY)
                        maxY = (int)point.Y;
                }
                return new Rect(minX, minY, maxX + 1, maxY + 1);
            }

            #endregion
        }
    }
}
