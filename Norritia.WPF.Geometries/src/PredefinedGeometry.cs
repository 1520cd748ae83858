/*
 * Builds WPF geometries for diagram node outlines fitted to a given Rect, and for link arrowheads
 * sized to a width and height at the origin. GetNodeGeometry switches on the node style and passes
 * the rect to a private builder. Each builder assembles PathFigures from lines, arcs and Bezier
 * curves. Styles without their own builder fall through to a generic closed polygon whose vertices
 * come from GetPolyPoint, which also supplies the Sort shape. GetLinkArrowGeometry dispatches
 * arrowhead styles in the same way. Apart from two constants nothing is shared between calls, and
 * each call assembles a new geometry rather than reusing one.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Norritia.WPF.Geometries
{
  public static class PredefinedGeometry
  {
    #region Predefined node shapes

    /// <summary>
    /// Both constants approximate the sine and cosine of 45 degrees. MakeSummingJunction scales the
    /// half-width and half-height by them so the cross's ends land on the ellipse at its diagonals,
    /// e.g. 32 * 0.707 ≈ 22.6 for a 64-unit node.
    /// </summary>
    private const float COS_45 = 0.707f;
    private const float SIN_45 = 0.707f;

    /// <summary>
    /// Inscribes an ellipse in rc with radii of half the width and height around the rect's center,
    /// so a 64x64 rect gives a circle of radius 32 at (32,32). Ellipse and Connector share it.
    /// </summary>
    static private Geometry MakeEllipseGeometry( Rect rc )
    {
      return new EllipseGeometry
      {
        Center = CenterPoint(rc),
        RadiusX = rc.Width / 2.0,
        RadiusY = rc.Height / 2.0
      };
    }

    private static Geometry MakeOrGeometry( Rect rc )
    {
      // three path figures, one for the large arc, the others from side to side
      PathGeometry pg = new PathGeometry();
      // Both arcs join top-center and bottom-center with radii of half the rect. Because the
      // endpoints are opposite, each arc is a half ellipse. Clockwise, with Y pointing down, sends
      // the first arc through the right side and the second back through the left, closing a full
      // ellipse.
      var upArc = new PathFigure();
      upArc.IsClosed = true;
      upArc.StartPoint = new Point((rc.Left + rc.Right) / 2, rc.Top);
      ArcSegment arc1 = new ArcSegment();
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      arc1.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      upArc.Segments.Add(arc1);
      ArcSegment arc2 = new ArcSegment();
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      arc2.Point = new Point((rc.Left + rc.Right) / 2, rc.Top);
      upArc.Segments.Add(arc2);
      pg.Figures.Add(upArc);
      // The diameters are separate open figures, so they are stroked as lines without joining the
      // ellipse outline. For a 64x64 rect they run from (0,32) to (64,32) and from (32,0) to
      // (32,64).
      var horizLine = new PathFigure();
      horizLine.StartPoint = new Point(rc.Left, (rc.Top + rc.Bottom) / 2);
      LineSegment lig1 = new LineSegment();
      lig1.Point = new Point(rc.Right, (rc.Top + rc.Bottom) / 2);
      horizLine.Segments.Add(lig1);
      pg.Figures.Add(horizLine);
      var downLine = new PathFigure();
      downLine.StartPoint = new Point((rc.Left + rc.Right) / 2, rc.Top);
      LineSegment lig2 = new LineSegment();
      lig2.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      downLine.Segments.Add(lig2);
      pg.Figures.Add(downLine);
      return pg;
    }

    private static Geometry MakeSummingJunction( Rect rc )
    {
      // three path figures, one for the outer circle, the two other ones for the cross
      Point cp = CenterPoint(rc);
      // rayX and rayY are the offsets from the center to the ellipse at 45 degrees. With a 64x64
      // rect both are 32 * 0.707 ≈ 22.6, so the diagonals run from about (9.4,9.4) to (54.6,54.6)
      // and from (54.6,9.4) to (9.4,54.6).
      double rayX = rc.Width / 2 * COS_45, rayY = rc.Height / 2 * SIN_45;
      PathGeometry pg = new PathGeometry();
      // The outer ellipse is built as in MakeOrGeometry: two clockwise half-ellipse arcs go
      // through the bottom and back to the top center.
      var circle = new PathFigure();
      circle.IsClosed = true;
      circle.StartPoint = new Point((rc.Left + rc.Right) / 2, rc.Top);
      ArcSegment arc1 = new ArcSegment();
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      arc1.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      circle.Segments.Add(arc1);
      ArcSegment arc2 = new ArcSegment();
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      arc2.Point = new Point((rc.Left + rc.Right) / 2, rc.Top);
      circle.Segments.Add(arc2);
      pg.Figures.Add(circle);
      // Each diagonal is its own open figure, so the cross is drawn as two separate strokes rather
      // than one joined path.
      var upLeftDownRightLine = new PathFigure();
      upLeftDownRightLine.StartPoint = new Point(cp.X - rayX, cp.Y - rayY);
      LineSegment lig1 = new LineSegment();
      lig1.Point = new Point(cp.X + rayX, cp.Y + rayY);
      upLeftDownRightLine.Segments.Add(lig1);
      pg.Figures.Add(upLeftDownRightLine);
      var upRightDownLeftLine = new PathFigure();
      upRightDownLeftLine.StartPoint = new Point(cp.X + rayX, cp.Y - rayY);
      LineSegment lig2 = new LineSegment();
      lig2.Point = new Point(cp.X - rayX, cp.Y + rayY);
      upRightDownLeftLine.Segments.Add(lig2);
      pg.Figures.Add(upRightDownLeftLine);
      return pg;
    }

    /// <summary>
    /// Plain rectangle equal to rc; Rectangle and Process both map here.
    /// </summary>
    private static Geometry MakeRectangleGeometry( Rect rc )
    {
      return new RectangleGeometry
      {
        Rect = rc
      };
    }

    // predefined process, sometimes called stored procedure
    private static Geometry MakePredefinedProcess( Rect rc )
    {
      // The closed rectangle outline comes from the four corners. Two inner vertical lines sit one
      // eighth of the width in from each side, so for a 64-wide rect they are at x = 8 and x = 56.
      Point[] pts = { rc.TopLeft, rc.TopRight, rc.BottomRight, rc.BottomLeft };
      PathGeometry g = new PathGeometry();  // made of one line and two segments
      var rectangle = new PathFigure();
      rectangle.IsClosed = true;
      var ps = new PolyLineSegment();
      foreach ( var pt in pts )
        ps.Points.Add(pt);

      rectangle.StartPoint = ps.Points[0];
      rectangle.Segments.Add(ps);
      g.Figures.Add(rectangle);

      // The inner lines are separate open figures, so they are stroked without being joined to the
      // closed outline.
      var vert1 = new PathFigure();
      vert1.StartPoint = new Point(rc.Left + rc.Width / 8, rc.Top);
      var ligVert1 = new LineSegment();
      ligVert1.Point = new Point(rc.Left + rc.Width / 8, rc.Bottom);
      vert1.Segments.Add(ligVert1);
      g.Figures.Add(vert1);
      var vert2 = new PathFigure();
      vert2.StartPoint = new Point(rc.Right - rc.Width / 8, rc.Top);
      var ligVert2 = new LineSegment();
      ligVert2.Point = new Point(rc.Right - rc.Width / 8, rc.Bottom);
      vert2.Segments.Add(ligVert2);
      g.Figures.Add(vert2);

      return g;
    }
    // internal storage
    private static Geometry MakeInternalStorage( Rect rc )
    {
      // Same rectangle outline as MakePredefinedProcess. It adds one vertical line w/8 in from the
      // left and one horizontal line h/8 down from the top; for 64x64 they cross at (8,8).
      Point[] pts = { rc.TopLeft, rc.TopRight, rc.BottomRight, rc.BottomLeft };
      PathGeometry g = new PathGeometry();  // made of one line and two segments
      var rectangle = new PathFigure();
      rectangle.IsClosed = true;
      var ps = new PolyLineSegment();
      foreach ( var pt in pts )
        ps.Points.Add(pt);

      rectangle.StartPoint = ps.Points[0];
      rectangle.Segments.Add(ps);
      g.Figures.Add(rectangle);

      var vert1 = new PathFigure();
      vert1.StartPoint = new Point(rc.Left + rc.Width / 8, rc.Top);
      var ligVert1 = new LineSegment();
      ligVert1.Point = new Point(rc.Left + rc.Width / 8, rc.Bottom);
      vert1.Segments.Add(ligVert1);
      g.Figures.Add(vert1);
      var horiz = new PathFigure();
      horiz.StartPoint = new Point(rc.Left, rc.Top + rc.Height / 8);
      var ligHoriz = new LineSegment();
      ligHoriz.Point = new Point(rc.Right, rc.Top + rc.Height / 8);
      horiz.Segments.Add(ligHoriz);
      g.Figures.Add(horiz);

      return g;
    }

    private static Geometry MakeRoundRectGeometry( Rect rc )
    {
      // The corner radii are a fixed 8 units and do not scale with rc, so smaller rects get
      // relatively rounder corners; on a 16x16 rect the radius is half the side. RoundRect and
      // AlternateProcess share this shape.
      return new RectangleGeometry
      {
        Rect = rc,
        RadiusX = 8.0,
        RadiusY = 8.0
      };
    }
    /// <summary>
    /// Isosceles triangle with its base on rc's bottom edge and its apex at top center; Triangle
    /// and Extract share it. For 64x64 the vertices are (0,64), (64,64) and (32,0).
    /// </summary>
    private static Geometry MakeTriangleGeometry( Rect rc )
    {
      Point pg = new Point(rc.Left, rc.Bottom);
      Point pd = new Point(rc.Right, rc.Bottom);
      Point ph = new Point(rc.Left + rc.Width / 2, rc.Top);
      PathGeometry g = new PathGeometry();
      var face = new PathFigure();
      face.StartPoint = pg;
      var lineGD = new LineSegment();
      lineGD.Point = pd;
      face.Segments.Add(lineGD);
      var lineDH = new LineSegment();
      lineDH.Point = ph;
      face.Segments.Add(lineDH);
      face.IsClosed = true;     // instead of a third segment
      g.Figures.Add(face);

      return g;
    }
    /// <summary>
    /// Right triangle with the right angle at the bottom-left corner. It runs from (left,top) down
    /// to (left,bottom), across to (right,bottom), and closes back along the hypotenuse.
    /// </summary>
    private static Geometry MakeTriangleRectangleGeometry( Rect rc )
    {
      Point pg = new Point(rc.Left, rc.Top);
      Point pd = new Point(rc.Left, rc.Bottom);
      Point ph = new Point(rc.Right, rc.Bottom);
      PathGeometry g = new PathGeometry();
      var face = new PathFigure();
      face.StartPoint = pg;
      var lineGD = new LineSegment();
      lineGD.Point = pd;
      face.Segments.Add(lineGD);
      var lineDH = new LineSegment();
      lineDH.Point = ph;
      face.Segments.Add(lineDH);
      face.IsClosed = true;     // instead of a third segment
      g.Figures.Add(face);

      return g;
    }
    /// <summary>
    /// Inverted triangle with its base along the top edge and its apex at bottom center; for 64x64
    /// the vertices are (0,0), (64,0) and (32,64).
    /// </summary>
    private static Geometry MakeMergeGeometry( Rect rc )
    {
      Point pd = new Point(rc.Left, rc.Top);
      Point phd = new Point(rc.Right, rc.Top);
      Point ph = new Point(rc.Left + rc.Width / 2, rc.Bottom);
      PathGeometry g = new PathGeometry();
      var face = new PathFigure();
      face.StartPoint = pd;
      var lineDH2D = new LineSegment();
      lineDH2D.Point = phd;
      face.Segments.Add(lineDH2D);
      var lineH2DH = new LineSegment();
      lineH2DH.Point = ph;
      face.Segments.Add(lineH2DH);
      face.IsClosed = true;     // instead of a third segment
      g.Figures.Add(face);

      return g;
    }
    private static Geometry MakeDocumentGeometry( Rect rc )
    {
      // Three sides of the rect run from the left edge h/16 above the bottom, over the top, and
      // down to the same height on the right; for 64x64 the points are (0,60), (0,0), (64,0) and
      // (64,60).
      PolyLineSegment plsBottomLine = new PolyLineSegment();
      plsBottomLine.Points.Add(new Point(rc.Left, rc.Bottom - rc.Height / 16));   // left bottom of fig1
      plsBottomLine.Points.Add(new Point(rc.Left, rc.Top));
      plsBottomLine.Points.Add(new Point(rc.Right, rc.Top));
      plsBottomLine.Points.Add(new Point(rc.Right, rc.Bottom - rc.Height / 16));  // right bottom of fig1
      // The Bezier returns from (64,60) to (0,60) for a 64x64 rect. One control point lies above
      // the bottom at (48,48) and one below it at (16,72), giving the wavy bottom edge. Traced
      // through, the curve rises to about y = 56.5 near the right and sinks to about 63.5 near the
      // left, staying inside rc.
      Point pt1 = new Point(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);
      Point pt2 = new Point(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);
      Point pt3 = new Point(rc.Left, rc.Bottom - rc.Height / 16);
      PathGeometry g = new PathGeometry();
      var fig1 = new PathFigure();
      fig1.StartPoint = plsBottomLine.Points[0];
      fig1.Segments.Add(plsBottomLine);
      var s2 = new BezierSegment();
      s2.Point1 = pt1;
      s2.Point2 = pt2;
      s2.Point3 = pt3;
      fig1.Segments.Add(s2);
      fig1.IsClosed = true;     // instead of a third segment
      g.Figures.Add(fig1);

      return g;
    }
    private static Geometry MakeMultiDocumentGeometry( Rect rc )
    {
      // Fifteen points outline three stacked, offset sheets, each stepping up and right by w/8 and
      // h/8. For 64x64 the first twelve are (0,60), (0,16), (8,16), (8,8), (16,8), (16,0), (64,0),
      // (64,48), (56,48), (56,56), (48,56) and (48,61). Points 12 to 14 are the Bezier controls
      // and end point for the front sheet's wavy bottom.
      Point[] pts = new Point[15];
      pts[0].X = rc.Left;
      pts[0].Y = rc.Bottom - rc.Height / 16;
      pts[1].X = rc.Left;
      pts[1].Y = rc.Top + rc.Height / 4;
      pts[2].X = rc.Left + rc.Width / 8;
      pts[2].Y = rc.Top + rc.Height / 4;
      pts[3].X = rc.Left + rc.Width / 8;
      pts[3].Y = rc.Top + rc.Height / 4 - rc.Height / 8;
      pts[4].X = rc.Left + rc.Width / 4;
      pts[4].Y = rc.Top + rc.Height / 4 - rc.Height / 8;
      pts[5].X = rc.Left + rc.Width / 4;
      pts[5].Y = rc.Top;
      pts[6].X = rc.Right;
      pts[6].Y = rc.Top;
      pts[7].X = rc.Right;
      pts[7].Y = rc.Bottom - rc.Height / 4;
      pts[8].X = rc.Right - rc.Width / 8;
      pts[8].Y = rc.Bottom - rc.Height / 4;
      pts[9].X = rc.Right - rc.Width / 8;
      pts[9].Y = rc.Bottom - rc.Height / 8;
      pts[10].X = rc.Right - rc.Width / 4;
      pts[10].Y = rc.Bottom - rc.Height / 8;
      pts[11].X = rc.Right - rc.Width / 4;
      pts[11].Y = rc.Bottom - 3 * rc.Height / 64;
      pts[12].X = rc.Right - rc.Width / 4 - 3 * rc.Width / 16;
      pts[12].Y = rc.Bottom - 3 * rc.Height / 32;
      pts[13].X = rc.Left + 3 * rc.Width / 16;
      pts[13].Y = rc.Bottom;
      pts[14].X = rc.Left;
      pts[14].Y = rc.Bottom - 3 * rc.Height / 64;

      // The two control points are pushed apart after being set: pts[12] moves up and pts[13] down
      // by 3h/32. For a 64-high rect they become (36,52) and (12,70), which deepens the wave.
      pts[12].Y -= 3 * rc.Height / 32;
      pts[13].Y += 3 * rc.Height / 32;
      // Only points 0 to 11 go into the polyline, and the Bezier starts where the polyline ends,
      // at pts[11]. The figure then closes from pts[14] (0,61) back to pts[0] (0,60).
      Point[] firstMultiDocumentPolyLinePortion = new Point[15 - 3];
      Array.Copy(pts, firstMultiDocumentPolyLinePortion, 12);
      PathGeometry g = new PathGeometry();
      var fig1 = new PathFigure();

      var multiDoc1Line = new PolyLineSegment();
      foreach ( var p in firstMultiDocumentPolyLinePortion )
        multiDoc1Line.Points.Add(p);

      fig1.StartPoint = multiDoc1Line.Points[0];
      fig1.Segments.Add(multiDoc1Line);
      // it corresponds exactly to left bottom corner curve of first figure in Document
      var curve = new BezierSegment();
      curve.Point1 = pts[12];
      curve.Point2 = pts[13];
      curve.Point3 = pts[14];
      fig1.Segments.Add(curve);
      fig1.IsClosed = true;     // instead of a third segment
      g.Figures.Add(fig1);

      var multiDoc2 = new PathFigure();      // bottom line of multi-document
      {
        // With a 64x64 rect this draws from pts[2] (8,16) to (48,16). multiDoc3 continues down
        // from (48,16) to pts[10] (48,56), so together they trace the front sheet's top and right
        // edges inside the filled area.
        var multiDocLine = new LineSegment();
        multiDoc2.StartPoint = pts[2];
        multiDocLine.Point = new Point(pts[10].X, pts[2].Y);
        multiDoc2.Segments.Add(multiDocLine);
        g.Figures.Add(multiDoc2);
      }
      var multiDoc3 = new PathFigure();      // right vertical line of multi-document after bottom line
      {
        var verticalMultiDoc3 = new LineSegment();
        multiDoc3.StartPoint = new Point(pts[10].X, pts[2].Y);
        verticalMultiDoc3.Point = pts[10];
        multiDoc3.Segments.Add(verticalMultiDoc3);
        g.Figures.Add(multiDoc3);
      }
      var multiDoc4 = new PathFigure();      // top line of multi-document
      {
        // Same pattern one sheet further back: the line runs from pts[4] (16,8) to (56,8), then
        // multiDoc5 runs down to pts[8] (56,48).
        var multiDocTopLine = new LineSegment();
        multiDoc4.StartPoint = pts[4];
        multiDocTopLine.Point = new Point(pts[8].X, pts[4].Y);
        multiDoc4.Segments.Add(multiDocTopLine);
        g.Figures.Add(multiDoc4);
      }
      var multiDoc5 = new PathFigure();      // right vertical line of multi-document after top line
      {
        var verticalMultiDoc5 = new LineSegment();
        multiDoc5.StartPoint = new Point(pts[8].X, pts[4].Y);
        verticalMultiDoc5.Point = pts[8];
        multiDoc5.Segments.Add(verticalMultiDoc5);
        g.Figures.Add(multiDoc5);
      }
      return g;
    }
    private static Geometry MakeOrGateGeometry( Rect rc )
    {
      // pt2 and pt3 lie a third of the width beyond rc's right edge. As Bezier controls at equal
      // x, they pull the front curve to x = 3 * 0.25 * (4w/3) = w at its midpoint, so for a
      // 64-wide rect the tip touches exactly x = 64 at y = 32.
      Point pt1 = new Point(rc.Left, rc.Top);
      Point pt2 = new Point(rc.Left + rc.Width + rc.Width / 3, rc.Top);
      Point pt3 = new Point(rc.Left + rc.Width + rc.Width / 3, rc.Top + rc.Height);
      Point pt4 = new Point(rc.Left, rc.Top + rc.Height);
      Point pt5 = new Point(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height - rc.Height / 6);
      Point pt6 = new Point(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height / 6);
      PathGeometry pg = new PathGeometry();
      var face = new PathFigure();
      face.StartPoint = pt1;
      var s2 = new BezierSegment();
      s2.Point1 = pt2;
      s2.Point2 = pt3;
      s2.Point3 = pt4;
      face.Segments.Add(s2);
      // The back curve returns from bottom-left to top-left with both controls at x = 8w/15, so it
      // bows inward. At its midpoint x = 0.75 * 8w/15 = 0.4w, about 25.6 for a 64-wide rect, which
      // gives the concave input side.
      var s3 = new BezierSegment();
      s3.Point1 = pt5;
      s3.Point2 = pt6;
      s3.Point3 = pt1;
      face.Segments.Add(s3);
      face.IsClosed = true;
      pg.Figures.Add(face);

      return pg;
    }
    private static Geometry MakePunchedTapeGeometry( Rect rc )
    {
      // The top and bottom edges are Bezier waves between points h/16 inside the rect. The top
      // wave's controls sit at top + h/4 and top - h/8, the bottom wave's at bottom - h/4 and
      // bottom + h/8, so both waves bend the same way. For a 64-high rect the top wave's highest
      // point is about y = 0.5.
      Point pt1 = new Point(rc.Left, rc.Top + rc.Height / 16);            // do
      Point pt2 = new Point(rc.Left + rc.Width / 4, rc.Top + rc.Height / 4);           // hdg
      Point pt3 = new Point(rc.Right - rc.Width / 4, rc.Top - rc.Height / 8);          // hdd
      Point pt4 = new Point(rc.Right, rc.Top + rc.Height / 16);      // hd
      Point pt5 = new Point(rc.Right, rc.Bottom - rc.Height / 16);   // bd
      Point pt6 = new Point(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);       // bdd
      Point pt7 = new Point(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);        // bg
      Point pt8 = new Point(rc.Left, rc.Bottom - rc.Height / 16);    // bg
      PathGeometry gm = new PathGeometry();
      var fig1 = new PathFigure();
      // The figure starts at pt8, goes up the left edge, along the top wave, down the right edge,
      // and the last Bezier ends at pt8 again. The outline therefore meets itself without IsClosed
      // being set.
      fig1.StartPoint = pt8;
      var l1 = new LineSegment();
      l1.Point = pt1;
      fig1.Segments.Add(l1);
      var c1 = new BezierSegment();
      c1.Point1 = pt2;
      c1.Point2 = pt3;
      c1.Point3 = pt4;
      fig1.Segments.Add(c1);
      var l2 = new LineSegment();
      l2.Point = pt5;
      fig1.Segments.Add(l2);
      var c2 = new BezierSegment();
      c2.Point1 = pt6;
      c2.Point2 = pt7;
      c2.Point3 = pt8;
      fig1.Segments.Add(c2);
      gm.Figures.Add(fig1);

      return gm;
    }
    private static Geometry MakeTransportGeometry( Rect rc )
    {
      // Ten vertices form a double-headed arrow: tips at the middle of the left and right edges,
      // heads w/4 deep, and a shaft between h/4 and 3h/4. For 64x64 they are (0,32), (16,0),
      // (16,16), (48,16), (48,0), (64,32), (48,64), (48,48), (16,48) and (16,64).
      Point[] pts = new Point[10];
      pts[0].X = rc.Left;
      pts[0].Y = rc.Top + rc.Height / 2;
      pts[1].X = rc.Left + rc.Width / 4;
      pts[1].Y = rc.Top;
      pts[2].X = rc.Left + rc.Width / 4;
      pts[2].Y = rc.Top + rc.Height / 4;
      pts[3].X = rc.Right - rc.Width / 4;
      pts[3].Y = rc.Top + rc.Height / 4;
      pts[4].X = rc.Right - rc.Width / 4;
      pts[4].Y = rc.Top;
      pts[5].X = rc.Right;
      pts[5].Y = rc.Top + rc.Height / 2;
      pts[6].X = rc.Right - rc.Width / 4;
      pts[6].Y = rc.Bottom;
      pts[7].X = rc.Right - rc.Width / 4;
      pts[7].Y = rc.Bottom - rc.Height / 4;
      pts[8].X = rc.Left + rc.Width / 4;
      pts[8].Y = rc.Bottom - rc.Height / 4;
      pts[9].X = rc.Left + rc.Width / 4;
      pts[9].Y = rc.Bottom;
      PathGeometry gm = new PathGeometry();
      var fig = new PathFigure();
      PolyLineSegment pls = new PolyLineSegment();
      foreach ( var p in pts )
        pls.Points.Add(p);
      fig.StartPoint = pls.Points[0];
      fig.Segments.Add(pls);
      fig.IsClosed = true;
      gm.Figures.Add(fig);

      return gm;
    }
    private static Geometry MakeDelayGeometry( Rect rc )
    {
      // D shape. The polyline runs from bottom-center round the bottom-left and top-left corners
      // to top-center. Two clockwise quarter-ellipse arcs with radii w/2 and h/2 then pass through
      // (64,32) and end at (32,64) for a 64x64 rect, closing the outline at the start point.
      Point pm = new Point(rc.Left + rc.Width / 2, rc.Bottom);          // do => bm
      Point pb = new Point(rc.Left, rc.Bottom);                         // do
      Point phg = new Point(rc.Left, rc.Top);                           // hg
      Point phm = new Point(rc.Left + rc.Width / 2, rc.Top);            // hm
      Point phd = new Point(rc.Right, rc.Top + rc.Height / 2);          // hd
      PathGeometry gm = new PathGeometry();
      var fig = new PathFigure();
      fig.StartPoint = pm;
      PolyLineSegment pls = new PolyLineSegment();
      pls.Points.Add(pb);
      pls.Points.Add(phg);
      pls.Points.Add(phm);
      fig.Segments.Add(pls);
      var arc1 = new ArcSegment();
      arc1.Point = phd;
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Point = pm;
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc2);
      gm.Figures.Add(fig);

      return gm;
    }
    private static Geometry MakeTerminationGeometry( Rect rc )
    {
      // The straight top and bottom edges are inset w/8 from each side. The end arcs use the full
      // width and height as radii, so with 64x64 each end joins points 64 apart on a circle of
      // radius 64. Each end bulges about 64 - √(64² - 32²) ≈ 8.6 units outward from x = 56 on the
      // right and x = 8 on the left.
      Point pg = new Point(rc.Left + rc.Width / 8, rc.Top);          // hl
      Point pd = new Point(rc.Right - rc.Width / 8, rc.Top);         // hr
      Point pb = new Point(rc.Right - rc.Width / 8, rc.Bottom);      // br
      Point ph = new Point(rc.Left + rc.Width / 8, rc.Bottom);       // hl
      PathGeometry gm = new PathGeometry();
      var fig = new PathFigure();
      fig.StartPoint = pg;
      var ln1 = new LineSegment();
      ln1.Point = pd;
      fig.Segments.Add(ln1);
      var arc1 = new ArcSegment();
      arc1.Point = pb;
      arc1.Size = new Size(rc.Width, rc.Height);
      arc1.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc1);
      var ln2 = new LineSegment();
      ln2.Point = ph;
      fig.Segments.Add(ln2);
      var arc2 = new ArcSegment();
      arc2.Point = pg;
      arc2.Size = new Size(rc.Width, rc.Height);
      arc2.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc2);
      gm.Figures.Add(fig);

      return gm;
    }
    private static Geometry MakeSortGeometry( Rect rc )
    {
      // GetPolyPoint returns the four Sort vertices in the order bottom, right, top, left (angles
      // 0, 90, 180 and 270, with sine for X and cosine for Y). The line from pts[1] to pts[3] is
      // therefore the horizontal through the middle, about (64,32) to (0,32) for 64x64.
      var pts = GetPolyPoint(NodeShapeStyle.Sort, rc);
      PathGeometry g = new PathGeometry();
      var fig1 = new PathFigure();
      fig1.IsClosed = true;
      PolyLineSegment diamond = new PolyLineSegment();
      foreach ( var pt in pts )
        diamond.Points.Add(pt);
      fig1.StartPoint = diamond.Points[0];
      fig1.Segments.Add(diamond);
      g.Figures.Add(fig1);

      var fig2 = new PathFigure();
      fig2.StartPoint = pts[1];
      var l1 = new LineSegment();
      l1.Point = pts[3];
      fig2.Segments.Add(l1);
      g.Figures.Add(fig2);
      return g;
    }
    private static Geometry MakeOtherPolygonalGeometry( NodeShapeStyle style, Rect rc )
    {
      // Builds the shape for every style that reaches the default branch of GetNodeGeometry: the
      // points from GetPolyPoint become one closed polyline that starts at the first point.
      // Because the first point is indexed, the style needs an entry in GetPolyPoint with at least
      // one point.
      var pts = GetPolyPoint(style, rc);
      PathGeometry g = new PathGeometry();
      var face = new PathFigure();
      PolyLineSegment pls = new PolyLineSegment();
      foreach ( var pt in pts )
        pls.Points.Add(pt);
      face.StartPoint = pls.Points[0];
      face.Segments.Add(pls);
      face.IsClosed = true;
      g.Figures.Add(face);

      return g;
    }

    private static Geometry MakeDisplayGeometry( Rect rc )
    {
      // For 64x64 the polyline runs (48,64), (16,64), (0,32), (16,0), (48,0), giving a pointed
      // left end. Two clockwise arcs with radii w/4 and h/2 then go through (64,32) and back to
      // (48,64), forming a half-ellipse right end. pm is both the start point and the first
      // polyline point.
      Point pm = new Point(rc.Right - rc.Width / 4, rc.Bottom);          // do => bm
      Point pb = new Point(rc.Left + rc.Width / 4, rc.Bottom);           // hd
      Point phg = new Point(rc.Left, rc.Top + rc.Height / 2);            // hg
      Point phm = new Point(rc.Left + rc.Width / 4, rc.Top);             // hm
      Point phd = new Point(rc.Right - rc.Width / 4, rc.Top);            // hd
      Point pmm = new Point(rc.Right, rc.Top + rc.Height / 2);           // mm
      PathGeometry gm = new PathGeometry();
      var fig = new PathFigure();
      fig.StartPoint = pm;
      PolyLineSegment pls = new PolyLineSegment();
      pls.Points.Add(pm);
      pls.Points.Add(pb);
      pls.Points.Add(phg);
      pls.Points.Add(phm);
      pls.Points.Add(phd);
      fig.Segments.Add(pls);
      var arc1 = new ArcSegment();
      arc1.Point = pmm;
      arc1.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Point = pm;
      arc2.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc2);

      gm.Figures.Add(fig);

      return gm;
    }
    private static Geometry MakeStoredDataGeometry( Rect rc )
    {
      // The right end bulges outward through two clockwise arcs via (right, middle). The left end
      // uses counterclockwise arcs with the same radii (w/4, h/2) via (left + w/4, middle), so it
      // curves inward. For 64x64: (0,0), (48,0), arc via (64,32) to (48,64), line to (0,64), arc
      // via (16,32) back to (0,0).
      Point pg = new Point(rc.Left, rc.Top);                             // hg
      Point phd = new Point(rc.Right - rc.Width / 4, rc.Top);            // do => hd
      Point pmd = new Point(rc.Right, rc.Top + rc.Height / 2);           // md
      Point pbd = new Point(rc.Right - rc.Width / 4, rc.Bottom);         // bd
      Point pb = new Point(rc.Left, rc.Bottom);                          // bg
      Point pmg = new Point(rc.Left + rc.Width / 4, rc.Top + rc.Height / 2);      // mg
      PathGeometry gm = new PathGeometry();
      var fig = new PathFigure();
      fig.StartPoint = pg;
      var l1 = new LineSegment();
      l1.Point = phd;
      fig.Segments.Add(l1);
      var arc1 = new ArcSegment();
      arc1.Point = pmd;
      arc1.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Point = pbd;
      arc2.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc2);
      var l2 = new LineSegment();
      l2.Point = pb;
      fig.Segments.Add(l2);
      var arc3 = new ArcSegment();
      arc3.Point = pmg;
      arc3.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc3.SweepDirection = SweepDirection.Counterclockwise;
      fig.Segments.Add(arc3);
      var arc4 = new ArcSegment();
      arc4.Point = pg;
      arc4.Size = new Size(rc.Width / 4, rc.Height / 2);
      arc4.SweepDirection = SweepDirection.Counterclockwise;
      fig.Segments.Add(arc4);
      gm.Figures.Add(fig);

      return gm;
    }
    private static Geometry MakeMagneticDiskGeometry( Rect rc )
    {
      // Upright cylinder whose top and bottom rims are half-ellipses with radii w/2 and h/8, their
      // ends h/8 inside the top and bottom. For 64x64 the side lines are x = 64 and x = 0 between
      // y = 8 and 56, the bottom rim dips to (32,64) and the top rim rises to (32,0).
      Point phd = new Point(rc.Right, rc.Top + rc.Height / 8);          // hd
      Point pbd = new Point(rc.Right, rc.Bottom - rc.Height / 8);       // bd
      Point pb = new Point(rc.Left + rc.Width / 2, rc.Bottom);          // b
      Point pbg = new Point(rc.Left, rc.Bottom - rc.Height / 8);        // bg
      Point phg = new Point(rc.Left, rc.Top + rc.Height / 8);           // hg
      Point ph = new Point(rc.Left + rc.Width / 2, rc.Top);             // h
      Point po = new Point(rc.Left + rc.Width / 2, rc.Top + rc.Height / 4);     // o
      PathGeometry gm = new PathGeometry();
      // Both figures turn clockwise, so their shared region has a winding count of two and stays
      // filled under Nonzero; with PathGeometry's EvenOdd default it would be left hollow.
      gm.FillRule = FillRule.Nonzero; // don't want the open curve at o to hide the internal of the cylinder
      var fig = new PathFigure();
      // large arc surface, from hd to bd via b and from bg to hg via h
      fig.StartPoint = phd;
      var l1 = new LineSegment();
      l1.Point = pbd;
      fig.Segments.Add(l1);
      var arcb = new ArcSegment();
      arcb.Point = pb;
      arcb.Size = new Size(rc.Width / 2, rc.Height / 8);
      arcb.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arcb);
      var arcbg = new ArcSegment();
      arcbg.Point = pbg;
      arcbg.Size = new Size(rc.Width / 2, rc.Height / 8);
      arcbg.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arcbg);
      var l2 = new LineSegment();
      l2.Point = phg;
      fig.Segments.Add(l2);
      var arch = new ArcSegment();
      arch.Point = ph;
      arch.Size = new Size(rc.Width / 2, rc.Height / 8);
      arch.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arch);
      var arcphd = new ArcSegment();
      arcphd.Point = phd;
      arcphd.Size = new Size(rc.Width / 2, rc.Height / 8);
      arcphd.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arcphd);
      gm.Figures.Add(fig);
      // For 64x64 this curve runs from (64,8) through (32,16) to (0,8). It is a separate open
      // figure, so it is stroked as the lower rim of the top ellipse inside the body.
      var figh = new PathFigure();
      // small internal arc, from hd via o to hg via o
      figh.StartPoint = phd;
      var arc1 = new ArcSegment();
      arc1.Point = po;
      arc1.Size = new Size(rc.Width / 2, rc.Height / 8);
      arc1.SweepDirection = SweepDirection.Clockwise;
      figh.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Point = phg;
      arc2.Size = new Size(rc.Width / 2, rc.Height / 8);
      arc2.SweepDirection = SweepDirection.Clockwise;
      figh.Segments.Add(arc2);
      gm.Figures.Add(figh);

      return gm;
    }
    private static Geometry MakeDirectAccessStorageGeometry( Rect rc )
    {
      // Horizontal cylinder whose end caps are half-ellipses with radii w/8 and h/2. For 64x64 the
      // top and bottom lines run between x = 8 and 56, the right cap bulges to (64,32) and the
      // left cap to (0,32).
      Point phg = new Point(rc.Left + rc.Width / 8, rc.Top);         // hg
      Point phd = new Point(rc.Right - rc.Width / 8, rc.Top);         // hd
      Point pmd = new Point(rc.Right, rc.Top + rc.Height / 2);        // md
      Point pbd = new Point(rc.Right - rc.Width / 8, rc.Bottom);      // bd
      Point pbg = new Point(rc.Left + rc.Width / 8, rc.Bottom);       // bg
      Point pmg = new Point(rc.Left, rc.Top + rc.Height / 2);         // mg
      Point pmmg = new Point(rc.Left + rc.Width / 4, rc.Top + rc.Height / 2);  // mmg
      PathGeometry gm = new PathGeometry();
      // As in MakeMagneticDiskGeometry, the outline and the inner rim both turn clockwise, so
      // Nonzero keeps their overlap filled.
      gm.FillRule = FillRule.Nonzero; // don't want the open curve at mmg to hide the internal of the cylinder
      var fig = new PathFigure();
      fig.StartPoint = phg;
      var l1 = new LineSegment();
      l1.Point = phd;
      fig.Segments.Add(l1);
      var arc1 = new ArcSegment();
      arc1.Point = pmd;
      arc1.Size = new Size(rc.Width / 8, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Point = pbd;
      arc2.Size = new Size(rc.Width / 8, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc2);
      var l2 = new LineSegment();
      l2.Point = pbg;
      fig.Segments.Add(l2);
      var arc3 = new ArcSegment();
      arc3.Point = pmg;
      arc3.Size = new Size(rc.Width / 8, rc.Height / 2);
      arc3.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc3);
      var arc4 = new ArcSegment();
      arc4.Point = phg;
      arc4.Size = new Size(rc.Width / 8, rc.Height / 2);
      arc4.SweepDirection = SweepDirection.Clockwise;
      fig.Segments.Add(arc4);
      gm.Figures.Add(fig);
      var figh = new PathFigure();
      // For 64x64 this inner rim goes from (8,0) via (16,32) to (8,64). It bulges right, mirroring
      // the left cap, and as an open figure it is stroked as a curve inside the body.
      figh.StartPoint = phg;  // from hg via mmg to bg
      var arch1 = new ArcSegment();
      arch1.Point = pmmg;
      arch1.Size = new Size(rc.Width / 8, rc.Height / 2);
      arch1.SweepDirection = SweepDirection.Clockwise;
      figh.Segments.Add(arch1);
      var arch2 = new ArcSegment();
      arch2.Point = pbg;
      arch2.Size = new Size(rc.Width / 8, rc.Height / 2);
      arch2.SweepDirection = SweepDirection.Clockwise;
      figh.Segments.Add(arch2);
      gm.Figures.Add(figh);

      return gm;
    }

    /// <summary>
    /// Returns the vertex list for polygon styles, or null for any style without a case.
    /// </summary>
    private static Point[] GetPolyPoint( NodeShapeStyle style, Rect rc )
    {
      Point[] pts;
      int numberOfPoints;
      switch ( style )
      {
        // polygonal styles with rotation around center
        case NodeShapeStyle.Decision:
        case NodeShapeStyle.Losange:
        case NodeShapeStyle.Hexagon:
        case NodeShapeStyle.Preparation:
        case NodeShapeStyle.Pentagon:
        case NodeShapeStyle.Octogon:
        case NodeShapeStyle.Sort:
          // Regular polygons are sampled on the ellipse inscribed in rc, with X from the sine and
          // Y from the cosine of the angle. Angle 0 is bottom-center and 90 is right-middle.
          // Hexagon, Preparation and Pentagon start at 90 degrees; Octogon and the four-point
          // styles start at 0.
          double alpha = 0;
          switch ( style )
          {
            case NodeShapeStyle.Hexagon:
            case NodeShapeStyle.Preparation:
              numberOfPoints = 6;
              alpha = 90;
              break;
            case NodeShapeStyle.Pentagon:
              numberOfPoints = 5;
              alpha = 90;
              break;
            case NodeShapeStyle.Octogon:
              numberOfPoints = 8;
              break;
            default:
              numberOfPoints = 4;
              break;
          }
          pts = new Point[numberOfPoints];
          // Converts degrees to radians using 3.1416 for pi. The step uses integer division, which
          // divides evenly for the counts here: 360/4 = 90, 360/5 = 72, 360/6 = 60 and 360/8 = 45.
          double roundAngle = 2 * 3.1416 / 360;
          double step = 360 / numberOfPoints;
          // Decision on 64x64: angles 0, 90, 180 and 270 give about (32,64), (64,32), (32,0) and
          // (0,32), a diamond touching the middle of each edge. A hexagon starts at 90 with
          // (64,32); its next angle, 150, gives about (48,4.3).
          for ( int i = 0; i < numberOfPoints; i++ )
          {
            double angle = alpha * roundAngle;
            pts[i].X = rc.Left + rc.Width / 2 + rc.Width / 2 * Math.Sin(angle);
            pts[i].Y = rc.Top + rc.Height / 2 + rc.Height / 2 * Math.Cos(angle);
            alpha += step;
          }
          break;
        case NodeShapeStyle.ManualOperation:
          // The top edge is full width and the right edge is inset h/5 at top and bottom, so the
          // shape narrows to the right. For 64x64 the vertices are (0,0), (64,12.8), (64,51.2) and
          // (0,64).
          pts = new Point[4];
          pts[0].X = rc.Left;
          pts[0].Y = rc.Top;
          pts[1].X = rc.Left + rc.Width;
          pts[1].Y = rc.Top + rc.Height / 5;
          pts[2].X = rc.Left + rc.Width;
          pts[2].Y = rc.Top + rc.Height - rc.Height / 5;
          pts[3].X = rc.Left;
          pts[3].Y = rc.Top + rc.Height;
          break;
        case NodeShapeStyle.ManualInput:
          // The top edge slopes from h/5 down on the left up to the top-right corner; for 64x64
          // the vertices are (0,12.8), (64,0), (64,64) and (0,64).
          pts = new Point[4];
          pts[0].X = rc.Left;
          pts[0].Y = rc.Top + rc.Height / 5;
          pts[1].X = rc.Left + rc.Width;
          pts[1].Y = rc.Top;
          pts[2].X = rc.Left + rc.Width;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left;
          pts[3].Y = rc.Top + rc.Height;
          break;
        case NodeShapeStyle.Collate:
          // The vertices go top-left, top-right, bottom-left, bottom-right, so the edges cross at
          // the center and the polygon draws as two triangles meeting tip to tip. The fifth point
          // repeats the first.
          pts = new Point[5];
          pts[0].X = rc.Left;
          pts[0].Y = rc.Top;
          pts[1].X = rc.Left + rc.Width;
          pts[1].Y = rc.Top;
          pts[2].X = rc.Left;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left + rc.Width;
          pts[3].Y = rc.Top + rc.Height;
          pts[4].X = rc.Left;
          pts[4].Y = rc.Top;
          break;
        case NodeShapeStyle.Data:
          // Parallelogram with its top edge shifted right by w/4; for 64x64 the vertices are
          // (16,0), (64,0), (48,64) and (0,64).
          pts = new Point[4];
          pts[0].X = rc.Left + rc.Width / 4;
          pts[0].Y = rc.Top;
          pts[1].X = rc.Left + rc.Width;
          pts[1].Y = rc.Top;
          pts[2].X = rc.Left + rc.Width - rc.Width / 4;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left;
          pts[3].Y = rc.Top + rc.Height;
          break;
        case NodeShapeStyle.SequentialAccessStorage:
          // Twenty-two points sample the inscribed ellipse every 15 degrees from -45 to 270, with
          // X from the cosine and Y from minus the sine, so the angles turn counterclockwise on
          // screen. For 64x64, pts[0] is about (54.6,54.6) and pts[21] is bottom-center (32,64).
          // The last two points run out to (64,64) and back up to pts[0]'s height, forming the
          // tail.
          pts = new Point[24];
          alpha = -45;  // extreme points difficult to determine
          roundAngle = 2 * 3.1416 / 360;
          for ( int i = 0; i < 22; i++ )
          {
            double angle = alpha * roundAngle;
            pts[i].X = rc.Left + rc.Width / 2 + rc.Width / 2 * Math.Cos(angle);
            pts[i].Y = rc.Top + rc.Height / 2 - rc.Height / 2 * Math.Sin(angle);
            alpha += 15;
          }
          pts[22].X = rc.Left + rc.Width;
          pts[22].Y = pts[21].Y;
          pts[23].X = rc.Left + rc.Width;
          pts[23].Y = pts[0].Y;
          break;
        case NodeShapeStyle.OffPageConnection:
          // Pentagon pointing right; for 64x64 it runs from the right-middle tip (64,32) to
          // (32,64), (0,64), (0,0) and (32,0).
          pts = new Point[5];
          pts[0].X = rc.Left + rc.Width;
          pts[0].Y = rc.Top + rc.Height / 2;
          pts[1].X = rc.Left + rc.Width / 2;
          pts[1].Y = rc.Top + rc.Height;
          pts[2].X = rc.Left;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left;
          pts[3].Y = rc.Top;
          pts[4].X = rc.Left + rc.Width / 2;
          pts[4].Y = rc.Top;
          break;
        case NodeShapeStyle.ProcessIso9000:
          // Chevron with its tip at the right-middle and a notch at left + w/4 on the left side;
          // for 64x64 the vertices are (64,32), (48,64), (0,64), (16,32), (0,0) and (48,0).
          pts = new Point[6];
          pts[0].X = rc.Left + rc.Width;
          pts[0].Y = rc.Top + rc.Height / 2;
          pts[1].X = rc.Left + rc.Width - rc.Width / 4;
          pts[1].Y = rc.Top + rc.Height;
          pts[2].X = rc.Left;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left + rc.Width / 4;
          pts[3].Y = rc.Top + rc.Height / 2;
          pts[4].X = rc.Left;
          pts[4].Y = rc.Top;
          pts[5].X = rc.Left + rc.Width - rc.Width / 4;
          pts[5].Y = rc.Top;
          break;
        case NodeShapeStyle.Card:
          // Rectangle with the top-left corner cut diagonally from (left + w/6, top) to (left, top
          // + h/6); for 64x64 the cut runs between about (10.7,0) and (0,10.7).
          pts = new Point[5];
          pts[0].X = rc.Left + rc.Width / 6;
          pts[0].Y = rc.Top;
          pts[1].X = rc.Left + rc.Width;
          pts[1].Y = rc.Top;
          pts[2].X = rc.Left + rc.Width;
          pts[2].Y = rc.Top + rc.Height;
          pts[3].X = rc.Left;
          pts[3].Y = rc.Top + rc.Height;
          pts[4].X = rc.Left;
          pts[4].Y = rc.Top + rc.Height / 6;
          break;
        default:
          pts = null;
          break;
      }
      return pts;
    }

    private static Point CenterPoint( Rect rc )
    {
      // Center of rc, used by the ellipse and summing-junction builders.
      return new Point(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);
    }

    #endregion

    #region Predefined arrowhead shapes

    /// <summary>
    /// Create a geometry for an arrowhead from one of the <see cref="LinkArrowStyle"/> geometry.
    /// </summary>
    /// <param name="style">One of the predefined arrowhead geometries.</param>
    /// <param name="w">Width of the arrowhead.</param>
    /// <param name="h">Height of the arrowhead.</param>
    /// <returns>The geometry for the specified arrowhead dimensions.</returns>
    public static Geometry GetLinkArrowGeometry( LinkArrowStyle style, double w, double h )
    {
      // Each arrowhead is built in a local box from (0,0) to (w,h), with no offset or rotation.
      // Arrow shapes point toward +X with the tip at (w, h/2), and the crow's-foot shapes open
      // toward x = w. Styles without a case leave g null, and null is returned.
      Geometry g = null;
      switch ( style )
      {
        case LinkArrowStyle.Circle:
          g = MakeCircleGeometry(w, h);
          break;
        case LinkArrowStyle.Arrow:
          g = MakeArrowGeometry(w, h);
          break;
        case LinkArrowStyle.Arrow2:
          g = MakeArrow2Geometry(w, h);
          break;
        case LinkArrowStyle.HalfArrow:
          g = MakeHalfArrowGeometry(w, h);
          break;
        case LinkArrowStyle.Losange:
          g = MakeLosangeGeometry(w, h);
          break;
        case LinkArrowStyle.Fork:
          g = MakeForkGeometry(w, h);
          break;
        case LinkArrowStyle.ClosedFork:
          g = MakeClosedForkGeometry(w, h);
          break;
        case LinkArrowStyle.OpenedHalfArrow:
          g = MakeHalfOpenedArrowGeometry(w, h);
          break;
        case LinkArrowStyle.OpenedArrow:
          g = MakeOpenedArrowGeometry(w, h);
          break;
        case LinkArrowStyle.Many:
          g = MakeManyGeometry(w, h);
          break;
        case LinkArrowStyle.OneOrMany:
          g = MakeOneOrManyGeometry(w, h);
          break;
        case LinkArrowStyle.One:
          g = MakeOneGeometry(w, h);
          break;
        case LinkArrowStyle.ManyOptional:
          g = MakeManyOptionalGeometry(w, h);
          break;
        case LinkArrowStyle.OneOptional:
          g = MakeOneOptionalGeometry(w, h);
          break;
      }
      return g;
    }

    private static Geometry MakeArrowGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      // No StartPoint is set, so the figure begins at PathFigure's default (0,0). With the two
      // lines and IsClosed, the triangle is (0,0), (w,h/2), (0,h).
      var fig = new PathFigure();
      fig.IsClosed = true;
      var seg1 = new LineSegment();
      seg1.Point = new Point(w, h / 2);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(0, h);
      fig.Segments.Add(seg2);
      g.Figures.Add(fig);

      return g;
    }
    private static Geometry MakeArrow2Geometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      fig.IsClosed = true;
      // Starting a quarter of the width in at (w/4,h/2), and closing back to that point, leaves a
      // V-shaped notch in the back edge. For w = 8 and h = 6 the vertices are (2,3), (0,0), (8,3)
      // and (0,6).
      fig.StartPoint = new Point(w / 4, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(0, 0);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h / 2);
      fig.Segments.Add(seg2);
      var seg3 = new LineSegment();
      seg3.Point = new Point(0, h);
      fig.Segments.Add(seg3);
      g.Figures.Add(fig);

      return g;
    }
    private static Geometry MakeHalfArrowGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // Upper half of the plain arrow: the triangle (0,0), (w,h/2), (0,h/2), again starting from
      // the default origin.
      fig.IsClosed = true;
      var seg1 = new LineSegment();
      seg1.Point = new Point(w, h / 2);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(0, h / 2);
      fig.Segments.Add(seg2);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h);
      g.Figures.Add(fig2);

      return g;
    }
    private static Geometry MakeLosangeGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      fig.IsClosed = true;
      // Diamond touching the middle of each side of the box: (0,h/2), (w/2,h), (w,h/2), (w/2,0).
      fig.StartPoint = new Point(0, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(w / 2, h);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h / 2);
      fig.Segments.Add(seg2);
      var seg3 = new LineSegment();
      seg3.Point = new Point(w / 2, 0);
      fig.Segments.Add(seg3);
      g.Figures.Add(fig);

      return g;
    }
    private static Geometry MakeOpenedArrowGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // Two open lines run from the tip (w,h/2) back to (0,0) and to (0,h). With no closed figure
      // there is no filled area, only the V stroke.
      fig.StartPoint = new Point(w, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(0, 0);
      fig.Segments.Add(seg1);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(w, h / 2);
      var seg2 = new LineSegment();
      seg2.Point = new Point(0, h);
      fig2.Segments.Add(seg2);
      g.Figures.Add(fig2);

      return g;
    }
    private static Geometry MakeHalfOpenedArrowGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // A single open line from the tip back to the top corner (0,0), the upper stroke of the
      // opened arrow.
      fig.StartPoint = new Point(w, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(0, 0);
      fig.Segments.Add(seg1);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h);
      g.Figures.Add(fig2);

      return g;
    }

    private static Geometry MakeOneGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // A bar across the full height at x = 0, plus a stem along the middle from (0,h/2) to
      // (w,h/2).
      fig.StartPoint = new Point(0, 0);
      var seg1 = new LineSegment();
      seg1.Point = new Point(0, h);
      fig.Segments.Add(seg1);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h / 2);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h / 2);
      fig2.Segments.Add(seg2);
      g.Figures.Add(fig2);

      return g;
    }
    private static Geometry MakeManyGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // Crow's foot: two lines from the point (0,h/2) fan out to the corners (w,0) and (w,h).
      fig.StartPoint = new Point(0, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(w, 0);
      fig.Segments.Add(seg1);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h / 2);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h);
      fig2.Segments.Add(seg2);
      g.Figures.Add(fig2);

      return g;
    }
    private static Geometry MakeOneOrManyGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // The vertical bar at x = 0 is built as two halves from the middle, and the same two fanning
      // lines as MakeManyGeometry are added; all four figures start at (0,h/2).
      fig.StartPoint = new Point(0, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(0, 0);
      fig.Segments.Add(seg1);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h / 2);
      var seg2 = new LineSegment();
      seg2.Point = new Point(0, h);
      fig2.Segments.Add(seg2);
      g.Figures.Add(fig2);
      var fig3 = new PathFigure();
      fig3.StartPoint = new Point(0, h / 2);
      var seg3 = new LineSegment();
      seg3.Point = new Point(w, 0);
      fig3.Segments.Add(seg3);
      g.Figures.Add(fig3);
      var fig4 = new PathFigure();
      fig4.StartPoint = new Point(0, h / 2);
      var seg4 = new LineSegment();
      seg4.Point = new Point(w, h);
      fig4.Segments.Add(seg4);
      g.Figures.Add(fig4);

      return g;
    }
    private static Geometry MakeForkGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      // Closed triangle with its point at (0,h/2) and its base along x = w.
      fig.IsClosed = true;
      fig.StartPoint = new Point(0, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(w, 0);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h);
      fig.Segments.Add(seg2);
      g.Figures.Add(fig);

      return g;
    }
    private static Geometry MakeClosedForkGeometry( double w, double h )
    {
      PathGeometry g = new PathGeometry();
      // Same triangle as MakeForkGeometry, plus a separate vertical line along x = 0 from (0,h) to
      // (0,0).
      var fig = new PathFigure();
      fig.IsClosed = true;
      fig.StartPoint = new Point(0, h / 2);
      var seg1 = new LineSegment();
      seg1.Point = new Point(w, 0);
      fig.Segments.Add(seg1);
      var seg2 = new LineSegment();
      seg2.Point = new Point(w, h);
      fig.Segments.Add(seg2);
      g.Figures.Add(fig);
      var fig2 = new PathFigure();
      fig2.StartPoint = new Point(0, h);
      var seg3 = new LineSegment();
      seg3.Point = new Point(0, 0);
      fig2.Segments.Add(seg3);
      g.Figures.Add(fig2);

      return g;
    }
    private static Geometry MakeOneOptionalGeometry( double w, double h )
    {
      // The circle sits in the left half of the box: rc is w/2 wide, so the ellipse has center
      // (w/4,h/2) and radii w/4 and h/2. For w = 16 and h = 8 it spans x = 0 to 8, and the bar
      // sits at x = 12.
      Rect rc = new Rect(0.0, 0.0, w / 2, h);
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      fig.IsClosed = true;
      fig.StartPoint = new Point((rc.Left + rc.Right) / 2, 0);
      var arc1 = new ArcSegment();
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      arc1.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      arc2.Point = new Point((rc.Left + rc.Right) / 2, rc.Top);
      fig.Segments.Add(arc2);
      g.Figures.Add(fig);
      var vert1 = new PathFigure();
      // The bar at x = 3w/4 is drawn in two halves from the middle, one to the top and one to the
      // bottom.
      vert1.StartPoint = new Point(3 * w / 4, h / 2);
      var line1 = new LineSegment();
      line1.Point = new Point(3 * w / 4, 0);
      vert1.Segments.Add(line1);
      g.Figures.Add(vert1);
      var vert2 = new PathFigure();
      vert2.StartPoint = new Point(3 * w / 4, h / 2);
      var line2 = new LineSegment();
      line2.Point = new Point(3 * w / 4, h);
      vert2.Segments.Add(line2);
      g.Figures.Add(vert2);
      var vert3 = new PathFigure();
      vert3.StartPoint = new Point(w, 0);
      g.Figures.Add(vert3);

      return g;
    }
    private static Geometry MakeManyOptionalGeometry( double w, double h )
    {
      // Same left-half circle as MakeOneOptionalGeometry. The crow's foot starts at (w/2,h/2), the
      // circle's rightmost point, and fans out to (w,0) and (w,h).
      Rect rc = new Rect(0.0, 0.0, w / 2, h);
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      fig.IsClosed = true;
      fig.StartPoint = new Point((rc.Left + rc.Right) / 2, 0);
      var arc1 = new ArcSegment();
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      arc1.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      arc2.Point = new Point((rc.Left + rc.Right) / 2, rc.Top);
      fig.Segments.Add(arc2);
      g.Figures.Add(fig);
      var footTop = new PathFigure();
      footTop.StartPoint = new Point(w / 2, h / 2);
      var line2 = new LineSegment();
      line2.Point = new Point(w, 0);
      footTop.Segments.Add(line2);
      g.Figures.Add(footTop);
      var footBottom = new PathFigure();
      footBottom.StartPoint = new Point(w / 2, h / 2);
      var line3 = new LineSegment();
      line3.Point = new Point(w, h);
      footBottom.Segments.Add(line3);
      g.Figures.Add(footBottom);

      return g;
    }
    private static Geometry MakeCircleGeometry( double w, double h )
    {
      // Full ellipse inscribed in the w by h box, built from two clockwise half arcs through the
      // bottom and back to the top center.
      Rect rc = new Rect(0.0, 0.0, w, h);
      PathGeometry g = new PathGeometry();
      var fig = new PathFigure();
      fig.IsClosed = true;
      fig.StartPoint = new Point((rc.Left + rc.Right) / 2, 0);
      var arc1 = new ArcSegment();
      arc1.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc1.SweepDirection = SweepDirection.Clockwise;
      arc1.Point = new Point((rc.Left + rc.Right) / 2, rc.Bottom);
      fig.Segments.Add(arc1);
      var arc2 = new ArcSegment();
      arc2.Size = new Size(rc.Width / 2, rc.Height / 2);
      arc2.SweepDirection = SweepDirection.Clockwise;
      arc2.Point = new Point((rc.Left + rc.Right) / 2, rc.Top);
      fig.Segments.Add(arc2);
      g.Figures.Add(fig);

      return g;
    }

    #endregion



    // main entry for predefined node shape geometries
    public static Geometry GetNodeGeometry( NodeShapeStyle style )
    {
      // Builds the shape in a 64 by 64 box at the origin.
      return GetNodeGeometry(style, new Rect(0.0, 0.0, 64.0, 64.0));
    }

    /// <summary>
    /// Picks a dedicated builder for each specialized style; several pairs share one:
    /// Ellipse/Connector, Rectangle/Process, RoundRect/AlternateProcess and Triangle/Extract. Sort
    /// has its own builder but still takes its vertices from GetPolyPoint.
    /// </summary>
    public static Geometry GetNodeGeometry( NodeShapeStyle style, Rect rc )
    {
      Geometry g = null;
      switch ( style )
      {
        // Specialized node shape styles

        case NodeShapeStyle.Ellipse:
        case NodeShapeStyle.Connector:
          g = MakeEllipseGeometry(rc);
          break;
        case NodeShapeStyle.Or:
          g = MakeOrGeometry(rc);
          break;
        case NodeShapeStyle.SummingJunction:
          g = MakeSummingJunction(rc);
          break;
        case NodeShapeStyle.Rectangle:
        case NodeShapeStyle.Process:
          g = MakeRectangleGeometry(rc);
          break;
        case NodeShapeStyle.PredefinedProcess:
          g = MakePredefinedProcess(rc);  // alone in its piece of code, cannot be grouped with other draw geometries
          break;
        case NodeShapeStyle.InternalStorage:
          g = MakeInternalStorage(rc);  // alone in its piece of code, cannot be grouped with other draw geometries
          break;
        case NodeShapeStyle.RoundRect:
        case NodeShapeStyle.AlternateProcess:
          g = MakeRoundRectGeometry(rc);
          break;
        case NodeShapeStyle.Triangle:
        case NodeShapeStyle.Extract:
          g = MakeTriangleGeometry(rc);
          break;
        case NodeShapeStyle.TriangleRectangle:
          g = MakeTriangleRectangleGeometry(rc);
          break;
        case NodeShapeStyle.Merge:
          g = MakeMergeGeometry(rc);
          break;
        case NodeShapeStyle.Document:
          g = MakeDocumentGeometry(rc);
          break;
        case NodeShapeStyle.MultiDocument:
          g = MakeMultiDocumentGeometry(rc);
          break;
        case NodeShapeStyle.OrGate:
          g = MakeOrGateGeometry(rc);
          break;
        case NodeShapeStyle.PunchedTape:
          g = MakePunchedTapeGeometry(rc);
          break;
        case NodeShapeStyle.Transport:
          g = MakeTransportGeometry(rc);
          break;
        case NodeShapeStyle.Delay:
          g = MakeDelayGeometry(rc);
          break;
        case NodeShapeStyle.Termination:
          g = MakeTerminationGeometry(rc);
          break;
        case NodeShapeStyle.Display:
          g = MakeDisplayGeometry(rc);
          break;
        case NodeShapeStyle.StoredData:
          g = MakeStoredDataGeometry(rc);
          break;
        case NodeShapeStyle.MagneticDisk:
          g = MakeMagneticDiskGeometry(rc);
          break;
        case NodeShapeStyle.DirectAccessStorage:
          g = MakeDirectAccessStorageGeometry(rc);
          break;
        case NodeShapeStyle.Sort:
          g = MakeSortGeometry(rc);
          break;
        // geometries that can be grouped with others polygonal geometries
        default:
          // Each remaining style, such as Decision, Hexagon, Data or Card, becomes a closed
          // polygon from GetPolyPoint's point list; a style with no entry there gets null points.
          g = MakeOtherPolygonalGeometry(style, rc);
          break;
      }
      return g;
    }
  }
}
