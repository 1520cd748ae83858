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
        #endregion
    }
}
