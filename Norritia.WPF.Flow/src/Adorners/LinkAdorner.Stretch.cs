using System;
using Norritia.WPF.Flow;
namespace Adorners {
	internal partial class LinkAdorner {
		/// <summary>
		/// Half the handle size, in screen pixels.
		/// </summary>
		private const double HandleInset = 3d;
		/// <summary>
		/// Created by BeginStretch, before any point changes, so it holds the points from before
		/// the stretch.
		/// </summary>
		private LinkStretchTask stretchTask;
		/// <summary>
		/// Where the dragged handle is now, in diagram coordinates; the link takes it on EndStretch.
		/// </summary>
		private System.Windows.Point stretchPoint;
		private bool actionOpened;
		/// <summary>
		/// One thumb per link point, in point order, placed by UpdateHandles.
		/// </summary>
		private void CreateHandles(Norritia.WPF.Flow.AddFlow addFlow) {
			thumbs = new System.Collections.Generic.List<System.Windows.Controls.Primitives.Thumb>();
			for(int i = 0; i < link.Points.Count; i++) {
				System.Windows.Controls.Primitives.Thumb thumb = new System.Windows.Controls.Primitives.Thumb();
				thumb.Cursor = System.Windows.Input.Cursors.SizeAll;
				thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(HandleBeginStretch);
				thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(HandleStretch);
				thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(HandleEndStretch);
				thumbs.Add(thumb);
				canvas.Children.Add(thumb);
			}
			UpdateHandles(addFlow);
		}
		/// <summary>
		/// The link point that the thumb stands for, in diagram coordinates. The link keeps its
		/// points during a drag, so drag deltas add up from this point.
		/// </summary>
		private System.Windows.Point GetHandlePoint(System.Windows.Controls.Primitives.Thumb thumb) {
			return link.Points[thumbs.IndexOf(thumb)];
		}
		/// <summary>
		/// The first point is the origin end (TopLeft), the last one the destination end
		/// (BottomRight) and any other an inner point (Left). The stretch task is created here,
		/// and one LinkStretch action is opened for the drag. Dashed lines from the neighbouring
		/// points preview the new shape. A cancelled SelectedLinkStretching ends the drag at once.
		/// </summary>
		private void BeginStretch(Norritia.WPF.Flow.AddFlow addFlow, System.Windows.Controls.Primitives.Thumb thumb) {
			handleIndex = thumbs.IndexOf(thumb);
			if(handleIndex == 0) {
				handleKind = HandleKind.TopLeft;
			}
			else if(handleIndex == link.Points.Count - 1) {
				handleKind = HandleKind.BottomRight;
			}
			else {
				handleKind = HandleKind.Left;
			}
			hasMoved = false;
			stretchPoint = link.Points[handleIndex];
			stretchTask = new LinkStretchTask(link);
			TaskManager taskManager = addFlow.TaskManager;
			actionOpened = false;
			// BeginAction takes no negative code, so the action is opened as an internal one and
			// marked open with AddToLastAction; the Org and Dst setters' own actions then join it.
			if(!taskManager.HasOpenAction()) {
				taskManager.BeginInternalAction(Norritia.WPF.Flow.Action.LinkStretch);
				taskManager.AddToLastAction();
				actionOpened = true;
			}
			double zoom = addFlow.Zoom > 0d ? addFlow.Zoom : 1d;
			line1 = new System.Windows.Shapes.Line();
			line2 = new System.Windows.Shapes.Line();
			foreach(System.Windows.Shapes.Line line in new System.Windows.Shapes.Line[] { line1, line2 }) {
				line.Stroke = System.Windows.Media.Brushes.Gray;
				line.StrokeThickness = 1d / zoom;
				line.StrokeDashArray = new System.Windows.Media.DoubleCollection(new double[] { 4d, 2d });
				line.IsHitTestVisible = false;
				line.Visibility = System.Windows.Visibility.Collapsed;
				canvas.Children.Add(line);
			}
			UpdatePreview();
			SelectedLinkStretchingEventArgs args = new SelectedLinkStretchingEventArgs(link);
			addFlow.RaiseSelectedLinkStretching(args);
			if(args.Cancel.Cancel) {
				// Raises DragCompleted, so EndStretch runs with nothing moved.
				thumb.CancelDrag();
			}
		}
		/// <summary>
		/// Moves the dragged point of the preview; the link itself changes on EndStretch. A dragged
		/// end shows the pins of the node under it, so that it can be dropped on one.
		/// </summary>
		private void Stretch(Norritia.WPF.Flow.AddFlow addFlow, System.Windows.Point p) {
			if(stretchTask == null) {
				return;
			}
			if(p != stretchPoint) {
				stretchPoint = p;
				hasMoved = true;
				UpdatePreview();
				Node node = handleKind == HandleKind.Left ? null : addFlow.GetNodeAt(p);
				if(node != null) {
					addFlow.ShowPinAdorner(node);
				}
			}
		}
		/// <summary>
		/// Applies the drag. An inner point takes the new position. An end is reconnected when it
		/// is dropped on another node, or on another pin of a node in pin mode, and that node may
		/// take the link; on a node in Anywhere mode it also takes the dropped point. Otherwise it
		/// stays where it was. The reconnection goes through Org/Dst
		/// and PinOrgIndex/PinDstIndex, whose setters record their tasks, after a cancellable
		/// OrgChanging/DstChanging. The stretch task is submitted last, so an undo first puts the
		/// old points back and then the old node. OrgChanged/DstChanged are raised once the action
		/// is closed.
		/// </summary>
		private void EndStretch(Norritia.WPF.Flow.AddFlow addFlow, System.Windows.Controls.Primitives.Thumb thumb) {
			if(line1 != null) {
				canvas.Children.Remove(line1);
				line1 = null;
			}
			if(line2 != null) {
				canvas.Children.Remove(line2);
				line2 = null;
			}
			if(stretchTask == null) {
				return;
			}
			bool changed = false;
			Node oldOrg = null;
			Node oldDst = null;
			if(hasMoved) {
				if(handleKind == HandleKind.TopLeft) {
					changed = ReconnectOrg(addFlow, stretchPoint, out oldOrg);
				}
				else if(handleKind == HandleKind.BottomRight) {
					changed = ReconnectDst(addFlow, stretchPoint, out oldDst);
				}
				else {
					link.Points[handleIndex] = stretchPoint;
					changed = true;
				}
				if(changed) {
					link.UpdateEnds();
					addFlow.NeedLayoutUpdate = true;
					link.Refresh();
					if(addFlow.TaskManager.IsRecording) {
						addFlow.TaskManager.SubmitTask(stretchTask);
					}
				}
			}
			stretchTask = null;
			hasMoved = false;
			if(actionOpened) {
				actionOpened = false;
				addFlow.TaskManager.EndAction();
				addFlow.TaskManager.EndInternalAction();
			}
			UpdateHandles(addFlow);
			if(oldOrg != null) {
				addFlow.RaiseOrgChanged(new OrgChangedEventArgs(link, oldOrg));
			}
			if(oldDst != null) {
				addFlow.RaiseDstChanged(new DstChangedEventArgs(link, oldDst));
			}
		}
		/// <summary>
		/// Returns true when the origin end changed; oldOrg is set only when the node changed.
		/// </summary>
		private bool ReconnectOrg(Norritia.WPF.Flow.AddFlow addFlow, System.Windows.Point p, out Node oldOrg) {
			oldOrg = null;
			Node node = addFlow.GetNodeAt(p);
			if(node == null) {
				return false;
			}
			int pinIndex = -1;
			if(node.OutConnectionMode == ConnectionMode.Pin) {
				Pin pin = node.GetOutPinAt(p);
				if(pin == null) {
					return false;
				}
				pinIndex = pin.Index;
			}
			// In Anywhere mode the end keeps the dropped point, so a drop on the same node moves it.
			bool anywhere = node.OutConnectionMode == ConnectionMode.Anywhere;
			if(node == link.Org && pinIndex == link.PinOrgIndex && !anywhere) {
				return false;
			}
			if(node != link.Org) {
				if(!node.IsOutLinkable) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.OutgoingLinkError);
					}
					return false;
				}
				if(node == link.Dst && !addFlow.CanReflexLink) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.ReflexiveError);
					}
					return false;
				}
				if(!addFlow.CanMultiLink && node.HasLinkTo(link.Dst)) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.MultilinkError);
					}
					return false;
				}
				OrgChangingEventArgs args = new OrgChangingEventArgs(link, node);
				addFlow.RaiseOrgChanging(args);
				if(args.Cancel.Cancel) {
					return false;
				}
				oldOrg = link.Org;
				link.Org = node;
			}
			if(link.PinOrgIndex != pinIndex) {
				link.PinOrgIndex = pinIndex;
			}
			if(anywhere) {
				link.Points[0] = p;
			}
			return true;
		}
		/// <summary>
		/// The destination counterpart of ReconnectOrg.
		/// </summary>
		private bool ReconnectDst(Norritia.WPF.Flow.AddFlow addFlow, System.Windows.Point p, out Node oldDst) {
			oldDst = null;
			Node node = addFlow.GetNodeAt(p);
			if(node == null) {
				return false;
			}
			int pinIndex = -1;
			if(node.InConnectionMode == ConnectionMode.Pin) {
				Pin pin = node.GetInPinAt(p);
				if(pin == null) {
					return false;
				}
				pinIndex = pin.Index;
			}
			// In Anywhere mode the end keeps the dropped point, so a drop on the same node moves it.
			bool anywhere = node.InConnectionMode == ConnectionMode.Anywhere;
			if(node == link.Dst && pinIndex == link.PinDstIndex && !anywhere) {
				return false;
			}
			if(node != link.Dst) {
				if(!node.IsInLinkable) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.IncomingLinkError);
					}
					return false;
				}
				if(node == link.Org && !addFlow.CanReflexLink) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.ReflexiveError);
					}
					return false;
				}
				if(!addFlow.CanMultiLink && link.Org.HasLinkTo(node)) {
					if(addFlow.CanFireError) {
						addFlow.RaiseError(ErrorEventType.MultilinkError);
					}
					return false;
				}
				DstChangingEventArgs args = new DstChangingEventArgs(link, node);
				addFlow.RaiseDstChanging(args);
				if(args.Cancel.Cancel) {
					return false;
				}
				oldDst = link.Dst;
				link.Dst = node;
			}
			if(link.PinDstIndex != pinIndex) {
				link.PinDstIndex = pinIndex;
			}
			if(anywhere) {
				link.Points[link.Points.Count - 1] = p;
			}
			return true;
		}
		/// <summary>
		/// Draws line1 from the previous point and line2 to the next one, through the dragged
		/// point; an end point has only one neighbour.
		/// </summary>
		private void UpdatePreview() {
			if(line1 == null || line2 == null) {
				return;
			}
			line1.Visibility = System.Windows.Visibility.Collapsed;
			line2.Visibility = System.Windows.Visibility.Collapsed;
			if(handleIndex > 0) {
				System.Windows.Point previous = link.Points[handleIndex - 1];
				line1.X1 = previous.X;
				line1.Y1 = previous.Y;
				line1.X2 = stretchPoint.X;
				line1.Y2 = stretchPoint.Y;
				line1.Visibility = System.Windows.Visibility.Visible;
			}
			if(handleIndex < link.Points.Count - 1) {
				System.Windows.Point next = link.Points[handleIndex + 1];
				line2.X1 = stretchPoint.X;
				line2.Y1 = stretchPoint.Y;
				line2.X2 = next.X;
				line2.Y2 = next.Y;
				line2.Visibility = System.Windows.Visibility.Visible;
			}
		}
		/// <summary>
		/// Places the thumbs on link.Points, rebuilding them when the point count changed. The
		/// adorner is scaled with the control, so the thumbs are divided by Zoom to keep their
		/// screen size. The thumbs of a link that is not stretchable are shown but disabled, so
		/// they mark the selection and take no drag.
		/// </summary>
		internal void UpdateHandles(Norritia.WPF.Flow.AddFlow addFlow) {
			if(thumbs == null || addFlow == null) {
				return;
			}
			if(thumbs.Count != link.Points.Count) {
				foreach(System.Windows.Controls.Primitives.Thumb thumb in thumbs) {
					thumb.DragStarted -= new System.Windows.Controls.Primitives.DragStartedEventHandler(HandleBeginStretch);
					thumb.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(HandleStretch);
					thumb.DragCompleted -= new System.Windows.Controls.Primitives.DragCompletedEventHandler(HandleEndStretch);
					canvas.Children.Remove(thumb);
				}
				CreateHandles(addFlow);
				return;
			}
			double zoom = addFlow.Zoom > 0d ? addFlow.Zoom : 1d;
			double size = (2d * HandleInset + 1d) / zoom;
			for(int i = 0; i < thumbs.Count; i++) {
				System.Windows.Point p = link.Points[i];
				thumbs[i].Width = size;
				thumbs[i].Height = size;
				thumbs[i].IsEnabled = link.IsStretchable;
				System.Windows.Controls.Canvas.SetLeft(thumbs[i], p.X - size / 2d);
				System.Windows.Controls.Canvas.SetTop(thumbs[i], p.Y - size / 2d);
			}
		}
	}
}
