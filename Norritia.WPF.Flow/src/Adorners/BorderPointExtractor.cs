using System.Windows;
using System.Windows.Media;

namespace Adorners
{
    internal static class BorderPointExtractor
    {
        #region [Internal Methods]
        /// <summary>
        /// Outlines the geometry, then flattens each figure, so curves become polylines. For each
        /// figure it collects the start point and then each segment's vertices; segments of any
        /// other type are skipped. All figures go into one collection with no separator, so figure
        /// boundaries are lost. An empty geometry gives an empty collection.
        /// </summary>
        internal static PointCollection GetBorderPoints(Geometry geometry)
        {
            PointCollection points = new PointCollection();
            foreach (PathFigure figure in geometry.GetOutlinedPathGeometry().Figures)
            {
                PathFigure flattened = figure.GetFlattenedPathFigure();
                PathSegmentCollection segments = flattened.Segments;
                points.Add(flattened.StartPoint);
                foreach (PathSegment segment in segments)
                {
                    PolyLineSegment polylineSegment = segment as PolyLineSegment;
                    if (polylineSegment != null)
                    {
                        for (int i = 0; i < polylineSegment.Points.Count; i++)
                            points.Add(polylineSegment.Points[i]);
                    }
                    else if (segment is LineSegment)
                    {
                        LineSegment lineSegment = segment as LineSegment;
                        points.Add(lineSegment.Point);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Centre of the rectangle; it is the origin about which items rotate.
        /// </summary>
        internal static Point GetCenter(Rect rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        /// <summary>
        /// Rotates point about center by angle degrees. y points down on screen, so a positive angle
        /// turns clockwise: (1, 0) about (0, 0) by 90 degrees becomes (0, 1).
        /// </summary>
        internal static Point RotatePoint(Point point, Point center, double angle)
        {
            double rad = angle * (System.Math.PI / 180.0);
            double cos = System.Math.Cos(rad);
            double sin = System.Math.Sin(rad);
            double dx = point.X - center.X;
            double dy = point.Y - center.Y;
            return new Point(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
        }

        /// <summary>
        /// Turns a screen delta into the unrotated frame of an item rotated by angle degrees, that
        /// is, rotates it by -angle about the origin.
        /// </summary>
        internal static Point UnrotateDelta(double dx, double dy, double angle)
        {
            return RotatePoint(new Point(dx, dy), new Point(0, 0), -angle);
        }
        #endregion
    }
}
