using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenCvSharp;
using Xunit;
using static OpenCvSharp.CvDrawObj;

namespace CvDrawObjTests
{
    /// <summary>
    /// The shapes as a host view drives them: paint first, then press, move and release. Without an
    /// image matrix, control and image coordinates are the same.
    /// </summary>
    public class ShapeTests
    {
        /// <summary>
        /// A null matrix leaves control and image coordinates the same.
        /// </summary>
        static void Paint(CvDispObj shape, Mat matrix = null)
        {
            using (Bitmap bitmap = new Bitmap(300, 300))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                shape.OnPaint(g, matrix);
            }
        }

        /// <summary>
        /// Paints before pressing, as a host view would; Click does not paint.
        /// </summary>
        static void Drag(CvDrawObj shape, double x, double y, double toX, double toY)
        {
            bool repaint = false, handled = false;
            Paint(shape);
            // Without a matrix, the same values serve as both control and image coordinates.
            shape.OnMouseDown(x, y, x, y, MouseButtons.Left, ref repaint, ref handled);
            shape.OnMouseMove(toX, toY, toX, toY, ref repaint, ref handled);
            shape.OnMouseUp(toX, toY, toX, toY, ref repaint, ref handled);
        }

        static void Click(CvDrawObj shape, double x, double y, MouseButtons button = MouseButtons.Left)
        {
            bool repaint = false, handled = false;
            shape.OnMouseDown(x, y, x, y, button, ref repaint, ref handled);
            shape.OnMouseUp(x, y, x, y, ref repaint, ref handled);
        }

        static CvDrawPolygon Triangle()
        {
            // A right triangle with legs of 40: area 40 * 40 / 2 = 800.
            return new CvDrawPolygon(new List<CvPoint> { new CvPoint(10, 10), new CvPoint(50, 10), new CvPoint(50, 50) });
        }

        class CvPolygonLog
        {
            public readonly CvDrawPolygon Polygon;
            public readonly List<string> Messages = new List<string>();

            public CvPolygonLog(CvDrawPolygon polygon)
            {
                Polygon = polygon;
                polygon.Verify += (s, e) => Messages.Add(e.Message + " " + e.ID);
            }
        }

        [Fact]
        public void LineEndpointAndWholeLineFollowThePointer()
        {
            CvDrawLine line = new CvDrawLine(new CvLine(new CvPoint(10, 10), new CvPoint(50, 10)));

            // The press is on the end point, so only that end moves.
            Drag(line, 50, 10, 60, 20);
            Assert.Equal(new CvLine(new CvPoint(10, 10), new CvPoint(60, 20)), line.Line);

            // Near the line, away from both ends.
            Drag(line, 35, 17, 40, 27);
            // Both ends shift by the pointer's (5, 10): (10, 10) to (15, 20) and (60, 20) to (65,
            // 30).
            Assert.Equal(new CvLine(new CvPoint(15, 20), new CvPoint(65, 30)), line.Line);
        }

        [Fact]
        public void CircleHandlesSetRadiusStartAndSweep()
        {
            CvDrawCircle circle = new CvDrawCircle(new CvCircle(new CvPoint(100, 100), 50)) { AngleEnabled = true, SweepAngle = 90 };

            // The start handle at 0 degrees is (150, 100); (100, 40) lies 60 away and straight up,
            // which is 270 with y pointing down.
            Drag(circle, 150, 100, 100, 40);
            Assert.Equal(60, circle.Circle.Radius, 6);
            Assert.Equal(270, circle.StartAngle, 6);

            // The end handle is at 270 + 90; moved to 90 the sweep runs on past 360.
            Drag(circle, 160, 100, 100, 160);
            Assert.Equal(180, circle.SweepAngle, 6);
            Assert.Equal(new CvPoint(100, 100), circle.Circle.Center);
        }

