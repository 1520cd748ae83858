/*
 * Undo record for detaching a node from its AddFlow diagram. Redo detaches the node, and Undo
 * attaches it again and restores the z-order it had at construction. Both calls swap the diagram's
 * scroll offsets with the pair held in the task, so each state reappears at its own offsets.
 * Nothing happens when the node had no AddFlow when the task was built.
 */
using Adorners;
using Norritia.WPF.Flow;
using System;

namespace Adorners
{
    internal class NodeRemoveTask : Task
    {
        private int zOrder;
        private double savedHorizontalOffset;
        private double savedVerticalOffset;

        /// <summary>
        /// With this parameterless form Item and AddFlow stay null, so both Undo and Redo do
        /// nothing.
        /// </summary>
        private NodeRemoveTask()
        {
        }

        internal NodeRemoveTask(Node node)
        {
            base.Code = Norritia.WPF.Flow.Action.NodeRemove;
            base.Item = node;
            base.AddFlow = node.AddFlow;
            // Captured before the detach, so Undo can return the node to its old stacking
            // position.
            this.zOrder = node.ZOrder;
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
                base.AddFlow.DetachNode(node);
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
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.AttachNode(item);
                // Assigned after AttachNode so the recorded z-order is the final value, whatever
                // attaching assigned.
                item.ZOrder = this.zOrder;
                base.AddFlow.SetHorizontalOffset(this.savedHorizontalOffset);
                base.AddFlow.SetVerticalOffset(this.savedVerticalOffset);
                this.savedHorizontalOffset = horizontalOffset;
                this.savedVerticalOffset = verticalOffset;
            }
        }
    }
}
