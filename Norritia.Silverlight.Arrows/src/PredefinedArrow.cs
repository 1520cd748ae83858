/*
 * Builds the small shapes drawn at the end of a link line, such as arrowheads, diamonds, circles
 * and crow's-foot marks. GetLinkArrowGeometry maps a LinkArrowStyle value to one private builder,
 * and each builder assembles a PathGeometry from line and arc segments inside a w by h box with y
 * growing downward. The builders share no state and each call creates new objects, so callers get
 * their own geometry to position or transform. Arrowhead shapes point toward x = w, while
 * crow's-foot shapes fan out from the middle of the box toward x = w.
 */
using System.Windows;
using System.Windows.Media;

namespace Norritia.Silverlight.Arrows
{
    public static class PredefinedArrow
    {
        /// <summary>
        /// Returns a new geometry for the given style, always sized to a 16 by 16 box; every
        /// declared enum value has a case, so null comes back only for an integer cast to
        /// LinkArrowStyle that matches no member.
        /// </summary>
        public static Geometry GetLinkArrowGeometry(LinkArrowStyle style)
        {
            Geometry res = null;
            // Width and height are fixed here rather than taken from the caller, so all shapes
            // share one box and a caller wanting another size must scale the result.
            double w = 16.0;
            double h = 16.0;
            switch (style)
            {
                case LinkArrowStyle.Circle: res = MakeCircleGeometry(w, h); break;
                case LinkArrowStyle.Arrow: res = MakeArrowGeometry(w, h); break;
                case LinkArrowStyle.Arrow2: res = MakeArrow2Geometry(w, h); break;
                case LinkArrowStyle.HalfArrow: res = MakeHalfArrowGeometry(w, h); break;
                case LinkArrowStyle.Losange: res = MakeLosangeGeometry(w, h); break;
                case LinkArrowStyle.Fork: res = MakeForkGeometry(w, h); break;
                case LinkArrowStyle.ClosedFork: res = MakeClosedForkGeometry(w, h); break;
                case LinkArrowStyle.OpenedHalfArrow: res = MakeHalfOpenedArrowGeometry(w, h); break;
                case LinkArrowStyle.OpenedArrow: res = MakeOpenedArrowGeometry(w, h); break;
                case LinkArrowStyle.Many: res = MakeManyGeometry(w, h); break;
                case LinkArrowStyle.OneOrMany: res = MakeOneOrManyGeometry(w, h); break;
                case LinkArrowStyle.One: res = MakeOneGeometry(w, h); break;
                case LinkArrowStyle.ManyOptional: res = MakeManyOptionalGeometry(w, h); break;
                case LinkArrowStyle.OneOptional: res = MakeOneOptionalGeometry(w, h); break;
            }
            return res;
        }

