/*
 * Builds an eleven-node directed graph of parallel chains between one source and one sink in the
 * page's AddFlow control, then rearranges it with the library's series-parallel layout on each
 * click of the layout button. CreateDiagram adds unlabelled 30 by 30 nodes through AddNode and
 * joins them by index through AddLink. The click handler parses margins, vertex size and
 * distances, casts the orientation and drawing style combo selections to their enums, and runs the
 * layout between TaskManager.BeginAction and EndAction, catching any exception the layout throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;

using Norritia.WPF.Flow;
using Norritia.WPF.Flow.Layout;

namespace DemoFlow
{
    public partial class SeriesParallelLayout : Page
    {
        public SeriesParallelLayout()
        {
            InitializeComponent();
            addflow.ApplyTemplate(); // necessary for scrollbar position
            CreateDiagram();
        }

        private void CreateDiagram()
        {    
            AddNode(addflow, 140, 340, 30, 30);
            AddNode(addflow, 350, 320, 30, 30);
            AddNode(addflow, 180, 220, 30, 30);
            AddNode(addflow, 90, 200, 30, 30);
            AddNode(addflow, 20, 200, 30, 30);
            AddNode(addflow, 380, 180, 30, 30);
            AddNode(addflow, 140, 160, 30, 30);
            AddNode(addflow, 230, 120, 30, 30);
            AddNode(addflow, 140, 100, 30, 30);
            AddNode(addflow, 50, 40, 30, 30);
            AddNode(addflow, 160, 20, 30, 30);
            // If Items keeps the order of the AddNode calls, nodes[10] is the node at 160,20 and
            // nodes[0] the node at 140,340.
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();
            // The fourteen links form five chains from nodes[10] to nodes[0]: 10-7-1-0, 10-9-3-0,
            // 10-8-6-2-0, 10-5-0 and 10-4-0, so nodes[10] is the only node with no incoming link
            // and nodes[0] the only one with no outgoing link.
            AddLink(addflow, nodes[10], nodes[7]); AddLink(addflow, nodes[7], nodes[1]);
            AddLink(addflow, nodes[1], nodes[0]); AddLink(addflow, nodes[10], nodes[9]);
            AddLink(addflow, nodes[10], nodes[8]); AddLink(addflow, nodes[2], nodes[0]);
            AddLink(addflow, nodes[8], nodes[6]); AddLink(addflow, nodes[6], nodes[2]);
            AddLink(addflow, nodes[10], nodes[5]); AddLink(addflow, nodes[9], nodes[3]);
            AddLink(addflow, nodes[3], nodes[0]); AddLink(addflow, nodes[5], nodes[0]);
            AddLink(addflow, nodes[10], nodes[4]); AddLink(addflow, nodes[4], nodes[0]);
        }
        #region Create nodes and links
        //Adds a node at a certain position
        private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
        {
            Node node = new Node(left, top, width, height, null, addflow);
            addflow.AddNode(node);
            return node;
        }

        //Adds a link between two nodes
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link);
            return link;
        }
        #endregion

        #region Layout
        private void buttonLayout_Click(object sender, RoutedEventArgs e)
        {         
            double xmargin, ymargin, width, height, vertexdist, layerdist;
            try
            {
                xmargin = double.Parse(textBoxSPFlowXMargin.Text);
                ymargin = double.Parse(textBoxSPFlowYMargin.Text);
                // Vertex width and height become one Size, passed separately from the margin Size.
                width = double.Parse(textBoxSPFlowVertexWidth.Text);
                height = double.Parse(textBoxSPFlowVertexHeight.Text);
                vertexdist = double.Parse(textBoxSPFlowVertexDistance.Text);
                layerdist = double.Parse(textBoxSPFlowLayerDistance.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message, this.Title);
                return;
            }
            Norritia.WPF.Flow.Layout.Orientation orientation = (Norritia.WPF.Flow.Layout.Orientation)comboBoxSPFlowOrientation.SelectedIndex;
            // The drawing style is cast from its combo position the same way as the orientation,
            // so index 0 gives the member whose value is 0.
            SPDrawingStyle style = (SPDrawingStyle)comboBoxSPFlowDrawingStyle.SelectedIndex;
            addflow.TaskManager.BeginAction(1002);
            // The layout's exceptions are caught here instead of propagating, so EndAction below
            // still runs after a failed layout and closes the action opened by BeginAction.
            try
            {
                // The distances are passed layer first and vertex second, the reverse of the order
                // they are parsed above.
                LayoutFlow.SeriesParallelLayout(addflow, style,
                    orientation, layerdist, vertexdist, new Size(width, height), new Size(xmargin, ymargin));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title);
            }
            addflow.TaskManager.EndAction();
        }
        #endregion
    }
}
