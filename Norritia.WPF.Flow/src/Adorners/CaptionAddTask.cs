/*
 * Undo record for attaching a caption to an AddFlow diagram. Undo deselects the caption and
 * detaches it, and Redo attaches it again. Both calls also swap the diagram's scroll offsets with
 * the pair saved in the task, so each state comes back at the offsets it last had. The first saved
 * pair is read at construction, and both calls do nothing when the caption had no AddFlow then.
 */
using Adorners;
using Norritia.WPF.Flow;
using System;

namespace Adorners
{
    internal class CaptionAddTask : Task
    {
        /// <summary>
        /// Scroll offsets to apply on the next Undo or Redo, and each call replaces them with the
        /// offsets it found. For example, a task built at offset 100, then scrolled to 250: Undo
        /// sets 100 and stores 250, and Redo sets 250 and stores 100.
        /// </summary>
        private double savedHorizontalOffset;
        private double savedVerticalOffset;

        internal CaptionAddTask(Caption caption)
        {
            base.Code = Norritia.WPF.Flow.Action.CaptionAdd;
            base.Item = caption;
            base.AddFlow = caption.AddFlow;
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
                base.AddFlow.AttachCaption(caption);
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
                // The caption is deselected before it is detached so it is not left selected once
                // it is out of the diagram.
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
                double horizontalOffset = base.AddFlow.HorizontalOffset;
                double verticalOffset = base.AddFlow.VerticalOffset;
                base.AddFlow.DetachCaption(item);
                base.AddFlow.SetHorizontalOffset(this.savedHorizontalOffset);
                base.AddFlow.SetVerticalOffset(this.savedVerticalOffset);
                this.savedHorizontalOffset = horizontalOffset;
                this.savedVerticalOffset = verticalOffset;
            }
        }
    }
}