        /// <summary>
        /// Filled triangle: the figure has no StartPoint set, so it begins at the default (0,0),
        /// runs to the tip (16,8), then to (0,16), and IsClosed draws the back edge down x = 0.
        /// </summary>
        private static Geometry MakeArrowGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w, h / 2);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            return pg;
        }

        /// <summary>
        /// Triangle with a notched back: starting at (w/4, h/2) = (4,8), it goes to (0,0), to the
        /// tip (16,8), to (0,16) and closes back to (4,8), so the base dents inward by a quarter of
        /// the width.
        /// </summary>
        private static Geometry MakeArrow2Geometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            pf.StartPoint = new Point(w / 4, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(0, 0);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(w, h / 2);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            return pg;
        }

        /// <summary>
        /// Upper half of the Arrow triangle: default start (0,0), tip (16,8), then (0,8), closed
        /// along the centre line.
        /// </summary>
        private static Geometry MakeHalfArrowGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w, h / 2);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(0, h / 2);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            // Second figure starts and ends at the same point (0, h), so it adds no visible
            // stroke.
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            return pg;
        }

        /// <summary>
        /// Diamond whose corners sit at the midpoints of the box edges: (0,8), (8,16), (16,8),
        /// (8,0), closed back to (0,8).
        /// </summary>
        private static Geometry MakeLosangeGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            pf.StartPoint = new Point(0, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w / 2, h);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(w, h / 2);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(w / 2, 0);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            return pg;
        }

        /// <summary>
        /// Arrowhead drawn as two separate open strokes from the tip (w, h/2) to the top-left and
        /// bottom-left corners, with no back edge because neither figure sets IsClosed.
        /// </summary>
        private static Geometry MakeOpenedArrowGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = new Point(w, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(0, 0);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf1 = new PathFigure();
            pf1.StartPoint = new Point(w, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf1.Segments.Add(seg);
            pg.Figures.Add(pf1);
            return pg;
        }

        /// <summary>
        /// Only the upper stroke of OpenedArrow, from the tip (16,8) to (0,0); the second figure is
        /// a single point at (0, h) with no length.
        /// </summary>
        private static Geometry MakeHalfOpenedArrowGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = new Point(w, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(0, 0);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            return pg;
        }

        /// <summary>
        /// Bar-and-line mark: a vertical stroke along x = 0 over the full height, plus a horizontal
        /// stroke through the middle from x = 0 to x = w.
        /// </summary>
        private static Geometry MakeOneGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = new Point(0, 0);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(w, h / 2);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            return pg;
        }

        /// <summary>
        /// Crow's foot: two open strokes leave the same point (0, h/2) and end at (w,0) and (w,h),
        /// so the shape opens toward x = w.
        /// </summary>
        private static Geometry MakeManyGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = new Point(0, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w, 0);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(w, h);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            return pg;
        }

        /// <summary>
        /// Crow's foot from MakeManyGeometry plus a vertical bar at x = 0; the bar is built as two
        /// strokes from the centre (0,8) up to (0,0) and down to (0,16), so all four figures start
        /// at the same point.
        /// </summary>
        private static Geometry MakeOneOrManyGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = new Point(0, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(0, 0);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(0, h);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            PathFigure pf3 = new PathFigure();
            pf3.StartPoint = new Point(0, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(w, 0);
            pf3.Segments.Add(seg);
            pg.Figures.Add(pf3);
            PathFigure pf4 = new PathFigure();
            pf4.StartPoint = new Point(0, h / 2);
            seg = new LineSegment();
            seg.Point = new Point(w, h);
            pf4.Segments.Add(seg);
            pg.Figures.Add(pf4);
            return pg;
        }

        /// <summary>
        /// Same outline as MakeManyGeometry, but as one closed triangle (0,8), (16,0), (16,16), so
        /// the edge along x = w is drawn and the shape can be filled.
        /// </summary>
        private static Geometry MakeForkGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            pf.StartPoint = new Point(0, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w, 0);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(w, h);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            return pg;
        }

        /// <summary>
        /// Fork triangle plus a separate full-height vertical stroke along x = 0 from (0,16) to
        /// (0,0), through the triangle's apex.
        /// </summary>
        private static Geometry MakeClosedForkGeometry(double w, double h)
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            pf.StartPoint = new Point(0, h / 2);
            LineSegment seg = new LineSegment();
            seg.Point = new Point(w, 0);
            pf.Segments.Add(seg);
            seg = new LineSegment();
            seg.Point = new Point(w, h);
            pf.Segments.Add(seg);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            pf2.StartPoint = new Point(0, h);
            seg = new LineSegment();
            seg.Point = new Point(0, 0);
            pf2.Segments.Add(seg);
            pg.Figures.Add(pf2);
            return pg;
        }

        /// <summary>
        /// Ellipse in the left half plus a vertical bar at three quarters of the width.
        /// </summary>
        private static Geometry MakeOneOptionalGeometry(double w, double h)
        {
            // Ellipse box is the left half only: with w = h = 16 it spans x 0 to 8, giving radii 4
            // and 8 and centre (4,8).
            Rect bounds = new Rect(0, 0, w / 2, h);
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            // The ellipse is two clockwise half-arcs, top (4,0) to bottom (4,16) and back, because
            // an ArcSegment whose end point equals its start point draws nothing.
            pf.StartPoint = new Point((bounds.Left + bounds.Right) / 2, 0);
            ArcSegment seg = new ArcSegment();
            seg.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg.SweepDirection = SweepDirection.Clockwise;
            seg.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Bottom);
            pf.Segments.Add(seg);
            ArcSegment seg2 = new ArcSegment();
            seg2.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg2.SweepDirection = SweepDirection.Clockwise;
            seg2.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Top);
            pf.Segments.Add(seg2);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            // Bar at x = 3w/4 = 12, drawn as two strokes from its midpoint (12,8) up to y = 0 and
            // down to y = h.
            pf2.StartPoint = new Point(3 * w / 4, h / 2);
            LineSegment seg3 = new LineSegment();
            seg3.Point = new Point(3 * w / 4, 0);
            pf2.Segments.Add(seg3);
            pg.Figures.Add(pf2);
            PathFigure pf3 = new PathFigure();
            pf3.StartPoint = new Point(3 * w / 4, h / 2);
            seg3 = new LineSegment();
            seg3.Point = new Point(3 * w / 4, h);
            pf3.Segments.Add(seg3);
            pg.Figures.Add(pf3);
            PathFigure pf4 = new PathFigure();
            // Figure with a start point at (w,0) and no segments, so it draws nothing.
            pf4.StartPoint = new Point(w, 0);
            pg.Figures.Add(pf4);
            return pg;
        }

        /// <summary>
        /// Same left-half ellipse as MakeOneOptionalGeometry, followed by a crow's foot that starts
        /// at the ellipse's right edge.
        /// </summary>
        private static Geometry MakeManyOptionalGeometry(double w, double h)
        {
            Rect bounds = new Rect(0, 0, w / 2, h);
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            pf.StartPoint = new Point((bounds.Left + bounds.Right) / 2, 0);
            ArcSegment seg = new ArcSegment();
            seg.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg.SweepDirection = SweepDirection.Clockwise;
            seg.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Bottom);
            pf.Segments.Add(seg);
            ArcSegment seg2 = new ArcSegment();
            seg2.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg2.SweepDirection = SweepDirection.Clockwise;
            seg2.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Top);
            pf.Segments.Add(seg2);
            pg.Figures.Add(pf);
            PathFigure pf2 = new PathFigure();
            // Fan origin (w/2, h/2) = (8,8) is the rightmost point of the ellipse, so the two
            // strokes to (16,0) and (16,16) join the circle directly.
            pf2.StartPoint = new Point(w / 2, h / 2);
            LineSegment seg3 = new LineSegment();
            seg3.Point = new Point(w, 0);
            pf2.Segments.Add(seg3);
            pg.Figures.Add(pf2);
            PathFigure pf3 = new PathFigure();
            pf3.StartPoint = new Point(w / 2, h / 2);
            seg3 = new LineSegment();
            seg3.Point = new Point(w, h);
            pf3.Segments.Add(seg3);
            pg.Figures.Add(pf3);
            return pg;
        }

        /// <summary>
        /// Circle filling the whole box: centre (8,8), radii 8 and 8 for the default 16 by 16 size.
        /// </summary>
        private static Geometry MakeCircleGeometry(double w, double h)
        {
            Rect bounds = new Rect(0, 0, w, h);
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pf.IsClosed = true;
            // Two clockwise half-arcs, top (8,0) to bottom (8,16) through the right side, then
            // back to the top through the left side. A single arc ending where it starts would
            // draw nothing, and because each arc is exactly half the ellipse, the sweep direction
            // alone sets which side it follows.
            pf.StartPoint = new Point((bounds.Left + bounds.Right) / 2, 0);
            ArcSegment seg = new ArcSegment();
            seg.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg.SweepDirection = SweepDirection.Clockwise;
            seg.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Bottom);
            pf.Segments.Add(seg);
            ArcSegment seg2 = new ArcSegment();
            seg2.Size = new Size(bounds.Width / 2, bounds.Height / 2);
            seg2.SweepDirection = SweepDirection.Clockwise;
            seg2.Point = new Point((bounds.Left + bounds.Right) / 2, bounds.Top);
            pf.Segments.Add(seg2);
            pg.Figures.Add(pf);
            return pg;
        }
    }

    /// <summary>
    /// Values get implicit integers in declaration order from Arrow = 0 to OpenedHalfArrow = 13,
    /// and default(LinkArrowStyle) is Arrow. Reordering or inserting members changes those numbers
    /// for any code that stores them.
    /// </summary>
    public enum LinkArrowStyle
    {
        Arrow, Arrow2, Circle, Fork, ClosedFork, Losange,
        Many, ManyOptional, One, OneOptional, OneOrMany,
        OpenedArrow, HalfArrow, OpenedHalfArrow
    }
}
