/*
 * Undo record for attaching a node to an AddFlow diagram. Undo deselects the node and detaches it,
 * and Redo attaches it again. Each call also swaps the diagram's scroll offsets with the saved
 * pair, first taken at construction, so stepping back and forth shows each state at the offsets it
 * had.
 */
using Adorners;
using Norritia.WPF.Flow;
using System;
using System.Windows;

namespace Adorners
{
    internal class NodeAddTask : Task
    {
        private double savedHorizontalOffset;
        private double savedVerticalOffset;

        /// <summary>
        /// This parameterless form leaves Item and AddFlow null, so Undo and Redo do nothing on
        /// such an instance.
        /// </summary>
        private NodeAddTask()
        {
        }

        internal NodeAddTask(Node node)
        {
            base.Code = Norritia.WPF.Flow.Action.NodeAdd;
            base.Item = node;
            base.AddFlow = node.AddFlow;
            if (base.AddFlow != null)
            {
                this.savedHorizontalOffset = base.AddFlow.HorizontalOffset;
                this.savedVerticalOffset = base.AddFlow.VerticalOffset;
            }
        }

        public override void Redo()
        {
            if (base.AddFlow != null)
            {
                Node node = base.Item as Node;
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.AttachNode(node);
                base.AddFlow.SetHorizontalOffset(this.savedHorizontalOffset);
                base.AddFlow.SetVerticalOffset(this.savedVerticalOffset);
                this.savedHorizontalOffset = horizontalOffset;
                this.savedVerticalOffset = verticalOffset;
            }
        }

        public override void Undo()
        {
            if (base.AddFlow != null)
            {
                Node item = base.Item as Node;
                // The node is deselected before it is detached so it does not stay selected after
                // leaving the diagram.
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.DetachNode(item);
                base.AddFlow.SetHorizontalOffset(this.savedHorizontalOffset);
                base.AddFlow.SetVerticalOffset(this.savedVerticalOffset);
                this.savedHorizontalOffset = horizontalOffset;
                this.savedVerticalOffset = verticalOffset;
            }
        }
    }
}
