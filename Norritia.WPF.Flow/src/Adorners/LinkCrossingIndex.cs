/*
 * Defines the data used to find where links cross. A LinkSegment is one stretch of a link, with
 * the link and its number along the link's points. A CrossingPoint is a point with either one
 * segment, as a vertex or a single crossing, or two segments, as a pair. The comparer sorts
 * crossing points left to right, then top to bottom. Two entries at the same point that each have
 * one segment are then ordered by the Y of each segment's other end. The ToString methods build
 * text descriptions from the points, the segments and the end items' text.
 */
using System;
using Norritia.WPF.Flow;
namespace Adorners {
	internal class LinkCrossingIndex {
		private ComparableList crossings;
		private LinkSegmentList segments;
		internal LinkCrossingIndex() {
			segments = new LinkSegmentList();
		}
		private class CrossingPoint {
			private CrossingKind kind;
			private System.Windows.Point point;
			private LinkSegment segment;
			private LinkSegment segment1;
			private LinkSegment segment2;
			/// <summary>
			/// isVertex chooses between Vertex and Single; Segment1 and Segment2 stay null.
			/// </summary>
			internal CrossingPoint(LinkSegment segment, System.Windows.Point point, bool isVertex) {
				Segment = segment;
				Point = point;
				kind = isVertex ? CrossingKind.Vertex : CrossingKind.Single;
			}
			/// <summary>
			/// A pair leaves Segment null, so IsVertex and IsSingle are both false for it.
			/// </summary>
			internal CrossingPoint(LinkSegment segment1, LinkSegment segment2, System.Windows.Point point) {
				Segment1 = segment1;
				Segment2 = segment2;
				Point = point;
				kind = CrossingKind.Pair;
			}
			internal System.Windows.Point Point {
				get {
					return point;
				}
				private set {
					point = value;
				}
			}
			internal LinkSegment Segment {
				get {
					return segment;
				}
				private set {
					segment = value;
				}
			}
			internal LinkSegment Segment1 {
				get {
					return segment1;
				}
				private set {
					segment1 = value;
				}
			}
			internal LinkSegment Segment2 {
				get {
					return segment2;
				}
				private set {
					segment2 = value;
				}
			}
			public override string ToString() {
				// The coordinates are truncated to integers, so (12.7, 3.2) is written as 12 and
				// 3.
				string coordinates = ((int)Point.X).ToString() + EmbeddedResources.GetString(1828) + ((int)Point.Y).ToString();
				string result;
				// The kind decides which segment fields are written: one segment for a vertex or a
				// single crossing, both for a pair.
				if(IsVertex()) {
					result = EmbeddedResources.GetString(1831) + coordinates + EmbeddedResources.GetString(960) + Segment.ToString();
				}
				else if(IsSingle()) {
					result = EmbeddedResources.GetString(1836) + coordinates + EmbeddedResources.GetString(960) + Segment.ToString();
				}
				else {
					result = EmbeddedResources.GetString(1841) + coordinates + EmbeddedResources.GetString(960) + Segment1.ToString() + EmbeddedResources.GetString(960) + Segment2.ToString();
				}
				return result;
			}
			internal bool IsVertex() {
				return kind == CrossingKind.Vertex;
			}
			internal bool IsSingle() {
				return kind == CrossingKind.Single;
			}
			/// <summary>
			/// The end of Segment that is not Point; used by the comparer, so it is read only for
			/// entries that have a single segment.
			/// </summary>
			internal System.Windows.Point GetOtherPoint() {
				// This is exact equality on doubles; a Point that matches neither end yields
				// StartPoint. For a segment (0,0) to (10,0) with Point (0,0), the result is
				// (10,0).
				if(Segment.StartPoint == Point) {
					return Segment.EndPoint;
				}
				return Segment.StartPoint;
			}
			internal enum CrossingKind : int {
				Vertex = 0,
				Single = 1,
				Pair = 2,
			}
		}
		private class LinkSegment {
			private Norritia.WPF.Flow.Link link;
			private int number;
			private System.Windows.Point startPoint;
			private System.Windows.Point endPoint;
			internal LinkSegment(Norritia.WPF.Flow.Link link, int number, System.Windows.Point startPoint, System.Windows.Point endPoint) {
				Link = link;
				Number = number;
				StartPoint = startPoint;
				EndPoint = endPoint;
			}
			internal Norritia.WPF.Flow.Link Link {
				get {
					return link;
				}
				private set {
					link = value;
				}
			}
			internal int Number {
				get {
					return number;
				}
				private set {
					number = value;
				}
			}
			internal System.Windows.Point StartPoint {
				get {
					return startPoint;
				}
				set {
					startPoint = value;
				}
			}
			internal System.Windows.Point EndPoint {
				get {
					return endPoint;
				}
				set {
					endPoint = value;
				}
			}
			public override string ToString() {
				string result = Link.Org.Text + EmbeddedResources.GetString(1588) + Link.Dst.Text;
				// The segment number is added only when the link has more than two points, that
				// is, more than one segment.
				if(Link.Points.Count > 2) {
					result = result + EmbeddedResources.GetString(1588) + Number.ToString();
				}
				return result;
			}
		}
		private class LinkSegmentList {
			private System.Collections.Generic.List<LinkSegment> segments;
			internal LinkSegmentList() {
				segments = new System.Collections.Generic.List<LinkSegment>();
			}
			public override string ToString() {
				string result = EmbeddedResources.GetString(1846);
				foreach(LinkSegment segment in segments) {
					result = result + EmbeddedResources.GetString(716) + segment.ToString() + EmbeddedResources.GetString(1855);
				}
				return result;
			}
		}
		private class CrossingPointComparer : System.Collections.Generic.Comparer<object> {
			public CrossingPointComparer() {
			}
			public override int Compare(object o1, object o2) {
				// The objects are cast with as, so an argument of another type becomes null here.
				CrossingPoint first = o1 as CrossingPoint;
				CrossingPoint second = o2 as CrossingPoint;
				System.Windows.Point p1 = first.Point;
				System.Windows.Point p2 = second.Point;
				// X is compared first and Y only breaks ties.
				if(p1.X < p2.X) {
					return -1;
				}
				if(p1.X > p2.X) {
					return 1;
				}
				if(p1.Y < p2.Y) {
					return -1;
				}
				if(p1.Y > p2.Y) {
					return 1;
				}
				// The tie-break runs only when both entries carry a single segment; other equal
				// points compare as 0. With both entries at (5,5) and other ends (5,0) and (5,9),
				// the first sorts before the second.
				if(first.Segment != null) {
					if(second.Segment != null) {
						System.Windows.Point d1 = first.GetOtherPoint();
						System.Windows.Point d2 = second.GetOtherPoint();
						if(d1.Y < d2.Y) {
							return -1;
						}
						if(d1.Y > d2.Y) {
							return 1;
						}
						return 0;
					}
				}
				return 0;
			}
		}
	}
}