        [Fact]
        public void RingEdgeChangesRingWidth()
        {
            // Radius 50 and width 20 put the inner edge at 40 and the outer edge at 60.
            CvDrawRing ring = new CvDrawRing(new CvCircle(new CvPoint(100, 100), 50), 20) { SweepAngle = 180 };

            // The inner edge at the start angle goes in to 30, then to 15; the outer one stays at 60.
            Drag(ring, 140, 100, 130, 100);
            Assert.Equal(30, ring.RingWidth, 6);
            // Radius is the middle of the band: (30 + 60) / 2 = 45.
            Assert.Equal(45, ring.Circle.Radius, 6);
            Drag(ring, 130, 100, 115, 100);
            Assert.Equal(45, ring.RingWidth, 6);
            Assert.Equal(37.5, ring.Circle.Radius, 6);

            // The outer edge goes out to 70; the inner one stays at 15.
            Drag(ring, 160, 100, 170, 100);
            Assert.Equal(55, ring.RingWidth, 6);
            Assert.Equal(42.5, ring.Circle.Radius, 6);
        }

        [Fact]
        public void RectangleMovesAndCornerResizesAboutTheCentre()
        {
            CvDrawRect rect = new CvDrawRect(new CvRect(50, 50, 40, 20));

            // Pressed at the centre (70, 60) and moved by (10, 5), the whole rectangle shifts.
            Drag(rect, 70, 60, 80, 65);
            Assert.Equal(new CvRect(60, 55, 40, 20), rect.Rect);

            Drag(rect, 60, 55, 50, 45);
            // The top-left corner moves by (-10, -10), so each side grows by 20 and the centre
            // stays at (80, 65).
            Assert.Equal(new CvRect(50, 45, 60, 40), rect.Rect);
        }

        [Fact]
        public void RotatedRectCornerEdgeAndRotationHandle()
        {
            CvDrawRotatedRect rect = new CvDrawRotatedRect(new CvRotatedRect(new CvPoint(100, 100), new CvSize(40, 20), 0));

            // The corner (120, 110) moves to (130, 115), giving half sizes 30 and 15.
            Drag(rect, 120, 110, 130, 115);
            Assert.Equal(new CvSize(60, 30), rect.RotatedRect.Size);

            Drag(rect, 130, 100, 140, 120);
            // Only the pointer's offset along the width axis counts: 40 from the centre gives
            // width 80, and the height stays 30.
            Assert.Equal(new CvSize(80, 30), rect.RotatedRect.Size);

            // The rotation handle lies 20 units beyond the +Width edge.
            Drag(rect, 160, 100, 100, 40);
            Assert.Equal(270, rect.RotatedRect.Angle, 6);
            Assert.Equal(new CvPoint(100, 100), rect.RotatedRect.Center);
        }

        [Fact]
        public void PolygonIsDrawnByClicksAndEndedByRightClick()
        {
            CvPolygonLog log = new CvPolygonLog(new CvDrawPolygon(Color.Red, 7));
            CvDrawPolygon polygon = log.Polygon;

            Click(polygon, 10, 10);
            Click(polygon, 50, 10);
            Click(polygon, 50, 50);
            Paint(polygon);
            // Ending the polygon reports ID 0, while selecting it later reports its ID 7.
            Click(polygon, 0, 0, MouseButtons.Right);

            Assert.False(polygon.IsBuildingPoints);
            Assert.Equal(new[] { "鼠标右键 0" }, log.Messages);
            Assert.Equal(3, polygon.cvPoints.Count);
            Assert.Equal(800, polygon.Area);
            // X2 and Y2 are one past the largest coordinate: 50 gives 51.
            Assert.Equal(new CvDrawPolygon._Rect { X1 = 10, Y1 = 10, X2 = 51, Y2 = 51 }, polygon.Box);

            // (40, 20) lies inside the triangle.
            Click(polygon, 40, 20);
            Assert.True(polygon.IsSelect);
            Assert.Equal("鼠标选中 7", log.Messages[1]);
        }

