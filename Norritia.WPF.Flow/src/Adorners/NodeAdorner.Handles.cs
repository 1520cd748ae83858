using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace Adorners
{
	internal partial class NodeAdorner
	{
		/// <summary>
		/// Smallest width and height that sizing leaves to an item.
		/// </summary>
		private const double MinItemSize = 1.0;

		/// <summary>
		/// Distance between the top of the item and the rotate handle, in screen pixels.
		/// </summary>
		private const double RotateHandleDistance = 20.0;

		/// <summary>
		/// True when BeginItemsSizing or BeginRotateNode opened the undo action, so only that call's
		/// end closes it.
		/// </summary>
		private bool actionOpened;

		/// <summary>
		/// Builds the eight resize thumbs in ResizeHandle order, then the rotate thumb, wires the
		/// handlers that the Unloaded handler detaches and places them with UpdateHandles.
		/// </summary>
		private void CreateHandles(AddFlow addFlow)
		{
			Cursor[] cursors = new Cursor[]
			{
				Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE,
				Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE
			};
			this.resizeHandles = new List<Thumb>();
			for (int i = 0; i < cursors.Length; i++)
			{
				Thumb thumb = new Thumb();
				thumb.Cursor = cursors[i];
				thumb.DragStarted += new DragStartedEventHandler(this.ResizeHandleBeginDrag);
				thumb.DragDelta += new DragDeltaEventHandler(this.ResizeHandleDrag);
				thumb.DragCompleted += new DragCompletedEventHandler(this.ResizeHandleEndDrag);
				this.resizeHandles.Add(thumb);
				this.canvas.Children.Add(thumb);
			}
			this.rotateHandle = new Thumb();
			this.rotateHandle.Cursor = Cursors.Hand;
			this.rotateHandle.DragStarted += new DragStartedEventHandler(this.RotateHandleBeginDrag);
			this.rotateHandle.DragDelta += new DragDeltaEventHandler(this.RotateHandleDrag);
			this.rotateHandle.DragCompleted += new DragCompletedEventHandler(this.RotateHandleEndDrag);
			this.canvas.Children.Add(this.rotateHandle);
			this.handlesCreated = true;
			this.UpdateHandles(addFlow);
		}

		/// <summary>
		/// Position of the handle on the unrotated item bounds, in diagram coordinates. The canvas
		/// is scaled by Zoom, so drag deltas are in the same units. For example, the right handle of
		/// (10, 20, 100, 50) is (110, 45).
		/// </summary>
		private Point GetStartSizingPointPosition(Thumb thumb)
		{
			Rect bounds = this.ContentItem.Bounds;
			double centerX = bounds.Left + bounds.Width / 2;
			double centerY = bounds.Top + bounds.Height / 2;
			switch ((ResizeHandle)this.resizeHandles.IndexOf(thumb))
			{
				case ResizeHandle.HandleTopLeft:
					return bounds.TopLeft;
				case ResizeHandle.HandleTop:
					return new Point(centerX, bounds.Top);
				case ResizeHandle.HandleTopRight:
					return bounds.TopRight;
				case ResizeHandle.HandleRight:
					return new Point(bounds.Right, centerY);
				case ResizeHandle.HandleBottomRight:
					return bounds.BottomRight;
				case ResizeHandle.HandleBottom:
					return new Point(centerX, bounds.Bottom);
				case ResizeHandle.HandleBottomLeft:
					return bounds.BottomLeft;
				default:
					return new Point(bounds.Left, centerY);
			}
		}

		/// <summary>
		/// Saves the bounds of every selected item in StartBounds, since each sizing step is
		/// computed from them, and opens one ItemLayout action for the whole drag unless one is
		/// already open.
		/// </summary>
		private void BeginItemsSizing(AddFlow addFlow, Point point)
		{
			this.startPoint = point;
			foreach (Item item in addFlow.SelectedItems)
			{
				ContentItem contentItem = item as ContentItem;
				if (contentItem != null)
				{
					contentItem.StartBounds = contentItem.Bounds;
				}
			}
			this.OpenAction(addFlow, Norritia.WPF.Flow.Action.ItemLayout);
		}

		/// <summary>
		/// The dragged handle sets the moved edges of the adorned item from point; the other
		/// edges keep their start value. Every selected item gets the same edge changes from its
		/// own StartBounds, on the axes it can size. Location and Size record the layout tasks.
		/// SelectedItemsLayouting is raised with the items already at their new bounds; a cancel
		/// puts them back where this step found them.
		/// </summary>
		private void SizeItems(AddFlow addFlow, Point point, ResizeHandle handle)
		{
			if (this.ContentItem == null)
			{
				return;
			}
			Rect start = this.ContentItem.StartBounds;
			double left = start.Left;
			double top = start.Top;
			double right = start.Right;
			double bottom = start.Bottom;
			if (handle == ResizeHandle.HandleTopLeft || handle == ResizeHandle.HandleLeft || handle == ResizeHandle.HandleBottomLeft)
			{
				left = point.X;
			}
			if (handle == ResizeHandle.HandleTopRight || handle == ResizeHandle.HandleRight || handle == ResizeHandle.HandleBottomRight)
			{
				right = point.X;
			}
			if (handle == ResizeHandle.HandleTopLeft || handle == ResizeHandle.HandleTop || handle == ResizeHandle.HandleTopRight)
			{
				top = point.Y;
			}
			if (handle == ResizeHandle.HandleBottomLeft || handle == ResizeHandle.HandleBottom || handle == ResizeHandle.HandleBottomRight)
			{
				bottom = point.Y;
			}
			double deltaLeft = left - start.Left;
			double deltaTop = top - start.Top;
			double deltaRight = right - start.Right;
			double deltaBottom = bottom - start.Bottom;
			List<ContentItem> items = new List<ContentItem>();
			List<Rect> previousBounds = new List<Rect>();
			foreach (Item item in addFlow.SelectedItems.ToArray())
			{
				ContentItem contentItem = item as ContentItem;
				if (contentItem == null)
				{
					continue;
				}
				Rect bounds = contentItem.StartBounds;
				double l = bounds.Left;
				double t = bounds.Top;
				double r = bounds.Right;
				double b = bounds.Bottom;
				if (contentItem.IsXSizeable)
				{
					l += deltaLeft;
					r += deltaRight;
				}
				if (contentItem.IsYSizeable)
				{
					t += deltaTop;
					b += deltaBottom;
				}
				// An edge dragged past the opposite one stops at the minimum size, and nothing goes
				// left of or above the graph origin, where Location throws.
				if (r - l < MinItemSize)
				{
					if (deltaLeft != 0.0)
					{
						l = r - MinItemSize;
					}
					else
					{
						r = l + MinItemSize;
					}
				}
				if (b - t < MinItemSize)
				{
					if (deltaTop != 0.0)
					{
						t = b - MinItemSize;
					}
					else
					{
						b = t + MinItemSize;
					}
				}
				l = Math.Max(0.0, l);
				t = Math.Max(0.0, t);
				r = Math.Max(l + MinItemSize, r);
				b = Math.Max(t + MinItemSize, b);
				items.Add(contentItem);
				previousBounds.Add(contentItem.Bounds);
				contentItem.Location = new Point(l, t);
				contentItem.Size = new Size(r - l, b - t);
			}
			SelectedItemsLayoutingEventArgs args = new SelectedItemsLayoutingEventArgs();
			addFlow.RaiseSelectedItemsLayouting(args);
			if (args.Cancel.Cancel)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].Location = previousBounds[i].Location;
					items[i].Size = previousBounds[i].Size;
				}
			}
		}

		private void EndItemsSizing(AddFlow addFlow)
		{
			this.CloseAction(addFlow);
			this.UpdateHandles(addFlow);
		}

		/// <summary>
		/// Opens one NodeRotate action for the whole drag; lastPoint already holds the pointer, in
		/// canvas (diagram) coordinates.
		/// </summary>
		private void BeginRotateNode(AddFlow addFlow)
		{
			this.startPoint = this.lastPoint;
			this.OpenAction(addFlow, Norritia.WPF.Flow.Action.NodeRotate);
		}

		/// <summary>
		/// Turns every selected rotatable item by the angle that the pointer swept about the
		/// adorned item's centre since the previous step (kept in startPoint, because the caller
		/// has already set lastPoint to point). SelectedItemsRotating is raised first and can
		/// cancel the step.
		/// </summary>
		private void RotateNodeBy(AddFlow addFlow, Point point)
		{
			if (this.ContentItem == null)
			{
				return;
			}
			Point center = BorderPointExtractor.GetCenter(this.ContentItem.Bounds);
			double previousAngle = Math.Atan2(this.startPoint.Y - center.Y, this.startPoint.X - center.X);
			double angle = Math.Atan2(point.Y - center.Y, point.X - center.X);
			double delta = (angle - previousAngle) * 180.0 / Math.PI;
			this.startPoint = point;
			if (delta == 0.0)
			{
				return;
			}
			SelectedItemsRotatingEventArgs args = new SelectedItemsRotatingEventArgs();
			addFlow.RaiseSelectedItemsRotating(args);
			if (args.Cancel.Cancel)
			{
				return;
			}
			foreach (Item item in addFlow.SelectedItems.ToArray())
			{
				ContentItem contentItem = item as ContentItem;
				if (contentItem != null && contentItem.IsRotatable)
				{
					// Kept in [0, 360): 350 turned by 20 gives 10.
					double rotationAngle = (contentItem.RotationAngle + delta) % 360.0;
					if (rotationAngle < 0.0)
					{
						rotationAngle += 360.0;
					}
					contentItem.RotationAngle = rotationAngle;
				}
			}
		}

		private void EndRotateNode(AddFlow addFlow)
		{
			this.CloseAction(addFlow);
			this.UpdateHandles(addFlow);
		}

		/// <summary>
		/// TaskManager.BeginAction takes no negative code and the codes opened here are negative,
		/// so the action is opened as an internal one; AddToLastAction then marks it open, so the
		/// Begin/EndInternalAction pairs of Location and RotationAngle leave it open until
		/// EndAction. Nothing is opened when an action is already open.
		/// </summary>
		private void OpenAction(AddFlow addFlow, Norritia.WPF.Flow.Action code)
		{
			TaskManager taskManager = addFlow.TaskManager;
			this.actionOpened = false;
			if (!taskManager.HasOpenAction())
			{
				taskManager.BeginInternalAction(code);
				taskManager.AddToLastAction();
				this.actionOpened = true;
			}
		}

		private void CloseAction(AddFlow addFlow)
		{
			if (this.actionOpened)
			{
				this.actionOpened = false;
				addFlow.TaskManager.EndAction();
				addFlow.TaskManager.EndInternalAction();
			}
		}

		/// <summary>
		/// Places the handles on the item, in diagram coordinates. The adorner is scaled with the
		/// control, so the handles are divided by Zoom to keep their screen size; they turn with
		/// the item about its centre.
		/// </summary>
		internal void UpdateHandles(AddFlow addFlow)
		{
			if (!this.handlesCreated || this.ContentItem == null || addFlow == null)
			{
				return;
			}
			double zoom = addFlow.Zoom > 0 ? addFlow.Zoom : 1.0;
			Rect bounds = this.ContentItem.Bounds;
			Point center = BorderPointExtractor.GetCenter(bounds);
			double rotationAngle = this.ContentItem.RotationAngle;
			double size = (2 * HandleInset + 1) / zoom;
			Visibility sizeVisibility = addFlow.CanSizeItems ? Visibility.Visible : Visibility.Hidden;
			foreach (Thumb thumb in this.resizeHandles)
			{
				Point point = BorderPointExtractor.RotatePoint(this.GetStartSizingPointPosition(thumb), center, rotationAngle);
				thumb.Width = size;
				thumb.Height = size;
				thumb.Visibility = sizeVisibility;
				Canvas.SetLeft(thumb, point.X - size / 2);
				Canvas.SetTop(thumb, point.Y - size / 2);
			}
			Point rotatePoint = BorderPointExtractor.RotatePoint(new Point(center.X, bounds.Top - RotateHandleDistance / zoom), center, rotationAngle);
			this.rotateHandle.Width = size;
			this.rotateHandle.Height = size;
			this.rotateHandle.Visibility = (addFlow.CanRotateNode && this.ContentItem.IsRotatable) ? Visibility.Visible : Visibility.Hidden;
			Canvas.SetLeft(this.rotateHandle, rotatePoint.X - size / 2);
			Canvas.SetTop(this.rotateHandle, rotatePoint.Y - size / 2);
		}

		/// <summary>
		/// Shows the adorner; ContentItem.ShowAdorner calls it.
		/// </summary>
		internal void Show()
		{
			this.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Hides the adorner; ContentItem.HideAdorner calls it.
		/// </summary>
		internal void Hide()
		{
			this.Visibility = Visibility.Hidden;
		}
	}
}
