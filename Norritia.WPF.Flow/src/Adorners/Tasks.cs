/*
 * Holds undo and redo records for diagram edits, a delayed tooltip for hovered items, and a
 * rubber-band zoom adorner. Each Task subclass copies one piece of an item's state when it is
 * built, so it must be created before the edit it records. Its Undo swaps that copy with the live
 * value. Swapping is its own inverse, so most Redo methods just call Undo, and each call flips the
 * item between its two states. TaskManager calls Undo and Redo on runs of tasks that share a
 * Group. The tooltip controller and the zoom adorner each keep their own state and answer mouse
 * and timer events from the AddFlow control.
 */
namespace Adorners
{
	using Norritia.WPF.Flow;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using System.Windows.Threading;

	/// <summary>
	/// Records the addition of a link. The Link instance itself is kept in Item, so Redo attaches
	/// the very object that Undo detached.
	/// </summary>
	class AddLinkTask : Task
	{
		double savedHorizontalOffset, savedVerticalOffset;

		private AddLinkTask()
		{
		}

		/// <summary>
		/// AddFlow is read from the link once; if the link has no AddFlow at this point, Undo and
		/// Redo both return at once and do nothing.
		/// </summary>
		internal AddLinkTask( Link link )
		{
			Code = Action.LinkAdd;
			Item = link;
			AddFlow = link.AddFlow;
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			if( AddFlow == null )
				return;

			var link = Item as Link;
			AddFlow.AttachLink( link );

			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;

			// Invalidating the measure makes WPF lay the control out again, so its extent takes in
			// the attached link.
			AddFlow.InvalidateMeasure();

			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var link = Item as Link;
			// The link is deselected before it is detached, so it does not leave the control still
			// marked as selected.
			if( link.IsSelected )
				link.IsSelected = false;
			AddFlow.DetachLink( link );
		}
	}

	/// <summary>
	/// Records the removal of a link. The z-order and a copy of the route points are taken in the
	/// constructor, before the link is detached, so Undo can put the link back where and how it
	/// was.
	/// </summary>
	class RemoveLinkTask : Task
	{
		int savedZOrder;
		/// <summary>
		/// This holds copies of the points, not the link's own collection, because link.Points is
		/// cleared and refilled in place.
		/// </summary>
		PointCollection savedPoints = new PointCollection();
		double savedHorizontalOffset, savedVerticalOffset;

		private RemoveLinkTask()
		{
		}