        [Fact]
        public void PolygonRegionMoveEndsOnRelease()
        {
            CvDrawPolygon polygon = Triangle();
            bool repaint = false, handled = false;

            polygon.OnMouseDown(30, 20, 30, 20, MouseButtons.Left, ref repaint, ref handled);
            polygon.OnMouseMove(35, 20, 35, 20, ref repaint, ref handled);
            // Pressed inside and moved by 5, every vertex shifts by 5.
            Assert.Equal(new CvPoint(15, 10), polygon.cvPoints[0]);

            // Cleared so that the move after the release is not skipped as already handled.
            handled = false;
            polygon.OnMouseUp(35, 20, 35, 20, ref repaint, ref handled);
            polygon.OnMouseMove(45, 20, 45, 20, ref repaint, ref handled);
            // After the release, moving no longer drags the polygon.
            Assert.Equal(new CvPoint(15, 10), polygon.cvPoints[0]);
        }

        [Fact]
        public void PolygonAsksForRepaintWhenPreviewOrHighlightChanges()
        {
            CvDrawPolygon drawing = new CvDrawPolygon(Color.Red);
            bool repaint = false, handled = false;
            // With no points yet, moving still asks for a repaint.
            drawing.OnMouseMove(10, 10, 10, 10, ref repaint, ref handled);
            Assert.True(repaint);

            CvDrawPolygon polygon = Triangle();
            repaint = false;
            polygon.OnMouseMove(40, 20, 40, 20, ref repaint, ref handled);
            // Entering the triangle changes its highlight; the next move inside it changes
            // nothing.
            Assert.True(repaint);
            repaint = false;
            polygon.OnMouseMove(41, 20, 41, 20, ref repaint, ref handled);
            Assert.False(repaint);
        }

        /// <summary>
        /// Mat needs the native runtime.
        /// </summary>
        [X64Fact]
        public void ImageMatrixMapsControlDragToImageDistance()
        {
            // Image to control: zoom 2, offset (10, 20).
            using (Mat matrix = Mat.FromArray(new double[,] { { 2, 0, 10 }, { 0, 2, 20 }, { 0, 0, 1 } }))
            {
                CvDrawRect rect = new CvDrawRect(new CvRect(10, 10, 20, 20));
                bool repaint = false, handled = false;

                Paint(rect, matrix);
                // The centre (20, 20) is at (50, 60) on the control.
                rect.OnMouseDown(50, 60, 20, 20, MouseButtons.Left, ref repaint, ref handled);
                rect.OnMouseMove(70, 80, 30, 30, ref repaint, ref handled);

                Assert.True(handled);
                // 20 control units at zoom 2 are 10 image units, so the rectangle moves from (10,
                // 10) to (20, 20).
                Assert.Equal(new CvRect(20, 20, 20, 20), rect.Rect);
            }
        }

        [Fact]
        public void ConstructorsRefuseEmptyShapes()
        {
            CvCircle circle = new CvCircle(new CvPoint(0, 0), 10);
            // A zero radius, a zero ring width, a negative width and a zero height are each
            // refused.
            Assert.Throws<ArgumentException>(() => new CvDrawCircle(new CvCircle(new CvPoint(0, 0), 0)));
            Assert.Throws<ArgumentException>(() => new CvDrawRing(circle, 0));
            Assert.Throws<ArgumentException>(() => new CvDrawRect(new CvRect(0, 0, -1, 5)));
            Assert.Throws<ArgumentException>(() => new CvDrawRotatedRect(new CvRotatedRect(new CvPoint(0, 0), new CvSize(5, 0), 0)));
        }

        [Fact]
        public void AngleSettersReduceOutOfRangeValues()
        {
            CvDrawCircle circle = new CvDrawCircle(new CvCircle(new CvPoint(0, 0), 10));
            List<string> changed = new List<string>();
            circle.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // A start angle keeps the sign of the value set: 725 gives 5 and -725 gives -5; -300
            // lies within a turn and stays.
            circle.StartAngle = 725;
            Assert.Equal(5, circle.StartAngle);
            circle.StartAngle = -725;
            Assert.Equal(-5, circle.StartAngle);
            circle.StartAngle = -300;
            Assert.Equal(-300, circle.StartAngle);

            // 450 reduces to 90, 360 stays a full turn, and a negative sweep becomes 360.
            circle.SweepAngle = 450;
            Assert.Equal(90, circle.SweepAngle);
            circle.SweepAngle = 360;
            Assert.Equal(360, circle.SweepAngle);
            circle.SweepAngle = -10;
            Assert.Equal(360, circle.SweepAngle);
            // Each of the six sets raises PropertyChanged once.
            Assert.Equal(6, changed.Count);
        }

