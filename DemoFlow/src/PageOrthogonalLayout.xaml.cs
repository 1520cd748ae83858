/*
 * Builds a fixed graph of small square nodes, lets the user edit it with toolbar buttons and the
 * Delete key, and rearranges it with an orthogonal grid layout. The constructor fills the diagram
 * once. Every handler then works on the same addflow control, so clearing or deleting changes what
 * the next layout receives. Layout settings come from four margin and grid text boxes, a
 * size-ratio box and an orientation combo box. They are parsed together and applied between
 * BeginAction and EndAction on the TaskManager that the Undo and Redo buttons also call.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.Automation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using Orientation = Norritia.Silverlight.Flow.Layout.Orientation;

namespace DemoFlow
{
    public partial class PageOrthogonalLayout : UserControl
    {
        public PageOrthogonalLayout()
        {
            // InitializeComponent has to run first because it creates the named controls, such as
            // addflow, that CreateDiagram and every handler use.
            InitializeComponent();
            CreateDiagram();
            // Pressing Delete gives the same result as btnDelete_Click.
            KeyDown += PageOrthogonalLayout_KeyDown;
        }

        void PageOrthogonalLayout_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any other key is ignored.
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


        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips a SelectionChanged raised before comboBoxMode has been assigned.
            // SelectedIndex is cast straight to MouseSelection, so the combo box items must be
            // listed in the enum's order.
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;            
        }


        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            // Checking the box shows the bird view with the fixed arguments 900 and 25, and
            // unchecking it hides the bird view.
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        /// <summary>
        /// Reads every layout parameter from the side panel as typed text. Empty or non-numeric
        /// text is reported and nothing is laid out. The node size ratio must also fit in a 16-bit
        /// integer before it is widened to int.
        /// </summary>
        private void btnLayout_Click(object sender, RoutedEventArgs e)            
        {
            double leftMargin, topMargin, gridSizeX, gridSizeY;
            int maxBoundingBoxMeasure;
            try
            {
                leftMargin = double.Parse(this.textBoxXMargin.Text); 
                topMargin = double.Parse(this.textBoxYMargin.Text);
                gridSizeX = double.Parse(this.textBoxXGrid.Text);
                gridSizeY = double.Parse(this.textBoxYGrid.Text);
                // Int16.Parse throws OverflowException for values outside -32768 to 32767. Typing
                // 40000 therefore ends in the catch below, just like non-numeric text, while 8
                // parses and is widened to the int 8.
                maxBoundingBoxMeasure = Int16.Parse(this.textBoxNodeSizeRatio.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message);
                return;
            }
            // SelectedIndex is cast to the layout Orientation enum, so the order of the combo box
            // items must match the enum's values.
            Orientation orientation = (Orientation)this.comboBoxOrientation.SelectedIndex;

            // BeginAction and EndAction bracket the layout call on the same TaskManager that
            // btnUndo_Click and btnRedo_Click call.
            addflow.TaskManager.BeginAction(1002);
            // Each pair of boxes is packed into a Size, grid first and margins last. For example,
            // an X grid of 20 and a Y grid of 30 give Size(20, 30).
            LayoutFlow.OrthogonalGridLayout(addflow, orientation, new Size(gridSizeX,gridSizeY), maxBoundingBoxMeasure, new Size(leftMargin, topMargin));
            addflow.TaskManager.EndAction();
        }

        /// <summary>
        /// Sets the node content first, then adds the nodes, then adds links that refer to nodes by
        /// their position among addflow's Node children. Every AddNode call passes 20, 20 as its
        /// last two arguments.
        /// </summary>
        private void CreateDiagram()
        {
            // We can provide a XAML as string (fill AddFlow.XamlNodeContent) for the node

            addflow.XamlNodeContent =
@"<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' />";


            // How to add a node to the drawing?

            addflow.AddNode(580, 240, 20, 20);
            addflow.AddNode(500, 340, 20, 20);
            addflow.AddNode(360, 360, 20, 20);
            addflow.AddNode(220, 360, 20, 20);
            addflow.AddNode(60, 320, 20, 20);
            addflow.AddNode(540, 280, 20, 20);
            addflow.AddNode(420, 280, 20, 20);
            addflow.AddNode(340, 280, 20, 20);
            addflow.AddNode(260, 280, 20, 20);
            addflow.AddNode(540, 220, 20, 20);
            addflow.AddNode(420, 220, 20, 20);
            addflow.AddNode(180, 216, 20, 20);
            addflow.AddNode(100, 240, 20, 20);
            addflow.AddNode(500, 180, 20, 20);
            addflow.AddNode(380, 180, 20, 20);
            addflow.AddNode(120, 180, 20, 20);
            addflow.AddNode(20, 200, 20, 20);
            addflow.AddNode(540, 140, 20, 20);
            addflow.AddNode(480, 120, 20, 20);
            addflow.AddNode(320, 120, 20, 20);
            addflow.AddNode(220, 140, 20, 20);
            addflow.AddNode(80, 140, 20, 20);
            addflow.AddNode(20, 120, 20, 20);
            addflow.AddNode(580, 100, 20, 20);
            addflow.AddNode(520, 80, 20, 20);
            addflow.AddNode(260, 80, 20, 20);
            addflow.AddNode(100, 60, 20, 20);
            addflow.AddNode(20, 60, 20, 20);
            addflow.AddNode(460, 40, 20, 20);
            addflow.AddNode(340, 40, 20, 20);
            addflow.AddNode(580, 20, 20, 20);
            addflow.AddNode(180, 20, 20, 20);

            // The indices follow the order of the Node children, and the links below rely on that
            // order matching the AddNode calls. With that order, nodes[0] is the node added at
            // 580, 240 and nodes[31] the one at 180, 20, and every index used below lies between 0
            // and 31.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // Each AddLink joins the first node to the second, and a node can have several links.
            // For example, nodes[4] links out to nodes[3] and receives links from nodes[11],
            // nodes[12] and nodes[16].
            addflow.AddLink(nodes[4], nodes[3]);
            addflow.AddLink(nodes[3], nodes[2]);
            addflow.AddLink(nodes[1], nodes[5]);
            addflow.AddLink(nodes[6], nodes[1]);
            addflow.AddLink(nodes[5], nodes[10]);
            addflow.AddLink(nodes[10], nodes[6]);
            addflow.AddLink(nodes[20], nodes[25]);
            addflow.AddLink(nodes[25], nodes[31]);
            addflow.AddLink(nodes[31], nodes[26]);
            addflow.AddLink(nodes[25], nodes[29]);
            addflow.AddLink(nodes[24], nodes[28]);
            addflow.AddLink(nodes[11], nodes[8]);
            addflow.AddLink(nodes[7], nodes[8]);
            addflow.AddLink(nodes[31], nodes[29]);
            addflow.AddLink(nodes[29], nodes[28]);
            addflow.AddLink(nodes[19], nodes[20]);
            addflow.AddLink(nodes[11], nodes[20]);
            addflow.AddLink(nodes[19], nodes[7]);
            addflow.AddLink(nodes[14], nodes[18]);
            addflow.AddLink(nodes[14], nodes[19]);
            addflow.AddLink(nodes[14], nodes[7]);
            addflow.AddLink(nodes[26], nodes[11]);
            addflow.AddLink(nodes[29], nodes[19]);
            addflow.AddLink(nodes[28], nodes[18]);
            addflow.AddLink(nodes[10], nodes[18]);
            addflow.AddLink(nodes[3], nodes[8]);
            addflow.AddLink(nodes[2], nodes[7]);
            addflow.AddLink(nodes[11], nodes[4]);
            addflow.AddLink(nodes[26], nodes[21]);
            addflow.AddLink(nodes[21], nodes[15]);
            addflow.AddLink(nodes[15], nodes[12]);
            addflow.AddLink(nodes[12], nodes[4]);
            addflow.AddLink(nodes[21], nodes[16]);
            addflow.AddLink(nodes[16], nodes[4]);
            addflow.AddLink(nodes[24], nodes[17]);
            addflow.AddLink(nodes[17], nodes[13]);
            addflow.AddLink(nodes[17], nodes[9]);
            addflow.AddLink(nodes[13], nodes[9]);
            addflow.AddLink(nodes[9], nodes[5]);
            addflow.AddLink(nodes[24], nodes[23]);
            addflow.AddLink(nodes[23], nodes[0]);
            addflow.AddLink(nodes[0], nodes[5]);
            addflow.AddLink(nodes[6], nodes[2]);
            addflow.AddLink(nodes[30], nodes[28]);
            addflow.AddLink(nodes[30], nodes[23]);
            addflow.AddLink(nodes[27], nodes[26]);
            addflow.AddLink(nodes[27], nodes[21]);
            addflow.AddLink(nodes[27], nodes[22]);
            addflow.AddLink(nodes[22], nodes[16]);                                            

        }
    }
}
