/*
 * Stress-tests the addflow control with large generated diagrams: the Go command adds a random
 * chain of linked nodes across an 8000 by 8000 area, with the node count taken from a text box.
 * The virtualization checkbox is read in the constructor and on every click, so the control's
 * IsVirtualizing flag follows it. The generators wrap node and link creation in BeginUpdate and
 * EndUpdate, and the remaining handlers offer edit, undo, zoom, bird-view and print.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Norritia.Silverlight.Flow;

namespace DemoFlow
{
    public partial class PageStress : UserControl
    {
        /// <summary>
        /// Copies the checkbox's initial state into the control. This has to come after
        /// InitializeComponent, which creates both.
        /// </summary>
        public PageStress()
        {
            InitializeComponent();
            KeyDown += new KeyEventHandler(PageStress_KeyDown);
            addflow.IsVirtualizing = checkIsVirtualizing.IsChecked.Value;
        }

        private void PageStress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                addflow.Delete();
            }
        }


        #region Events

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

        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null)
            {
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        /// <summary>
        /// Uses fixed arguments: an 8000 by 8000 area and square nodes 40 units wide.
        /// </summary>
        private void CommandGoOnClick(object sender, RoutedEventArgs args)
        {
            CreateRandomDiagram(8000, 8000, 40);
        }

        /// <summary>
        /// Zooms to the rectangle that runs from the origin to the control's Extent, so the whole
        /// drawn area fits in view.
        /// </summary>
        private void CommandZoomAutofitOnClick(object sender, RoutedEventArgs args)
        {
            Size sz = addflow.Extent;
            addflow.ZoomRectangle(new Rect(0, 0, sz.Width, sz.Height));
        }

        private void CommandZoomNoneOnClick(object sender, RoutedEventArgs args)
        {
            addflow.Zoom = 1;
        }

        private void checkIsVirtualizing_Click(object sender, RoutedEventArgs e)
        {
            addflow.IsVirtualizing = checkIsVirtualizing.IsChecked.Value;
        }

        #endregion

        #region Diagram Generation

        /// <summary>
        /// Makes a random walk of nodecount+1 nodes, each linked to the one before it. Text that is
        /// empty or not a number is reported, and nothing is created.
        /// </summary>
        private void CreateRandomDiagram(int xarea, int yarea, double nodesize)
        {
            // Parsing happens before BeginUpdate, so a failed parse returns without leaving an
            // update open. A count of 0 or less still adds the first node, with no links.
            int nodecount;
            try
            {
                nodecount = int.Parse(textBoxNodes.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            addflow.BeginUpdate();
            var rand = new Random();
            var left = rand.Next(0, xarea);
            var top = rand.Next(0, yarea);
            var width = nodesize;
            var height = nodesize;
            Node prev = addflow.AddNode(left, top, width, height);
            for (int k = 0; k < nodecount; k++)
            {
                // One coin sets the sign for both axes, so every step moves either down-right or
                // up-left, by 0 to 999 units on each axis.
                var coin = rand.Next(0, 1000);
                var sign = coin < 500 ? 1 : -1;
                var incx = rand.Next(0, 1000);
                var incy = rand.Next(0, 1000);
                // A step that leaves the area is reflected back by twice its length: left 300 with
                // sign -1 and incx 800 gives -500, then -500 + 1600 = 1100.
                left = left + sign * incx; if (left < 0) left = left + 2 * incx; if (left > xarea) left = left - 2 * incx;
                top = top + sign * incy; if (top < 0) top = top + 2 * incy; if (top > yarea) top = top - 2 * incy;
                // The clamp catches a reflection that still lands below zero when the area is
                // narrower than a step. For example, xarea 500, left 400, sign +1 and incx 900
                // give 1300, then 1300 - 1800 = -500, which is clamped to 0.
                left = Math.Max(0, left);
                top = Math.Max(0, top);
                width = nodesize;
                height = nodesize;
                Node curr = addflow.AddNode(left, top, width, height);
                addflow.AddLink(prev, curr);
                prev = curr;
            }
            addflow.EndUpdate();
        }

        /// <summary>
        /// Lays the nodes out in serpentine order: even rows run left to right and odd rows right
        /// to left, so each pair of consecutive nodes are grid neighbours and the chain never jumps
        /// across a row.
        /// </summary>
        private void CreateFixedDiagram(int rows, int cols, double nodesize)
        {
            addflow.BeginUpdate();
            Node prev = null;
            for (int row = 0; row < rows; row++)
            {
                if (row % 2 == 0)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        prev = CreateNodeAndLink(prev, col, row, nodesize);
                    }
                }
                else
                {
                    for (int col = cols - 1; col >= 0; col--)
                    {
                        prev = CreateNodeAndLink(prev, col, row, nodesize);
                    }
                }
            }
            addflow.EndUpdate();
        }
        /// <summary>
        /// Places the node at col·200, row·100 and labels the link row·100 + col, so row 2, col 3
        /// gives "203". These labels stay distinct only while cols is at most 100.
        /// </summary>
        private Node CreateNodeAndLink(Node org, int col, int row, double nodesize)
        {
            Node node = CreateNode3(col * 200, row * 100, nodesize, nodesize);
            addflow.AddLink(org, node, (row * 100 + col).ToString());
            return node;
        }

        /// <summary>
        /// CreateNode1, CreateNode2 and CreateNode3 add an equivalent node three ways: through the
        /// control's factory overload, through a constructed Node, or through a Node set up with
        /// Location and Size. CreateNodeAndLink uses the third.
        /// </summary>
        Node CreateNode1(double left, double top, double width, double height)
        {
            return addflow.AddNode(left, top, width, height);
        }

        Node CreateNode2(double left, double top, double width, double height)
        {
            var node = new Node(left, top, width, height);
            addflow.AddNode(node);
            return node;
        }

        Node CreateNode3(double left, double top, double width, double height)
        {
            var node = new Node();
            node.Location = new Point(left, top);
            node.Size = new Size(width, height);
            addflow.AddNode(node);
            return node;
        }

        #endregion


    }
}