        [Fact]
        public void SettersIgnoreShapesTheyCannotHold()
        {
            CvDrawCircle circle = new CvDrawCircle(new CvCircle(new CvPoint(0, 0), 10));
            circle.Circle = new CvCircle(new CvPoint(5, 5), 0);
            Assert.Equal(10, circle.Circle.Radius);

            CvDrawRing ring = new CvDrawRing(new CvCircle(new CvPoint(0, 0), 10), 4);
            // A ring width must leave a positive inner radius: 10 - 20 / 2 = 0 is ignored, and 10
            // - 12 / 2 = 4 is kept.
            ring.RingWidth = 20;
            Assert.Equal(4, ring.RingWidth);
            ring.RingWidth = 12;
            Assert.Equal(12, ring.RingWidth);
            // The same rule with the ring's width of 12: a radius of 6 would leave an inner radius
            // of 0.
            ring.Circle = new CvCircle(new CvPoint(0, 0), 6);
            Assert.Equal(10, ring.Circle.Radius);
            ring.Circle = new CvCircle(new CvPoint(5, 5), 10);
            Assert.Equal(new CvPoint(5, 5), ring.Circle.Center);

            CvDrawRect rect = new CvDrawRect(new CvRect(0, 0, 10, 10));
            rect.Rect = new CvRect(0, 0, 0, 10);
            Assert.Equal(new CvRect(0, 0, 10, 10), rect.Rect);
        }

        [Fact]
        public void PolygonKeepsTenUnitsBetweenDrawnPoints()
        {
            CvDrawPolygon polygon = new CvDrawPolygon(Color.Red);
            bool repaint = false, handled = false;

            Click(polygon, 10, 10);
            // 5 units from the last point is too close, so no point is added.
            Click(polygon, 15, 10);
            Assert.Single(polygon.cvPoints);

            // Moving with the button down draws a point every time it is more than 10 units on.
            polygon.OnMouseDown(20, 10, 20, 10, MouseButtons.Left, ref repaint, ref handled);
            polygon.OnMouseMove(21, 10, 21, 10, ref repaint, ref handled);
            polygon.OnMouseMove(25, 10, 25, 10, ref repaint, ref handled);
            polygon.OnMouseMove(30, 10, 30, 10, ref repaint, ref handled);
            polygon.OnMouseUp(30, 10, 30, 10, ref repaint, ref handled);
            Assert.Equal(new[] { new CvPoint(10, 10), new CvPoint(21, 10) }, polygon.cvPoints);
        }

        [Fact]
        public void ReturnBackPointCancelsWhenTheLastPointGoes()
        {
            CvPolygonLog log = new CvPolygonLog(new CvDrawPolygon(Color.Red, 3));

            Click(log.Polygon, 10, 10);
            Click(log.Polygon, 30, 10);
            // One point remains, so the drawing goes on and nothing is reported.
            log.Polygon.ReturnBackPoint();
            Assert.Empty(log.Messages);
            log.Polygon.ReturnBackPoint();

            Assert.Empty(log.Polygon.cvPoints);
            Assert.Equal(new[] { "标注取消 3" }, log.Messages);
        }
    }

    /// <summary>
    /// OpenCvSharp's native runtime is served for linux-x64 only.
    /// </summary>
    public sealed class X64FactAttribute : FactAttribute
    {
        public X64FactAttribute()
        {
            // The test is skipped on any other architecture.
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "OpenCvSharp's native runtime is served for linux-x64 only";
        }
    }
}
