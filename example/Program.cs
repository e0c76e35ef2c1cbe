using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using OpenCvSharp;

namespace Example
{
    /// <summary>
    /// A window that does a host image view's part: it paints the shapes over a 300 x 200 image
    /// through its image matrix and forwards its mouse events to them.
    /// </summary>
    class ShapeView : Form
    {
        /// <summary>
        /// Action and Func cannot take ref parameters, so this delegate type is declared, and every
        /// lambda passed as one must spell out each parameter type.
        /// </summary>
        delegate void MouseHandler(CvDrawObj shape, double imgX, double imgY, ref bool repaint, ref bool handled);

        // Image to control coordinates: zoom 2, offset (20, 20).
        readonly Mat _imageMatrix = Mat.FromArray(new double[,] { { 2, 0, 20 }, { 0, 2, 20 }, { 0, 0, 1 } });
        /// <summary>
        /// Control to image coordinates, the inverse of _imageMatrix: control (60, 60) maps to
        /// image (20, 20).
        /// </summary>
        readonly Mat _controlMatrix;
        readonly List<CvDrawObj> _shapes = new List<CvDrawObj>();
        readonly CvDrawObj.CvDrawPolygon _polygon = new CvDrawObj.CvDrawPolygon(Color.Red, 1);

        ShapeView()
        {
            // Inverted once here, so _imageMatrix must stay invertible (a non-zero zoom) and must
            // not change afterwards.
            _controlMatrix = _imageMatrix.Inv();
            Text = "CvDrawObj";
            ClientSize = new System.Drawing.Size(640, 440);
            DoubleBuffered = true;
            // The form sees key presses first, so Backspace reaches OnKeyDown even when a child
            // control has focus.
            KeyPreview = true;

            _shapes.Add(new CvDrawObj.CvDrawLine(new CvLine(new CvPoint(20, 20), new CvPoint(90, 50))) { Color = Color.Yellow });
            _shapes.Add(new CvDrawObj.CvDrawCircle(new CvCircle(new CvPoint(150, 50), 30)) { AngleEnabled = true, StartAngle = 30, SweepAngle = 270, Color = Color.Cyan });
            _shapes.Add(new CvDrawObj.CvDrawRing(new CvCircle(new CvPoint(240, 50), 30), 12) { Color = Color.Lime });
            _shapes.Add(new CvDrawObj.CvDrawRect(new CvRect(20, 110, 60, 40)) { Color = Color.Orange });
            _shapes.Add(new CvDrawObj.CvDrawRotatedRect(new CvRotatedRect(new CvPoint(150, 130), new CvSize(60, 30), 30)) { Color = Color.Magenta });
            // In control coordinates: it keeps its place on the screen whatever the zoom.
            _shapes.Add(new CvDrawObj.CvDrawRect(new CvRect(480, 300, 120, 60)) { IsControlCoordSystem = true, Color = Color.White, PenWidth = 2 });
            _polygon.Verify += (s, e) => Text = string.Format("{0}  ID {1}  Area {2:0.#}", e.Message, _polygon.ID, _polygon.Area);
            _shapes.Add(_polygon);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The image area on screen: 300 x 200 at zoom 2 is 600 x 400, placed at the offset
            // (20, 20).
            e.Graphics.FillRectangle(Brushes.DimGray, 20, 20, 600, 400);
            foreach (CvDrawObj shape in _shapes)
            {
                // Shapes are painted in list order, so a later shape covers an earlier one.
                shape.OnPaint(e.Graphics, _imageMatrix);
            }
        }

        void Forward(MouseEventArgs e, MouseHandler handler)
        {
            // Each shape gets the pointer in both systems: control (e.X, e.Y) and image
            // coordinates from the inverse matrix.
            Point2d image = Cv2.PerspectiveTransform(new[] { new Point2d(e.X, e.Y) }, _controlMatrix)[0];
            bool repaint = false, handled = false;
            foreach (CvDrawObj shape in _shapes)
            {
                // Every shape is called even after one has set handled; the flags are shared, so
                // each shape can see what earlier ones did.
                handler(shape, image.X, image.Y, ref repaint, ref handled);
            }
            // At most one repaint per event, and only if some shape asked for it.
            if (repaint) Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Forward(e, (CvDrawObj s, double x, double y, ref bool r, ref bool h) => s.OnMouseDown(e.X, e.Y, x, y, e.Button, ref r, ref h));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Forward(e, (CvDrawObj s, double x, double y, ref bool r, ref bool h) => s.OnMouseMove(e.X, e.Y, x, y, ref r, ref h));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Forward(e, (CvDrawObj s, double x, double y, ref bool r, ref bool h) => s.OnMouseUp(e.X, e.Y, x, y, ref r, ref h));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _shapes.ForEach(s => s.OnMouseEnter());
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _shapes.ForEach(s => s.OnMouseLeave());
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            _shapes.ForEach(s => s.OnMouseDoubleClick());
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Backspace takes back the polygon's last drawn point.
            if (e.KeyCode == Keys.Back)
            {
                _polygon.ReturnBackPoint();
                Invalidate();
            }
        }

        /// <summary>
        /// Windows Forms must run on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new ShapeView());
        }
    }
}
