/*
 * Shows drag handles for a link on the adorner's own canvas and turns thumb drags into stretches
 * of the link. For each drag, the start, delta and completed handlers set or clear the diagram's
 * IsStretching flag. When GridSnap is on they snap the handle point to the grid, and they pass the
 * point on to BeginStretch, Stretch or EndStretch. When AutoScrollManager.TryStart takes a delta,
 * timer ticks stretch the link instead, from startPoint, which the drag handlers and the ticks
 * share.
 */
using System;
using Norritia.WPF.Flow;
namespace Adorners {
	internal partial class LinkAdorner : System.Windows.Documents.Adorner {
		private HandleKind handleKind;
		private int handleIndex;
		private Norritia.WPF.Flow.AddFlow addFlow;
		private System.Windows.Controls.Canvas canvas;
		private System.Windows.Media.VisualCollection visuals;
		private Norritia.WPF.Flow.Link link;
		private System.Collections.Generic.List<System.Windows.Controls.Primitives.Thumb> thumbs;
		private bool hasMoved;
		private System.Windows.Point startPoint;
		private System.Windows.Shapes.Line line1;
		private System.Windows.Shapes.Line line2;
		private enum HandleKind : int {
			Left = 0,
			Top = 1,
			Right = 2,
			Bottom = 3,
			TopLeft = 4,
			BottomRight = 5,
		}
		internal LinkAdorner(Norritia.WPF.Flow.AddFlow owner, Norritia.WPF.Flow.Link adornedLink) : base(owner) {
			addFlow = owner;
			canvas = new System.Windows.Controls.Canvas();
			visuals = new System.Windows.Media.VisualCollection(this);
			visuals.Add(canvas);
			link = adornedLink;
			CreateHandles(addFlow);
			this.Unloaded += new System.Windows.RoutedEventHandler(LinkAdorner_Unloaded);
		}
		protected override int VisualChildrenCount {
			get {
				return visuals.Count;
			}
		}
		protected override System.Windows.Media.Visual GetVisualChild(int index) {
			return visuals[index];
		}
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize) {
			// The canvas is arranged over the adorner's whole final size, so the handles use the
			// same coordinates as the adorned control.
			canvas.Arrange(new System.Windows.Rect(finalSize));
			return finalSize;
		}
		/// <summary>
		/// The handlers are detached once the adorner leaves the tree, so the thumbs no longer call
		/// back into it.
		/// </summary>
		private void LinkAdorner_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
			if(thumbs != null) {
				foreach(System.Windows.Controls.Primitives.Thumb thumb in thumbs) {
					thumb.DragStarted -= new System.Windows.Controls.Primitives.DragStartedEventHandler(HandleBeginStretch);
					thumb.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(HandleStretch);
					thumb.DragCompleted -= new System.Windows.Controls.Primitives.DragCompletedEventHandler(HandleEndStretch);
				}
			}
		}
		private void HandleBeginStretch(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs args) {
			addFlow.IsStretching = true;
			System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
			System.Windows.Point p = GetHandlePoint(thumb);
			if(addFlow.GridSnap) {
				p = addFlow.SnapToGrid(p);
			}
			// The snapped start point is stored here; later deltas and timer ticks measure from
			// it.
			startPoint = p;
			BeginStretch(addFlow, thumb);
		}
		private void HandleStretch(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs args) {
			System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
			System.Windows.Point p = GetHandlePoint(thumb);
			// The drag delta is added to the handle's current point rather than to the start
			// point.
			p.X = p.X + args.HorizontalChange;
			p.Y = p.Y + args.VerticalChange;
			if(addFlow.GridSnap) {
				p = addFlow.SnapToGrid(p);
			}
			// If auto-scroll starts, this delta is not stretched directly, and the timer ticks
			// move the link instead.
			if(!addFlow.AutoScrollManager.TryStart(addFlow, new System.EventHandler(TimerScrollOnTick))) {
				Stretch(addFlow, p);
			}
			// startPoint is updated even when scrolling took over, so the next tick offsets from
			// the latest drag point.
			startPoint = p;
		}
		private void HandleEndStretch(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs args) {
			addFlow.IsStretching = false;
			System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
			EndStretch(addFlow, thumb);
		}
		private void TimerScrollOnTick(object sender, System.EventArgs args) {
			// When the drag has ended, IsStretching is false, and the tick stops the timer instead
			// of stretching.
			if(addFlow.IsStretching) {
				System.Windows.Point p = addFlow.AutoScrollManager.ScrollStep(addFlow, true);
				// Moves from the last drag point by the total scroll offset; a last point of
				// (100, 50) with offset (20, 0) stretches to (120, 50).
				System.Windows.Point q = new System.Windows.Point(startPoint.X + p.X, startPoint.Y + p.Y);
				Stretch(addFlow, q);
				return;
			}
			addFlow.AutoScrollManager.Stop();
		}
	}
}
