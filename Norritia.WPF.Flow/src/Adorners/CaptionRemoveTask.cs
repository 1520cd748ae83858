/*
 * Undo record for detaching a caption from its AddFlow diagram. Redo detaches it, and Undo
 * attaches it again and restores the z-order read at construction. Each call swaps the diagram's
 * scroll offsets with the saved pair, so undo and redo each bring back the view of the state they
 * restore. A caption with no AddFlow at construction makes both calls do nothing.
 */
using Adorners;
using Norritia.WPF.Flow;
using System;

namespace Adorners
{
    internal class CaptionRemoveTask : Task
    {
        private int zOrder;
        private double savedHorizontalOffset;
        private double savedVerticalOffset;

        internal CaptionRemoveTask(Caption caption)
        {
            base.Code = Norritia.WPF.Flow.Action.CaptionRemove;
            base.Item = caption;
            base.AddFlow = caption.AddFlow;
            // The z-order is read before any detach, so Undo can put the caption back at its old
            // stacking position.
            this.zOrder = caption.ZOrder;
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
                Caption caption = base.Item as Caption;
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.DetachCaption(caption);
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
                Caption item = base.Item as Caption;
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.AttachCaption(item);
                // This is set after AttachCaption so that the recorded z-order is what remains,
                // whatever value attaching gave.
                item.ZOrder = this.zOrder;
                base.AddFlow.SetHorizontalOffset(this.savedHorizontalOffset);
                base.AddFlow.SetVerticalOffset(this.savedVerticalOffset);
                this.savedHorizontalOffset = horizontalOffset;
                this.savedVerticalOffset = verticalOffset;
            }
        }
    }
}
