/*
 * Builds a small directed graph of ellipse nodes and rearranges it with a series-parallel layout,
 * alongside editing, undo, print and bird-view controls. Layout settings are parsed from six text
 * boxes plus orientation and drawing-style combo boxes, then applied between BeginAction and
 * EndAction on the TaskManager. A failure in either parsing or the layout call is shown in a
 * message box instead of propagating out of the click handler.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.Automation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using Orientation = Norritia.Silverlight.Flow.Layout.Orientation;

namespace DemoFlow
{
    public partial class PageSeriesParallelLayout : UserControl
    {
        public PageSeriesParallelLayout()
        {
            // InitializeComponent creates addflow and the other named controls, so it must come
            // before CreateDiagram and before the key handler is attached.
            InitializeComponent();
            CreateDiagram();
            KeyDown += PageSeriesParallelLayout_KeyDown;
        }

        void PageSeriesParallelLayout_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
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


        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard ignores a SelectionChanged that arrives before comboBoxMode is assigned.
            // The selected index maps directly onto MouseSelection values.
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;            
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
        /// Parse errors in the text boxes are reported before any action is opened.
        /// </summary>
        private void btnLayout_Click(object sender, RoutedEventArgs e)            
        {
            double leftMargin, topMargin, vertexWidth, vertexHeight, vertexDistance, layerDistance;
            try
            {
                leftMargin = double.Parse(this.textBoxXMargin.Text); 
                topMargin = double.Parse(this.textBoxYMargin.Text);
                vertexWidth = double.Parse(this.textBoxVertexWidth.Text);
                vertexHeight = double.Parse(this.textBoxVertexHeight.Text);
                vertexDistance = double.Parse(this.textBoxVertexDistance.Text);
                layerDistance = double.Parse(this.textBoxLayerDistance.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message);
                return;
            }
            // This combo box and the drawing-style one below are cast by index. Their item order
            // must therefore follow Orientation and SPDrawingStyle respectively.
            Orientation orientation = (Orientation)this.comboBoxOrientation.SelectedIndex;
            SPDrawingStyle drawingStyle = (SPDrawingStyle)comboBoxDrawingStyle.SelectedIndex;

            addflow.TaskManager.BeginAction(1002);

            // A layout exception is caught here so that EndAction below still runs and closes the
            // action opened by BeginAction.
            try
            {
                // Vertex width and height form one Size and the two margins another. layerDistance
                // and vertexDistance are passed as separate numbers.
                LayoutFlow.SeriesParallelLayout(addflow, drawingStyle, orientation, layerDistance, vertexDistance, new Size(vertexWidth, vertexHeight), new Size(leftMargin, topMargin));
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            addflow.TaskManager.EndAction();
        }

        private void CreateDiagram()
        {
            // The node content is set before any AddNode call, and it draws each node as a
            // navy-outlined ellipse with an orange-to-white gradient.
            addflow.XamlNodeContent =
@"<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Navy'><Ellipse.Fill><LinearGradientBrush StartPoint='0,0' EndPoint='1,1'> <LinearGradientBrush.GradientStops><GradientStop Color='Orange' Offset='0' /> <GradientStop Color='White' Offset='1' /></LinearGradientBrush.GradientStops> </LinearGradientBrush></Ellipse.Fill></Ellipse>";

            addflow.AddNode(140, 340, 30, 30);
            addflow.AddNode(350, 320, 30, 30);
            addflow.AddNode(180, 220, 30, 30);
            addflow.AddNode(90, 200, 30, 30);
            addflow.AddNode(20, 200, 30, 30);
            addflow.AddNode(380, 180, 30, 30);
            addflow.AddNode(140, 160, 30, 30);
            addflow.AddNode(230, 120, 30, 30);
            addflow.AddNode(140, 100, 30, 30);
            addflow.AddNode(50, 40, 30, 30);
            addflow.AddNode(160, 20, 30, 30);  

            // nodes[i] is the i-th node added, so nodes[10] is the node at 160, 20 and nodes[0]
            // the node at 140, 340.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // The links give the graph one source, nodes[10], and one sink, nodes[0]. Every path
            // between them is a chain, such as 10 to 7 to 1 to 0 or 10 to 8 to 6 to 2 to 0, while
            // 10 to 5 to 0 and 10 to 4 to 0 are the shortest branches.
            addflow.AddLink(nodes[10], nodes[7]);
            addflow.AddLink(nodes[7], nodes[1]);
            addflow.AddLink(nodes[1], nodes[0]);
            addflow.AddLink(nodes[10], nodes[9]);
            addflow.AddLink(nodes[10], nodes[8]);
            addflow.AddLink(nodes[2], nodes[0]);
            addflow.AddLink(nodes[8], nodes[6]);
            addflow.AddLink(nodes[6], nodes[2]);
            addflow.AddLink(nodes[10], nodes[5]);
            addflow.AddLink(nodes[9], nodes[3]);
            addflow.AddLink(nodes[3], nodes[0]);
            addflow.AddLink(nodes[5], nodes[0]);
            addflow.AddLink(nodes[10], nodes[4]);
            addflow.AddLink(nodes[4], nodes[0]);
        }
    }
}
