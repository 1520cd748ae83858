/*
 * ContextHandle is a templated control placed on a Canvas. It moves between visual states as the
 * mouse enters and leaves it, and it passes its Item to its AddFlow when clicked with the left
 * button. AddFlow and Item can only be set from inside this assembly, so the handle does nothing
 * on click until AddFlow is assigned. On each layout pass, while the flow is virtualizing, the
 * handle compares its rectangle on the canvas with the visible scroll area and collapses itself
 * when they do not overlap.
 */
using Metadata;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Norritia.Silverlight.Flow
{
    [TemplateVisualStateAttribute(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualStateAttribute(GroupName = "CommonStates", Name = "Normal")]
    public class ContextHandle : Control
    {
        private AddFlow _AddFlow;
        /// <summary>
        /// Owning flow. While it is null, clicks are ignored and the visibility check never runs.
        /// </summary>
        public AddFlow AddFlow
        {
            get
            {
                return _AddFlow;
            }
            internal set
            {
                this._AddFlow = value;
            }
        }
        private IHasContext _Item;
        public IHasContext Item
        {
            get
            {
                return _Item;
            }
            internal set
            {
                _Item = value;
            }
        }
        public ContextHandle()
        {
            // Tells the control to use the default style keyed by ContextHandle, whose template is
            // expected to provide the MouseOver and Normal states declared above.
            base.DefaultStyleKey = typeof(ContextHandle);
            base.MouseEnter += new MouseEventHandler(ContextHandle_MouseEnter);
            base.MouseLeave += new MouseEventHandler(ContextHandle_MouseLeave);
            base.MouseLeftButtonDown += new MouseButtonEventHandler(ContextHandle_MouseLeftButtonDown);
            base.LayoutUpdated += new EventHandler(ContextHandle_LayoutUpdated);
        }

        private void ContextHandle_LayoutUpdated(object sender, EventArgs e)
        {
            AddFlow flow = AddFlow;
            if (flow != null)
            {
                // The visibility check applies only while the flow virtualizes. Otherwise
                // Visibility is left unchanged.
                if (flow.IsVirtualizing)
                {
                    ScrollViewer scrollViewer = flow.ScrollViewer;
                    if (scrollViewer != null)
                    {
                        // Converts the scroll viewport from zoomed screen units to canvas units.
                        // For example, with zoom 2, a HorizontalOffset of 200 and a ViewportWidth
                        // of 800 give x = 100 and width = 400.
                        double zoom = flow.Zoom;
                        double x = scrollViewer.HorizontalOffset / zoom;
                        double y = scrollViewer.VerticalOffset / zoom;
                        double width = scrollViewer.ViewportWidth / zoom;
                        double height = scrollViewer.ViewportHeight / zoom;
                        Rect viewPort = new Rect(x, y, width, height);
                        // A viewport with zero width or height is skipped, so the handle keeps its
                        // current visibility.
                        if (viewPort.Width != 0)
                            if (viewPort.Height != 0)
                            {
                                Rect bounds = GetCanvasBounds();
                                // The handle is skipped only when its height and width are both
                                // zero. Any overlap with the viewport makes it visible, and no
                                // overlap collapses it.
                                if (bounds.Height != 0 || bounds.Width != 0)
                                {
                                    bounds.Intersect(viewPort);
                                    if (bounds.IsEmpty)
                                    {
                                        Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        Visibility = Visibility.Visible;
                                    }
                                }
                            }
                    }
                }
            }
        }

        private void ContextHandle_MouseEnter(object sender, MouseEventArgs e)
        {
            // The state name comes from VisualStateNames.hb. The mouse-leave handler passes a
            // different argument.
            VisualStateManager.GoToState(this, VisualStateNames.hb(1), true);
        }

        private void ContextHandle_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, VisualStateNames.hb(20), true);
        }

        private void ContextHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddFlow flow = AddFlow;
            // Without a flow, the click has no effect.
            if (flow != null)
            {
                flow.eh(this.Item);
            }
        }

        internal Rect GetCanvasBounds()
        {
            // Built from the Canvas.Left and Canvas.Top attached values plus the explicit Width
            // and Height, so the result is in canvas units and can be compared with the viewport
            // in ContextHandle_LayoutUpdated.
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
        }
    }
}
