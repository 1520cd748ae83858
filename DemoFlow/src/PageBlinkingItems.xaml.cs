/*
 * Shows a small tree of nodes in which double-clicking a node toggles a blinking animation on it.
 * Blinking is kept as an attached IsBlinking flag on each node. Changing the flag moves the node
 * into the Blinking or Unblinking visual state, so the animation itself comes from the node's
 * template. Double clicks are detected by hand from mouse-down timing, and the toolbar handlers
 * forward straight to the diagram control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using Norritia.AlgoFlow;

namespace DemoFlow
{
    public partial class PageBlinkingItems : UserControl
    {
        /// <summary>
        /// Default false, so a node blinks only after a first toggle. The callback runs only when
        /// the value actually changes.
        /// </summary>
        private static readonly DependencyProperty IsBlinkingProperty =
            DependencyProperty.RegisterAttached("IsBlinking", typeof(bool), typeof(PageBlinkingItems),
            new PropertyMetadata(false, new PropertyChangedCallback(PageBlinkingItems.IsBlinkingPropertyChanged)));

        public static bool GetIsBlinking(DependencyObject obj)
        {
            // A null object reads as not blinking rather than throwing.
            if (obj == null)
                return false;

            return (bool)obj.GetValue(PageBlinkingItems.IsBlinkingProperty);
        }

        public static void SetIsBlinking(DependencyObject obj, bool value)
        {
            // Setting the flag on a null object is silently ignored.
            if (obj != null)
                obj.SetValue(PageBlinkingItems.IsBlinkingProperty, value);
        }

        private static void IsBlinkingPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj != null)
            {
                // Only nodes react: the flag can be stored on other objects but changes nothing
                // visible for them. The transitions argument true lets the template animate
                // between the two states.
                Node node = obj as Node;
                if (node != null)
                {
                    if ((bool)args.NewValue)
                        VisualStateManager.GoToState(node, "Blinking", true);
                    else
                        VisualStateManager.GoToState(node, "Unblinking", true);
                }
            }
        }

        public PageBlinkingItems()
        {
            InitializeComponent();

            CreateDiagram();
            this.KeyDown += new KeyEventHandler(PageBlinkingItems_KeyDown);
            // Double clicks are caught from plain mouse-down events on the diagram and timed in
            // addflow_MouseLeftButtonDown.
            this.addflow.MouseLeftButtonDown += new MouseButtonEventHandler(addflow_MouseLeftButtonDown);
        }

        void PageBlinkingItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                this.addflow.Delete();
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.Clear();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.Delete();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.SelectAll();
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.TaskManager.Undo();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.TaskManager.Redo();
        }

        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxMode != null)
                this.addflow.MouseSelection = (MouseSelection)this.comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(this.addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this.checkBirdView.IsChecked)
                this.addflow.BirdView.Show(900, 25);
            else
                this.addflow.BirdView.Hide();
        }

        /// <summary>
        /// Starts at construction time, so the very first click counts as a double click only if it
        /// comes within the interval after the page is built.
        /// </summary>
        private DateTime lastClickedTime = DateTime.Now;
        // if two click occur in a time interval smaller than this one, we consider it as a doubleclick
        private double doubleClickIntervalTimeInMillisecond = 200;

        /// <summary>
        /// handle the double click on node and blink the node
        /// </summary>
        void addflow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DateTime now = DateTime.Now;

            // When nothing is selected, the click is ignored entirely and lastClickedTime is left
            // unchanged.
            if (sender is AddFlow && addflow.SelectedItems != null && addflow.SelectedItems.Count > 0)
            {
                // Make sure the selected item is a node.
                Node node = addflow.SelectedItems.First() as Node;
                // Only the first selected item is tested. With several items selected, the toggle
                // applies to whichever one the collection lists first, and only if it is a node.
                if (node != null)
                {
                    TimeSpan span = now.Subtract(lastClickedTime);
                    // test if it's a double click
                    double ellapsedTimeInMillisecond = span.TotalMilliseconds;
                    // Two clicks 150 ms apart give 150 < 200 and toggle the node; clicks 250 ms
                    // apart give no toggle. The > 0 bound rejects a zero or negative span, such as
                    // two events stamped with the same clock reading.
                    if (ellapsedTimeInMillisecond < doubleClickIntervalTimeInMillisecond
                        && ellapsedTimeInMillisecond > 0)
                    {
                        // Blink the node
                        bool blinking = GetIsBlinking(node);
                        SetIsBlinking(node, !blinking);
                    }
                }
                // Updated whenever something is selected, node or not, so the next click is timed
                // against this one.
                lastClickedTime = DateTime.Now;
            }

        }

        /// <summary>
        /// create nodes
        /// </summary>
        private void CreateDiagram()
        {
            // Four nodes of different sizes, each given as position then width and height.
            this.addflow.AddNode(200, 50, 80, 80);
            this.addflow.AddNode(100, 150, 50, 50);
            this.addflow.AddNode(300, 150, 120, 120);
            this.addflow.AddNode(100, 250, 70, 100);

            // Read back in insertion order, so indices 0 to 3 are the nodes added above.
            Node[] nodes = this.addflow.Children.OfType<Node>().ToArray();
            // Links 0 to 1, 0 to 2 and 1 to 3 make a small tree rooted at the top node at (200,
            // 50).
            this.addflow.AddLink(nodes[0], nodes[1]);
            this.addflow.AddLink(nodes[0], nodes[2]);
            this.addflow.AddLink(nodes[1], nodes[3]);
        }
    }
}