		internal RemoveLinkTask( Link link )
		{
			Code = Action.LinkRemove;
			Item = link;
			AddFlow = link.AddFlow;
			savedZOrder = link.ZOrder;
			foreach( var p in link.Points )
				savedPoints.Add( p );
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			if( AddFlow == null )
				return;

			var link = Item as Link;
			if( link.IsSelected )
				link.IsSelected = false;
			AddFlow.DetachLink( link );

			// Swaps routes: the live points are copied aside, the link gets the saved ones, and
			// the copy becomes the new saved set. For saved [A,B] and live [C,D], the link ends
			// with [A,B] and savedPoints with [C,D].
			var currentPoints = new PointCollection();
			foreach( var p in link.Points )
				currentPoints.Add( p );
			link.Points.Clear();
			foreach( var p in savedPoints )
				link.Points.Add( p );
			savedPoints.Clear();
			foreach( var p in currentPoints )
				savedPoints.Add( p );
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var link = Item as Link;
			AddFlow.AttachLink( link );

			// ZOrder is set after AttachLink, so the recorded value is the one the link keeps.
			link.ZOrder = savedZOrder;
			var currentPoints = new PointCollection();
			foreach( var p in link.Points )
				currentPoints.Add( p );
			link.Points.Clear();
			foreach( var p in savedPoints )
				link.Points.Add( p );
			savedPoints.Clear();
			foreach( var p in currentPoints )
				savedPoints.Add( p );

			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;

			AddFlow.InvalidateMeasure();

			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records a node's move or resize. The bounds to return to come in as an argument rather than
	/// from node.Bounds, so the caller passes the bounds from before the change. Undo and Redo swap
	/// them with the current bounds.
	/// </summary>
	class NodeLayoutTask : Task
	{
		internal Rect savedBounds;
		List<Point> savedEndPoints = new List<Point>();
		double savedHorizontalOffset, savedVerticalOffset;

		private NodeLayoutTask()
		{
		}

		internal NodeLayoutTask( Node node, Rect bounds )
		{
			Code = Action.ItemLayout;
			Item = node;
			AddFlow = node.AddFlow;
			savedBounds = bounds;
			// Only link ends attached to this node are captured, and an end is skipped when the
			// link's IsDstOnPin or IsOrgOnPin flag is set. A link whose Org and Dst are both this
			// node contributes two points.
			foreach( var link in node.Links )
			{
				if( link.Dst == node )
				{
					if( !link.IsDstOnPin )
						savedEndPoints.Add( link.Points[link.Points.Count - 1] );
				}
				if( link.Org == node )
				{
					if( !link.IsOrgOnPin )
						savedEndPoints.Add( link.Points[ 0 ] );
				}
			}
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var node = Item as Node;
			// The current offsets are read before anything changes and kept for the next swap,
			// while the earlier saved offsets are applied at the end. With saved (0,0) and current
			// (50,20), Undo scrolls to (0,0) and keeps (50,20) for Redo.
			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var endPoints = new List<Point>();
			foreach( Link link in node.Links )
			{
				if( link.Dst == node )
				{
					if( !link.IsDstOnPin )
						endPoints.Add( link.Points[ link.Points.Count - 1 ] );
				}
				if( link.Org == node )
				{
					if( !link.IsOrgOnPin )
						endPoints.Add( link.Points[ 0 ] );
				}
			}
			// Pins are repositioned for the swapped bounds before RefreshLinks runs, so links are
			// redrawn against the moved pins; captions are arranged afterwards.
			var currentBounds = node.Bounds;
			node.Bounds = savedBounds;
			node.RefreshPinPositions();
			node.RefreshLinks();
			node.ArrangeCaptions();
			savedBounds = currentBounds;
			node.Refresh();
			if( node.IsSelected && node.contentAdorner != null )
				node.contentAdorner.UpdateHandles( AddFlow );
			// Every link of the node has its ends updated, and selected links also get their
			// handles moved to match.
			foreach( Link link in node.Links )
			{
				link.UpdateEnds();
				if( link.IsSelected && link.Adorner != null )
					link.Adorner.UpdateHandles( node.AddFlow );
			}
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records a caption's move or resize, as NodeLayoutTask does for nodes but without pins or
	/// links. The bounds argument is the value to return to.
	/// </summary>
	class CaptionLayoutTask : Task
	{
		internal Rect savedBounds;
		double savedHorizontalOffset, savedVerticalOffset;

		private CaptionLayoutTask()
		{
		}

		internal CaptionLayoutTask( Caption caption, Rect bounds )
		{
			Code = Action.ItemLayout;
			Item = caption;
			AddFlow = caption.AddFlow;
			savedBounds = bounds;
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var caption = Item as Caption;
			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var currentBounds = caption.Bounds;
			caption.Bounds = savedBounds;
			caption.ArrangeCaptions();
			savedBounds = currentBounds;
			caption.Refresh();
			if( caption.IsSelected && caption.contentAdorner != null )
				caption.contentAdorner.UpdateHandles( AddFlow );
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records a node rotation. The angle argument is the angle before the change, and each Undo or
	/// Redo swaps it with node.RotationAngle.
	/// </summary>
	class NodeRotateTask : Task
	{
		double savedAngle, savedHorizontalOffset, savedVerticalOffset;

		private NodeRotateTask()
		{
		}

		internal NodeRotateTask( Node node, double angle )
		{
			Code = Action.NodeRotate;
			Item = node;
			AddFlow = node.AddFlow;
			savedAngle = angle;
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var node = Item as Node;
			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var currentAngle = node.RotationAngle;
			node.RotationAngle = savedAngle;
			savedAngle = currentAngle;
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	class CaptionRotateTask : Task
	{
		double savedAngle, savedHorizontalOffset, savedVerticalOffset;

		private CaptionRotateTask()
		{
		}

		/// <summary>
		/// The code stored is Action.NodeRotate, the same as for node rotation, so UndoCode and
		/// RedoCode cannot tell a caption rotation from a node rotation.
		/// </summary>
		internal CaptionRotateTask( Caption caption, double angle )
		{
			Code = Action.NodeRotate;
			Item = caption;
			AddFlow = caption.AddFlow;
			savedAngle = angle;
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var caption = Item as Caption;
			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var currentAngle = caption.RotationAngle;
			caption.RotationAngle = savedAngle;
			savedAngle = currentAngle;
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records a change to a link's route points. The points captured at construction are those
	/// from before the stretch, so the task must be created before the points are edited. The
	/// node bounds that the ends were placed against are swapped with them.
	/// </summary>
	class LinkStretchTask : Task
	{
		double savedHorizontalOffset, savedVerticalOffset;
		internal PointCollection savedPoints = new PointCollection();
		Rect savedOrgBounds, savedDstBounds;

		private LinkStretchTask()
		{
		}

		/// <summary>
		/// The orgBounds and dstBounds fields are saved with the points, so the ends and the node
		/// bounds they were placed against are swapped together.
		/// </summary>
		internal LinkStretchTask( Link link )
		{
			Code = Action.LinkStretch;
			Item = link;
			AddFlow = link.AddFlow;
			foreach( var p in link.Points )
				savedPoints.Add( p );
			savedOrgBounds = link.orgBounds;
			savedDstBounds = link.dstBounds;
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var link = Item as Link;
			var currentPoints = new PointCollection();
			foreach( var p in link.Points )
			{
				currentPoints.Add( p );
			}
			link.Points.Clear();
			foreach( var p in savedPoints )
			{
				link.Points.Add( p );
			}
			// The fresh copy becomes savedPoints, so the saved set never shares a collection with
			// the link.
			savedPoints = currentPoints;
			var currentOrgBounds = link.orgBounds;
			var currentDstBounds = link.dstBounds;
			link.orgBounds = savedOrgBounds;
			link.dstBounds = savedDstBounds;
			savedOrgBounds = currentOrgBounds;
			savedDstBounds = currentDstBounds;
			AddFlow.NeedLayoutUpdate = true;
			link.Refresh();
			link.ArrangeCaptions();
			// A selected link is deselected and selected again, so its selection visuals are
			// rebuilt for the swapped route.
			if( link.IsSelected )
			{
				link.OnDeselected( link.AddFlow );
				link.OnSelected( link.AddFlow );
			}
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records a change of a link's origin node. It sets no AddFlow, so, unlike the tasks above,
	/// its Undo runs even when the link is not in a control. The org argument is the origin to
	/// return to.
	/// </summary>
	class LinkOrgTask : Task
	{
		Node savedOrg;
		int savedPinIndex;

		internal LinkOrgTask( Link link, Node org )
		{
			Code = Action.Org;
			Item = link;
			savedOrg = org;
			// The pin index is read from the link when the task is built.
			savedPinIndex = link.PinOrgIndex;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var link = Item as Link;
			var currentOrg = link.Org;
			link.Org = savedOrg;
			savedOrg = currentOrg;
			// The pin index is compared after Org has been assigned. When the two match there is
			// nothing to swap, and savedPinIndex keeps its value.
			if( link.PinOrgIndex != savedPinIndex )
			{
				var currentPinIndex = link.PinOrgIndex;
				link.PinOrgIndex = savedPinIndex;
				savedPinIndex = currentPinIndex;
			}
		}
	}

	/// <summary>
	/// Records a change of a link's destination node, in the same way as LinkOrgTask does for the
	/// origin.
	/// </summary>
	class LinkDstTask : Task
	{
		Node savedDst;
		int savedPinIndex;

		internal LinkDstTask( Link link, Node dst )
		{
			Code = Action.Dst;
			Item = link;
			savedDst = dst;
			savedPinIndex = link.PinDstIndex;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var link = Item as Link;
			var currentDst = link.Dst;
			link.Dst = savedDst;
			savedDst = currentDst;
			if( link.PinDstIndex != savedPinIndex )
			{
				var currentPinIndex = link.PinDstIndex;
				link.PinDstIndex = savedPinIndex;
				savedPinIndex = currentPinIndex;
			}
		}
	}

	/// <summary>
	/// Swaps the link's origin pin index with the saved one; pinIndex is the value to return to.
	/// </summary>
	class PinOrgIndexTask : Task
	{
		int savedPinIndex;

		internal PinOrgIndexTask( Link link, int pinIndex )
		{
			Item = link;
			Code = Action.PinOrgIndex;
			savedPinIndex = pinIndex;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var link = Item as Link;
			var currentPinIndex = link.PinOrgIndex;
			link.PinOrgIndex = savedPinIndex;
			savedPinIndex = currentPinIndex;
		}
	}

	/// <summary>
	/// Swaps the link's destination pin index with the saved one; pinIndex is the value to return
	/// to.
	/// </summary>
	class PinDstIndexTask : Task
	{
		int savedPinIndex;

		internal PinDstIndexTask( Link link, int pinIndex )
		{
			Item = link;
			Code = Action.PinDstIndex;
			savedPinIndex = pinIndex;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var link = Item as Link;
			var currentPinIndex = link.PinDstIndex;
			link.PinDstIndex = savedPinIndex;
			savedPinIndex = currentPinIndex;
		}
	}

	/// <summary>
	/// Records a link reversal. It copies Org, Dst and the points when built, so it is built before
	/// the reversal. The guard in Undo checks its own flow field, which holds the same AddFlow.
	/// </summary>
	class ReverseLinkTask : Task
	{
		AddFlow flow;
		Node savedOrg, savedDst;
		PointCollection savedPoints = new PointCollection();

		private ReverseLinkTask()
		{
		}

		internal ReverseLinkTask( Link link )
		{
			Code = Action.Reverse;
			Item = link;
			AddFlow = link.AddFlow;
			flow = link.AddFlow;
			savedOrg = link.Org;
			savedDst = link.Dst;
			foreach( var p in link.Points )
				savedPoints.Add( p ); 
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( flow == null )
				return;

			var link = Item as Link;
			// The live points are copied before Clear, because the copy is what savedPoints
			// receives.
			var currentPoints = new PointCollection( link.Points );
			var currentOrg = link.Org;
			var currentDst = link.Dst;
			link.Points.Clear();
			foreach( var p in savedPoints )
				link.Points.Add( p );
			savedPoints.Clear();
			foreach( Point p in currentPoints )
				savedPoints.Add( p );
			// Org and Dst are swapped only when they differ from the saved nodes. Example: saved
			// A→B and the link now B→A. Undo sets Org to A and saves B, then sets Dst to B and
			// saves A, so Redo reverses the link again.
			if( link.Org != savedOrg )
			{
				link.Org = savedOrg;
				savedOrg = currentOrg;
			}
			if( link.Dst != savedDst )
			{
				link.Dst = savedDst;
				savedDst = currentDst;
			}
			flow.NeedLayoutUpdate = true;
			if( link.IsSelected )
			{
				link.OnDeselected( flow );
				link.OnSelected( flow );
			}
		}
	}

	class LineStyleTask : Task
	{
		double savedHorizontalOffset, savedVerticalOffset;
		PointCollection savedPoints = new PointCollection();
		LineStyle savedLineStyle;

		private LineStyleTask()
		{
		}

		/// <summary>
		/// lineStyle is the style to return to; the current points are copied when the task is
		/// built.
		/// </summary>
		internal LineStyleTask( Link link, LineStyle lineStyle )
		{
			Code = Action.LineStyle;
			Item = link;
			AddFlow = link.AddFlow;
			savedLineStyle = lineStyle;
			if( link.Points != null )
			{
				foreach( var p in link.Points )
					savedPoints.Add( p );
			}
			if( AddFlow != null )
			{
				savedHorizontalOffset = AddFlow.HorizontalOffset;
				savedVerticalOffset = AddFlow.VerticalOffset;
			}
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			if( AddFlow == null )
				return;

			var link = Item as Link;
			var horizontalOffset = AddFlow.HorizontalOffset;
			var verticalOffset = AddFlow.VerticalOffset;
			var currentLineStyle = link.LineStyle;
			var currentPoints = new PointCollection();
			// If link.Points is null, no points are written back, and savedPoints ends up empty
			// because currentPoints stays empty.
			if( link.Points != null )
				foreach( var p in link.Points )
					currentPoints.Add( p );
			// The saved points are written after LineStyle is set, so they are the route the link
			// keeps even if the style change rewrote its points.
			link.LineStyle = savedLineStyle;
			if( link.Points != null )
			{
				link.Points.Clear();
				foreach( var p in savedPoints )
					link.Points.Add( p );
			}
			savedLineStyle = currentLineStyle;
			savedPoints.Clear();
			foreach( var p in currentPoints )
				savedPoints.Add( p );
			AddFlow.NeedLayoutUpdate = true;
			link.ArrangeCaptions();
			if( link.IsSelected )
			{
				link.OnDeselected( AddFlow );
				link.OnSelected( AddFlow );
			}
			AddFlow.SetHorizontalOffset( savedHorizontalOffset );
			AddFlow.SetVerticalOffset( savedVerticalOffset );
			savedHorizontalOffset = horizontalOffset;
			savedVerticalOffset = verticalOffset;
		}
	}

	/// <summary>
	/// Records an in-place text edit by copying Text when the task is built; each Undo or Redo
	/// swaps it with the live text.
	/// </summary>
	class TextEditTask : Task
	{
		string savedText;

		private TextEditTask()
		{
		}

		internal TextEditTask( ContentItem contentItem )
		{
			Code = Action.InPlaceTextEdition;
			Item = contentItem;
			savedText = contentItem.Text;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var contentItem = Item as ContentItem;
			var currentText = contentItem.Text;
			contentItem.Text = savedText;
			savedText = currentText;
		}
	}

	/// <summary>
	/// Records a caption's change of owner. The owner argument is the owner to return to, and it is
	/// swapped with caption.Owner.
	/// </summary>
	class CaptionOwnerTask : Task
	{
		Item savedOwner;

		internal CaptionOwnerTask( Caption caption, Item owner )
		{
			Code = Action.Owner;
			Item = caption;
			savedOwner = owner;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var caption = Item as Caption;
			var currentOwner = caption.Owner;
			caption.Owner = savedOwner;
			savedOwner = currentOwner;
		}
	}

	/// <summary>
	/// Records a z-order change by reading the item's index when the task is built. Example: an
	/// item at index 3 is moved to 7. Undo reinserts it at 3 and keeps 7, and Redo puts it back at
	/// 7.
	/// </summary>
	class ZOrderTask : Task
	{
		int savedZIndex;

		internal ZOrderTask( Item item )
		{
			Code = Action.ZOrder;
			Item = item;
			savedZIndex = Item.GetZIndex();
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			var currentZIndex = Item.GetZIndex();
			Item.ReinsertAt( savedZIndex );
			savedZIndex = currentZIndex;
		}
	}


	/// <summary>
	/// Opens a single, reused ToolTip once the pointer has rested on an item for the tooltip
	/// service's initial show delay.
	/// </summary>
	class ToolTipController
	{
		ToolTipContentProviderDelegate contentProvider;
		object hoveredObject;
		DispatcherTimer hoverTimer = new DispatcherTimer();
		Point lastPosition;
		ToolTip toolTip = new ToolTip();

		internal ToolTipController()
		{
			// GetInitialShowDelay returns milliseconds and a TimeSpan tick is 100 ns, so the value
			// is multiplied by 10,000. A 400 ms delay becomes 4,000,000 ticks.
			hoverTimer.Interval = new System.TimeSpan( ToolTipService.GetInitialShowDelay( toolTip ) * 10000 );
			hoverTimer.Tick += HoverTimerOnTick;
		}

		/// <summary>
		/// The pointer rests on an item (or on none): the tooltip closes and, for another item,
		/// the hover delay starts again.
		/// </summary>
		internal void Hover( AddFlow addFlow, object item, Point position )
		{
			lastPosition = position;
			// For the same item, only the position is updated and the running timer is left alone,
			// so the tooltip opens where the pointer last was.
			if( item == hoveredObject )
				return;
			hoverTimer.Stop();
			toolTip.IsOpen = false;
			hoveredObject = item;
			toolTip.PlacementTarget = addFlow;
			if( item != null )
				hoverTimer.Start();
		}

		/// <summary>
		/// The hover delay has elapsed: the timer is stopped and the tooltip opens for
		/// hoveredObject at lastPosition, relative to the tooltip's placement target. The content
		/// is the item's Tooltip; a content provider, when set, gets the tooltip (its Tag is the
		/// hovered object) and may replace it. Nothing opens without content.
		/// </summary>
		void HoverTimerOnTick( object sender, System.EventArgs e )
		{
			hoverTimer.Stop();
			if( hoveredObject == null )
				return;

			var item = hoveredObject as Item;
			toolTip.Tag = hoveredObject;
			toolTip.Content = item != null ? item.Tooltip : null;
			if( contentProvider != null )
				contentProvider( toolTip );
			if( toolTip.Content == null )
				return;

			toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
			toolTip.HorizontalOffset = lastPosition.X;
			toolTip.VerticalOffset = lastPosition.Y;
			toolTip.IsOpen = true;
		}
	}

	/// <summary>
	/// Draws a rubber-band rectangle from the press point while the left button is held. On mouse
	/// up it zooms to the rectangle and removes itself. If mouse capture is lost, it removes itself
	/// without zooming. AddFlow.IsZooming stays true while the adorner is active.
	/// </summary>
	class ZoomingAdorner : Adorner
	{
		Canvas canvas;
		Point startPoint;
		AddFlow addFlow;
		Point currentPoint;
		Rectangle zoomingBox;
		VisualCollection visuals;

		internal ZoomingAdorner( AddFlow flow, Point point )
			: base( flow )
		{
			addFlow = flow;
			startPoint = point;
			currentPoint = point;
			canvas = new Canvas();
			canvas.Background = Brushes.Transparent;
			// The canvas becomes the adorner's only visual child through this collection;
			// VisualChildrenCount and GetVisualChild expose it to WPF.
			visuals = new VisualCollection( this );
			visuals.Add( canvas );
			zoomingBox = new Rectangle();
			zoomingBox.Style = addFlow.FindResource( "ZoomingBox" ) as Style;
			// ZoomingBoxStyle takes precedence over the resource. Any exception is swallowed,
			// which leaves the style assigned just above.
			try
			{
				if( addFlow.ZoomingBoxStyle != null )
					zoomingBox.Style = addFlow.ZoomingBoxStyle;
				else
					zoomingBox.Style = addFlow.FindResource( "ZoomingBox" ) as Style;
			}
			catch
			{
			}
			canvas.Children.Add( zoomingBox );
			addFlow.IsZooming = true;
		}

		protected override int VisualChildrenCount
		{
			get
			{
				return visuals.Count;
			}
		}

		protected override Visual GetVisualChild( int index )
		{
			return visuals[ index ];
		}

		protected override Size ArrangeOverride( Size finalSize )
		{
			// The canvas covers the whole adorner, so the box's Canvas.Left and Canvas.Top are in
			// the adorner's coordinates, the same ones as startPoint and currentPoint.
			canvas.Arrange( new Rect( finalSize ) );
			return finalSize;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			if( e.LeftButton == MouseButtonState.Pressed )
			{
				if( !this.IsMouseCaptured )
				{
					this.CaptureMouse();
				}
				currentPoint = e.GetPosition( this );
				// When TryStart returns false, the box is redrawn here. When it returns true, the
				// box is redrawn from TimerScrollOnTick on each scroll step.
				if( !addFlow.AutoScrollManager.TryStart( addFlow, TimerScrollOnTick ) )
				{
					UpdateBox();
				}
			}
		}

		protected override void OnMouseUp( MouseButtonEventArgs e )
		{
			// The zoom uses the last tracked point, and it runs before the adorner leaves the
			// layer.
			ZoomToBox( addFlow );
			addFlow.IsZooming = false;
			if( this.IsMouseCaptured )
				this.ReleaseMouseCapture();
			var layer = AdornerLayer.GetAdornerLayer( addFlow );
			if( layer != null )
			{
				layer.Remove( this );
			}
		}

		/// <summary>
		/// Losing capture ends zooming without zooming in, for example when another element takes
		/// the mouse.
		/// </summary>
		protected override void OnLostMouseCapture( MouseEventArgs e )
		{
			base.OnLostMouseCapture( e );
			addFlow.IsZooming = false;
			var layer = AdornerLayer.GetAdornerLayer( addFlow );
			if( layer != null )
			{
				layer.Remove( this );
			}
		}

		void TimerScrollOnTick( object sender, System.EventArgs args )
		{
			// Each timer tick scrolls one step and then redraws the box from the stored points.
			addFlow.AutoScrollManager.ScrollStep( addFlow, false );
			UpdateBox();
		}

		/// <summary>
		/// Places the box between startPoint and currentPoint, in control coordinates.
		/// </summary>
		void UpdateBox()
		{
			var rect = new Rect( startPoint, currentPoint );
			Canvas.SetLeft( zoomingBox, rect.Left );
			Canvas.SetTop( zoomingBox, rect.Top );
			zoomingBox.Width = rect.Width;
			zoomingBox.Height = rect.Height;
		}

		/// <summary>
		/// Zooms so that the box, in diagram coordinates, fills the viewport; a box without width
		/// or height is ignored.
		/// </summary>
		void ZoomToBox( AddFlow flow )
		{
			flow.ZoomRectangle( new Rect( startPoint, currentPoint ) );
		}
	}

}
