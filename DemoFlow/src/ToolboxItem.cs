/*
 * A content control for a toolbox that starts a copy drag-and-drop when the left button is held
 * down and the mouse moves. The dragged data is the control's content, saved as a XAML string. A
 * mouse press clears a flag, and the first move with the button held sets it, so each press starts
 * at most one drag.
 */
namespace DemoFlow {
    /// <summary>
    /// ToolboxItem : this element displays a toolbox item
    /// </summary>
    public class ToolboxItem : System.Windows.Controls.ContentControl {
        static ToolboxItem() {
            // Makes the control look up its default style by this type rather than by
            // ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxItem), new System.Windows.FrameworkPropertyMetadata(typeof(ToolboxItem)));
        }
        /// <summary>
        /// OnPreviewMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnPreviewMouseDown(e);

            // Without this reset, dragStarted would stay true after the first drag and no later
            // press could start another.
            dragStarted = false;
        }
        /// <summary>
        /// OnMouseMove
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e) {
            base.OnMouseMove(e);

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !dragStarted) {
                dragStarted = true;

                // The target receives XAML text, not the live element.
                string text = System.Windows.Markup.XamlWriter.Save(Content);
                // DoDragDrop does not return until the drop finishes or is cancelled.
                System.Windows.DragDrop.DoDragDrop(this, text, System.Windows.DragDropEffects.Copy);

                e.Handled = true;
            }
        }

        private bool dragStarted;
    }
}
