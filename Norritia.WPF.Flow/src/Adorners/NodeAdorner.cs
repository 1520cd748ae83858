/*
 * Draws the resize and rotate handles for a selected content item on the AddFlow adorner layer and
 * turns thumb drags into sizing and rotation calls on the partial class's Begin, Size, Rotate and
 * End methods. Each drag runs in three steps: begin, delta and end. Every step checks the same
 * gates: the item is present and selected, an AddFlow is set, and sizing or rotating is allowed.
 * During resizing, auto-scroll can take over from the drag deltas. The timer tick then keeps
 * sizing from the last recorded point and the handle that was dragged last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using Norritia.WPF.Flow;

namespace Adorners
{
	internal partial class NodeAdorner : Adorner
	{
		private const int HandleInset = 3;

		private AddFlow addFlow;

		/// <summary>
		/// Holds the last sizing point after snapping during a resize, or the last pointer position
		/// on the canvas during a rotation. The auto-scroll tick uses it as its base point.
		/// </summary>
		private Point lastPoint;

		private Point startPoint;

		private Canvas canvas;

		private VisualCollection visuals;

		/// <summary>
		/// A handle's position in this list is cast to ResizeHandle, so the list order must match
		/// the enum values 0 to 7.
		/// </summary>
		private List<Thumb> resizeHandles;

		private Thumb rotateHandle;

		/// <summary>
		/// Holds the thumb that was dragged last, so the scroll tick knows which handle to size
		/// with; it is set on every delta, even one that the later checks reject.
		/// </summary>
		private Thumb activeResizeHandle;

		private bool handlesCreated;

		private ContentItem contentItem;

		/// <summary>
		/// ContentItem is assigned before CreateHandles runs, and the Unloaded handler later
		/// detaches the thumb events that the handles attach.
		/// </summary>
		internal NodeAdorner(AddFlow addFlow, ContentItem item) : base(addFlow)
		{
			this.addFlow = addFlow;
			this.canvas = new Canvas();
			this.visuals = new VisualCollection(this);
			this.visuals.Add(this.canvas);
			this.ContentItem = item;
			this.CreateHandles(this.addFlow);
			this.Unloaded += new RoutedEventHandler(this.NodeAdorner_Unloaded);
		}

		internal ContentItem ContentItem
		{
			get
			{
				return this.contentItem;
			}
			set
			{
				this.contentItem = value;
			}
		}

		protected override int VisualChildrenCount
		{
			get
			{
				return this.visuals.Count;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			return this.visuals[index];
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			this.canvas.Arrange(new Rect(finalSize));
			return finalSize;
		}

		/// <summary>
		/// Both handle fields are null-checked, because the adorner can unload before any handles
		/// exist.
		/// </summary>
		private void NodeAdorner_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.resizeHandles != null)
			{
				foreach (Thumb current in this.resizeHandles)
				{
					current.DragStarted -= new DragStartedEventHandler(this.ResizeHandleBeginDrag);
					current.DragDelta -= new DragDeltaEventHandler(this.ResizeHandleDrag);
					current.DragCompleted -= new DragCompletedEventHandler(this.ResizeHandleEndDrag);
				}
			}
			if (this.rotateHandle != null)
			{
				this.rotateHandle.DragStarted -= new DragStartedEventHandler(this.RotateHandleBeginDrag);
				this.rotateHandle.DragDelta -= new DragDeltaEventHandler(this.RotateHandleDrag);
				this.rotateHandle.DragCompleted -= new DragCompletedEventHandler(this.RotateHandleEndDrag);
			}
		}

		private void ResizeHandleBeginDrag(object sender, DragStartedEventArgs e)
		{
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanSizeItems)
						{
							this.addFlow.IsResizing = true;
							// An open in-place edit is ended with EndInPlaceEdit before resizing starts;
							// rotation begins the same way.
							if (this.addFlow.InPlaceEditor != null)
							{
								this.addFlow.EndInPlaceEdit();
							}
							Thumb thumb = sender as Thumb;
							// The sizing point is worked out from the grabbed thumb, so
							// BeginItemsSizing starts from the handle's position and not from the
							// pointer.
							Point startSizingPointPosition = this.GetStartSizingPointPosition(thumb);
							this.BeginItemsSizing(this.addFlow, startSizingPointPosition);
						}
					}
				}
			}
		}

		private void ResizeHandleDrag(object sender, DragDeltaEventArgs e)
		{
			Thumb thumb = this.activeResizeHandle = (sender as Thumb);
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanSizeItems)
						{
							Point startSizingPointPosition = this.GetStartSizingPointPosition(thumb);
							double horizontalChange = e.HorizontalChange;
							double verticalChange = e.VerticalChange;
							if (this.ContentItem != null)
							{
								double rotationAngle = this.ContentItem.RotationAngle;
								// On a rotated item the screen-space delta is passed through UnrotateDelta
								// with the angle before it is applied, so the handle follows the
								// pointer.
								if (rotationAngle != 0.0)
								{
									Point point = BorderPointExtractor.UnrotateDelta(horizontalChange, verticalChange, rotationAngle);
									horizontalChange = point.X;
									verticalChange = point.Y;
								}
							}
							// The thumb's start point is moved by the total drag delta, for
							// example start (100, 50) with a delta of (4, -2) gives (104, 48)
							// before grid snapping.
							startSizingPointPosition.X += horizontalChange;
							startSizingPointPosition.Y += verticalChange;
							if (this.addFlow.GridSnap)
							{
								startSizingPointPosition = this.addFlow.SnapToGrid(startSizingPointPosition);
							}
							// While TryStart reports auto-scrolling, the timer tick does the resizing
							// and this call skips it.
							if (!this.addFlow.AutoScrollManager.TryStart(this.addFlow, new EventHandler(this.TimerScrollOnTick)))
							{
								// The thumb's index picks the handle kind; for example, index 4 is
								// HandleBottomRight.
								this.SizeItems(this.addFlow, startSizingPointPosition, (ResizeHandle)this.resizeHandles.IndexOf(thumb));
							}
							this.lastPoint = startSizingPointPosition;
						}
					}
				}
			}
		}

		private void ResizeHandleEndDrag(object sender, DragCompletedEventArgs e)
		{
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanSizeItems)
						{
							this.EndItemsSizing(this.addFlow);
							this.addFlow.IsResizing = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// While a resize is running, each tick adds the offset from ScrollStep to lastPoint and
		/// sizes to that point, leaving lastPoint unchanged; once resizing has ended, the tick
		/// stops auto-scrolling.
		/// </summary>
		private void TimerScrollOnTick(object sender, EventArgs args)
		{
			if (this.addFlow.IsResizing)
			{
				Point point = this.addFlow.AutoScrollManager.ScrollStep(this.addFlow, true);
				Point point2 = new Point(this.lastPoint.X + point.X, this.lastPoint.Y + point.Y);
				this.SizeItems(this.addFlow, point2, (ResizeHandle)this.resizeHandles.IndexOf(this.activeResizeHandle));
				return;
			}
			this.addFlow.AutoScrollManager.Stop();
		}

		private void RotateHandleBeginDrag(object sender, DragStartedEventArgs e)
		{
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanRotateNode)
						{
							this.addFlow.IsRotating = true;
							if (this.addFlow.InPlaceEditor != null)
							{
								this.addFlow.EndInPlaceEdit();
							}
							// Rotation uses the absolute pointer position on the canvas and not
							// the thumb's drag deltas.
							this.lastPoint = Mouse.GetPosition(this.canvas);
							this.BeginRotateNode(this.addFlow);
						}
					}
				}
			}
		}

		private void RotateHandleDrag(object sender, DragDeltaEventArgs e)
		{
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanRotateNode)
						{
							Point point = Mouse.GetPosition(this.canvas);
							this.lastPoint = point;
							this.RotateNodeBy(this.addFlow, point);
						}
					}
				}
			}
		}

		private void RotateHandleEndDrag(object sender, DragCompletedEventArgs e)
		{
			if (!(this.ContentItem == null))
			{
				if (this.ContentItem.IsSelected)
				{
					if (!(this.addFlow == null))
					{
						if (this.addFlow.CanRotateNode)
						{
							// IsRotating is cleared before EndRotateNode runs, which is the
							// reverse of the resize end, where EndItemsSizing runs before
							// IsResizing is cleared.
							this.addFlow.IsRotating = false;
							this.EndRotateNode(this.addFlow);
						}
					}
				}
			}
		}

		private enum ResizeHandle
		{
			HandleTopLeft = 0,
			HandleTop = 1,
			HandleTopRight = 2,
			HandleRight = 3,
			HandleBottomRight = 4,
			HandleBottom = 5,
			HandleBottomLeft = 6,
			HandleLeft = 7
		}
	}
}
