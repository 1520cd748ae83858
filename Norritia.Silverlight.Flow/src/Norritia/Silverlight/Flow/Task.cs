/*
 * Undo and redo records for flow diagram edits. Task carries the affected element, an action code
 * and an optional group number and group code. AddNodeTask, RemoveNodeTask and AddLinkTask each
 * keep their AddFlow and element. Their Redo and Undo add the element to, or remove it from,
 * AddFlow.Children and then invalidate layout. The node tasks also swap scroll offsets on each
 * call: they scroll back to the saved offsets and save the ones that were current, so alternating
 * Undo and Redo returns the view to where each change was last seen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Norritia.Silverlight.Flow
{
    public abstract class Task
    {
        private UIElement _Element;
        private Action _GroupCode;
        private int _Group;
        private Action _Code;
        public Task()
        {
            // A new task starts ungrouped, with group 0 and both codes set to None.
            Group = 0;
            GroupCode = Action.None;
            Code = Action.None;
        }


        /// <summary>
        /// No-op by default, so a subclass that overrides only one of Redo and Undo stays callable
        /// for the other.
        /// </summary>
        virtual public void Redo() { }
        virtual public void Undo() { }
        internal UIElement Element
        {
            get { return _Element; }
            set { _Element = value; }
        }
        internal Action GroupCode
        {
            get { return _GroupCode; }
            set { _GroupCode = value; }
        }
        internal int Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        public Action Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        /// <summary>
        /// The group code wins once set: Code NodeAdd with GroupCode RotateSelectedNodes gives
        /// RotateSelectedNodes, while GroupCode None gives NodeAdd.
        /// </summary>
        internal Action GetEffectiveCode()
        {
            if (GroupCode == Action.None)
                return Code;
            return GroupCode;
        }
    }
}

namespace Metadata
{

    class AddNodeTask : Norritia.Silverlight.Flow.Task
    {
        private Norritia.Silverlight.Flow.AddFlow _AddFlow;
        private Norritia.Silverlight.Flow.Node _Node;
        private double _HorizontalOffset;
        private double _VerticalOffset;
        /// <summary>
        /// Private parameterless constructor, so code outside the class must use the internal
        /// constructor that supplies a flow and a node.
        /// </summary>
        AddNodeTask() { }
        internal AddNodeTask(Norritia.Silverlight.Flow.AddFlow addFlow, Norritia.Silverlight.Flow.Node node)
        {
            Element = node;
            Code = Norritia.Silverlight.Flow.Action.NodeAdd;
            _Node = node;
            _AddFlow = addFlow;
            // Offsets are saved at construction; without a ScrollViewer they stay 0 and are never
            // used.
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                _HorizontalOffset = sv.HorizontalOffset;
                _VerticalOffset = sv.VerticalOffset;
            }
        }

        /// <summary>
        /// Restores the saved scroll offsets after adding the node and saves the previous ones for
        /// Undo. With (0,0) saved and the view at (400,120), Redo scrolls to (0,0) and stores
        /// (400,120), which a following Undo scrolls back to.
        /// </summary>
        override public void Redo()
        {
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                var currentScrollHorizontalOffset = sv.HorizontalOffset;
                var currentScrollVerticalOffset = sv.VerticalOffset;
                _AddFlow.Children.Add(_Node);
                // With a scroll viewer, only the node's own canvas rectangle is invalidated; the
                // other branch invalidates the whole viewport instead.
                _AddFlow.InvalidateNodeBounds(Canvas.GetLeft(_Node), Canvas.GetTop(_Node), _Node.Width, _Node.Height);
                _AddFlow.InvalidateMeasure();
                sv.ScrollToHorizontalOffset(_HorizontalOffset);
                sv.ScrollToVerticalOffset(_VerticalOffset);
                _HorizontalOffset = currentScrollHorizontalOffset;
                _VerticalOffset = currentScrollVerticalOffset;
            }
            else
            {
                _AddFlow.Children.Add(_Node);
                _AddFlow.InvalidateViewPort();
                _AddFlow.InvalidateMeasure();
            }
        }

        override public void Undo()
        {
            // Deselects the node before it leaves Children, so the selection does not keep a
            // removed node.
            if (_Node.IsSelected)
                _Node.IsSelected = false;
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                var currentScrollHorizontalOffset = sv.HorizontalOffset;
                var currentScrollVerticalOffset = sv.VerticalOffset;
                _AddFlow.Children.Remove(_Node);
                _AddFlow.InvalidateViewPort();
                _AddFlow.InvalidateMeasure();
                sv.ScrollToHorizontalOffset(_HorizontalOffset);
                sv.ScrollToVerticalOffset(_VerticalOffset);
                _HorizontalOffset = currentScrollHorizontalOffset;
                _VerticalOffset = currentScrollVerticalOffset;
            }
            else
            {
                _AddFlow.Children.Remove(_Node);
                _AddFlow.InvalidateViewPort();
                _AddFlow.InvalidateMeasure();
            }
        }
    }

    class RemoveNodeTask : Norritia.Silverlight.Flow.Task
    {
        private Norritia.Silverlight.Flow.AddFlow _AddFlow;
        private Norritia.Silverlight.Flow.Node _Node;
        private double _HorizontalOffset;
        private double _VerticalOffset;
        /// <summary>
        /// Filled from node.ZIndex at construction; Undo reinserts the node at that position in
        /// Children, so the value must be within 0..Children.Count at that time.
        /// </summary>
        private int _Index = -1;

        RemoveNodeTask() { }
        internal RemoveNodeTask(Norritia.Silverlight.Flow.AddFlow addFlow, Norritia.Silverlight.Flow.Node node)
        {
            Element = node;
            Code = Norritia.Silverlight.Flow.Action.NodeRemove;
            _Node = node;
            _AddFlow = addFlow;
            _Index = node.ZIndex;
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                _HorizontalOffset = sv.HorizontalOffset;
                _VerticalOffset = sv.VerticalOffset;
            }
        }

        override public void Redo()
        {
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                var currentScrollHorizontalOffset = sv.HorizontalOffset;
                var currentScrollVerticalOffset = sv.VerticalOffset;
                _AddFlow.Children.Remove(_Node);
                sv.ScrollToHorizontalOffset(_HorizontalOffset);
                sv.ScrollToVerticalOffset(_VerticalOffset);
                _HorizontalOffset = currentScrollHorizontalOffset;
                _VerticalOffset = currentScrollVerticalOffset;
            }
            else
            {
                _AddFlow.Children.Remove(_Node);
            }
            // Invalidation runs after both branches, whether or not a ScrollViewer exists.
            _AddFlow.InvalidateViewPort();
            _AddFlow.InvalidateMeasure();
        }

        override public void Undo()
        {
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                var currentScrollHorizontalOffset = sv.HorizontalOffset;
                var currentScrollVerticalOffset = sv.VerticalOffset;
                _AddFlow.Children.Insert(_Index, _Node);
                sv.ScrollToHorizontalOffset(_HorizontalOffset);
                sv.ScrollToVerticalOffset(_VerticalOffset);
                _HorizontalOffset = currentScrollHorizontalOffset;
                _VerticalOffset = currentScrollVerticalOffset;
            }
            else
            {
                _AddFlow.Children.Insert(_Index, _Node);
            }
            _AddFlow.InvalidateViewPort();
            _AddFlow.InvalidateMeasure();
        }
    }

    class AddLinkTask : Norritia.Silverlight.Flow.Task
    {
        private Norritia.Silverlight.Flow.AddFlow _AddFlow;
        private Norritia.Silverlight.Flow.Link _Link;
        private double _HorizontalOffset;
        private double _VerticalOffset;
        private Norritia.Silverlight.Flow.Node _Org;
        private Norritia.Silverlight.Flow.Node _Dst;
        /// <summary>
        /// Link points saved by Undo and written back by Redo, only for ends whose node's
        /// connection mode is not NoConnection.
        /// </summary>
        private Point _LinkOrgNeighbor;
        private Point _LinkDstNeighbor;
        AddLinkTask() { }
        internal AddLinkTask(Norritia.Silverlight.Flow.AddFlow addFlow, Norritia.Silverlight.Flow.Link link)
        {
            Element = link;
            Code = Norritia.Silverlight.Flow.Action.LinkAdd;
            _AddFlow = addFlow;
            _Link = link;
            _Org = link.Org;
            _Dst = link.Dst;
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                _HorizontalOffset = sv.HorizontalOffset;
                _VerticalOffset = sv.VerticalOffset;
            }
        }

        override public void Redo()
        {
            _AddFlow.Children.Add(_Link);
            // The link is added to both end nodes' Links as well as to Children, matching the
            // three removals in Undo.
            _Link.Org.Links.Add(_Link);
            _Link.Dst.Links.Add(_Link);
            if (_Link.Org.OutConnectionMode != Norritia.Silverlight.Flow.Connection.NoConnection)
            {
                _Link.Points[0] = _LinkOrgNeighbor;
            }
            if (_Link.Dst.InConnectionMode != Norritia.Silverlight.Flow.Connection.NoConnection)
            {
                _Link.Points[1] = _LinkDstNeighbor;
            }
            var sv = _AddFlow.ScrollViewer;
            if (sv != null)
            {
                _HorizontalOffset = sv.HorizontalOffset;
                _VerticalOffset = sv.VerticalOffset;
            }
            _AddFlow.InvalidateViewPort();
            _AddFlow.InvalidateMeasure();
        }

        override public void Undo()
        {
            if (_Link.IsSelected)
                _Link.IsSelected = false;

            // Points[0] and Points[1] are read before removal so Redo can put them back.
            if (_Link.Org.OutConnectionMode != Norritia.Silverlight.Flow.Connection.NoConnection)
            {
                _LinkOrgNeighbor = _Link.Points[0];
            }
            if (_Link.Dst.InConnectionMode != Norritia.Silverlight.Flow.Connection.NoConnection)
            {
                _LinkDstNeighbor = _Link.Points[1];
            }
            _AddFlow.Children.Remove(_Link);
            _Link.Org.Links.Remove(_Link);
            _Link.Dst.Links.Remove(_Link);
            _AddFlow.InvalidateViewPort();
            _AddFlow.InvalidateMeasure();
        }
    }

}
