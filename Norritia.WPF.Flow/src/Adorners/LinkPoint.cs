/*
 * Holds a point on a link together with that link and the index of its segment. The link and the
 * segment are fixed when the object is built, while Point can still be changed.
 */
using Norritia.WPF.Flow;
namespace Adorners {
	internal class LinkPoint {
		private Norritia.WPF.Flow.Link link;
		private int segment;
		private System.Windows.Point point;
		internal LinkPoint(Norritia.WPF.Flow.Link link, int segment, System.Windows.Point point) {
			Link = link;
			Segment = segment;
			Point = point;
		}
		internal Norritia.WPF.Flow.Link Link {
			get {
				return link;
			}
			private set {
				link = value;
			}
		}
		internal int Segment {
			get {
				return segment;
			}
			private set {
				segment = value;
			}
		}
		internal System.Windows.Point Point {
			get {
				return point;
			}
			set {
				point = value;
			}
		}
	}
}
