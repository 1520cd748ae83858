/*
 * Builds a fixed directed graph of sixteen lettered nodes and wires the page's toolbar to the
 * AddFlow control named addflow. Most handlers pass straight through to that control or its task
 * manager for delete, clear, select-all, undo, redo, print and bird view. btnLayout_Click reads
 * spacing and margin values from text boxes, then calls LayoutFlow.HierarchicLayout between
 * BeginAction and EndAction on the same task manager that the undo and redo buttons use.
 * CreateDiagram must run after InitializeComponent, because the addflow field is only set once the
 * markup is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;

namespace DemoFlow
{
    public partial class PageHierarchicLayout : UserControl
    {
        public PageHierarchicLayout()
        {
            InitializeComponent();
            CreateDiagram();

            // The Delete key removes the current selection, the same as btnDelete_Click; the page
            // only sees the key while focus is inside it.
            this.KeyDown += new KeyEventHandler(PageHierarchicLayout_KeyDown);
        }

        void PageHierarchicLayout_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                addflow.Delete();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            addflow.Clear();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            addflow.Delete();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            addflow.SelectAll();
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Undo();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Redo();
        }

        private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still loading the markup,
            // before the comboBoxMode field is assigned, so a null field is skipped. The item
            // order must match the MouseSelection enum, since the index is cast straight to it.
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        private void btnLayout_Click(object sender, RoutedEventArgs e)
        {
            // read parameters
            double xmargin, ymargin, vertexDistance, layerDistance;
            int layerWidth;
            try
            {
                xmargin = Double.Parse(textBoxXMargin.Text);
                ymargin = Double.Parse(textBoxYMargin.Text);
                vertexDistance = Double.Parse(textBoxVertexDistance.Text);
                layerDistance = Double.Parse(textBoxLayerDistance.Text);
                layerWidth = Int32.Parse(textBoxLayerWidth.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message);
                return;
            }
            // The combo box items must be in the same order as the Orientation enum values,
            // because the selected index is cast straight to the enum.
            Norritia.Silverlight.Flow.Layout.Orientation orientation = (Norritia.Silverlight.Flow.Layout.Orientation)comboBoxOrientation.SelectedIndex;

            // layout all
            addflow.TaskManager.BeginAction(1002);
            // Arguments go in the library's order: layer distance before vertex distance, and the
            // two margins packed as a Size with xmargin as width and ymargin as height, so an X
            // margin of 10 and a Y margin of 20 become Size(10, 20).
            LayoutFlow.HierarchicLayout(addflow, layerDistance, vertexDistance, orientation,
                new Size(xmargin, ymargin), layerWidth);
            // EndAction pairs with the BeginAction above, so the layout's changes sit inside that
            // action for the undo and redo buttons.
            addflow.TaskManager.EndAction();
        }

        private void CreateDiagram()
        {
            // nodes
            addflow.AddNode(111.5, 16, 30, 30, "a");
            // Starting positions are placed by hand and each node is 30 by 30; btnLayout_Click can
            // later rearrange them.
            addflow.AddNode(63.5, 64, 30, 30, "b");
            addflow.AddNode(111.5, 64, 30, 30, "c");
            addflow.AddNode(155.5, 83.75, 30, 30, "d");
            addflow.AddNode(111.5, 112, 30, 30, "e");
            addflow.AddNode(239.5, 32, 30, 30, "f");
            addflow.AddNode(347.5, 32, 30, 30, "g");
            addflow.AddNode(31.5, 160, 30, 30, "h");
            addflow.AddNode(99.5, 200, 30, 30, "i");
            addflow.AddNode(287.5, 180, 30, 30, "j");
            addflow.AddNode(175.5, 160, 30, 30, "k");
            addflow.AddNode(39.5, 228, 30, 30, "l");
            addflow.AddNode(175.5, 208, 30, 30, "m");
            addflow.AddNode(140, 276, 30, 30, "n");
            addflow.AddNode(224, 296, 30, 30, "o");
            addflow.AddNode(344, 236, 30, 30, "p");
            // Indexes follow creation order, so nodes[i] is the node labelled with the (i+1)th
            // letter: 0 is "a" and 15 is "p".
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // links
            addflow.AddLink(nodes[0], nodes[1]);
            // Links are given as first node then second, so nodes[0], nodes[5] joins a and f. Some
            // nodes have more than one parent, such as h, reached from both b and e.
            addflow.AddLink(nodes[0], nodes[2]);
            addflow.AddLink(nodes[0], nodes[3]);
            addflow.AddLink(nodes[0], nodes[5]);
            addflow.AddLink(nodes[3], nodes[5]);
            addflow.AddLink(nodes[3], nodes[6]);
            addflow.AddLink(nodes[1], nodes[7]);
            addflow.AddLink(nodes[2], nodes[4]);
            addflow.AddLink(nodes[4], nodes[7]);
            addflow.AddLink(nodes[4], nodes[8]);
            addflow.AddLink(nodes[4], nodes[9]);
            addflow.AddLink(nodes[4], nodes[10]);
            addflow.AddLink(nodes[5], nodes[9]);
            addflow.AddLink(nodes[6], nodes[15]);
            addflow.AddLink(nodes[10], nodes[12]);
            addflow.AddLink(nodes[12], nodes[15]);
            addflow.AddLink(nodes[12], nodes[14]);
            addflow.AddLink(nodes[10], nodes[13]);
            addflow.AddLink(nodes[9], nodes[14]);
            addflow.AddLink(nodes[7], nodes[11]);
            addflow.AddLink(nodes[8], nodes[11]);
            addflow.AddLink(nodes[11], nodes[13]);
            // This last link joins g to j, so j is reached from e, f and g.
            addflow.AddLink(nodes[6], nodes[9]);
        }
    }
}
