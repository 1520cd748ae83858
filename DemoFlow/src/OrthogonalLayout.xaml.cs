/*
 * Builds a thirty-two-node unlabelled directed graph in the page's AddFlow control when the page
 * opens, and rearranges it with the library's orthogonal grid layout on each click of the layout
 * button. CreateDiagram first sets the node geometry and the link corner size on the control's
 * models, then adds small square nodes through AddNode and joins them by index through AddLink.
 * The click handler parses margins, grid spacing and node size ratio, casts the orientation combo
 * selection to the enum, and runs the layout between TaskManager.BeginAction and EndAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Linq;

using Norritia.WPF.Flow;
using Norritia.WPF.Flow.Layout;

namespace DemoFlow
{
    public partial class OrthogonalLayout : Page
    {
        public OrthogonalLayout()
        {
            InitializeComponent();
            addflow.ApplyTemplate(); // necessary for scrollbar position
            CreateDiagram();
        }

        private void CreateDiagram()
        {
            // Both model settings are assigned before any node or link below is created; the model
            // geometry is a 64 by 64 rectangle, while each node below is given 20 by 20.
            addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
            addflow.LinkModel.RoundedCornerSize = 20;
            // Each call creates a 20 by 20 node with no text; every left value is a multiple of 20
            // between 20 and 580, and the top values run from 20 to 360.
            AddNode(addflow, 580, 240, 20, 20);
            AddNode(addflow, 500, 340, 20, 20);
            AddNode(addflow, 360, 360, 20, 20);
            AddNode(addflow, 220, 360, 20, 20);
            AddNode(addflow, 60, 320, 20, 20);
            AddNode(addflow, 540, 280, 20, 20);
            AddNode(addflow, 420, 280, 20, 20);
            AddNode(addflow, 340, 280, 20, 20);
            AddNode(addflow, 260, 280, 20, 20);
            AddNode(addflow, 540, 220, 20, 20);
            AddNode(addflow, 420, 220, 20, 20);
            AddNode(addflow, 180, 216, 20, 20);
            AddNode(addflow, 100, 240, 20, 20);
            AddNode(addflow, 500, 180, 20, 20);
            AddNode(addflow, 380, 180, 20, 20);
            AddNode(addflow, 120, 180, 20, 20);
            AddNode(addflow, 20, 200, 20, 20);
            AddNode(addflow, 540, 140, 20, 20);
            AddNode(addflow, 480, 120, 20, 20);
            AddNode(addflow, 320, 120, 20, 20);
            AddNode(addflow, 220, 140, 20, 20);
            AddNode(addflow, 80, 140, 20, 20);
            AddNode(addflow, 20, 120, 20, 20);
            AddNode(addflow, 580, 100, 20, 20);
            AddNode(addflow, 520, 80, 20, 20);
            AddNode(addflow, 260, 80, 20, 20);
            AddNode(addflow, 100, 60, 20, 20);
            AddNode(addflow, 20, 60, 20, 20);
            AddNode(addflow, 460, 40, 20, 20);
            AddNode(addflow, 340, 40, 20, 20);
            AddNode(addflow, 580, 20, 20, 20);
            AddNode(addflow, 180, 20, 20, 20);
            // If Items keeps the order of the AddNode calls, nodes[0] is the node at 580,240 and
            // nodes[31] the one at 180,20; the links below name nodes only by these indexes.
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();
            // Forty-nine directed links, origin first; they include cycles, for example nodes[1]
            // to nodes[5] to nodes[10] to nodes[6] and back to nodes[1].
            AddLink(addflow, nodes[4], nodes[3]); AddLink(addflow, nodes[3], nodes[2]);
            AddLink(addflow, nodes[1], nodes[5]); AddLink(addflow, nodes[6], nodes[1]);
            AddLink(addflow, nodes[5], nodes[10]); AddLink(addflow, nodes[10], nodes[6]);
            AddLink(addflow, nodes[20], nodes[25]); AddLink(addflow, nodes[25], nodes[31]);
            AddLink(addflow, nodes[31], nodes[26]); AddLink(addflow, nodes[25], nodes[29]);
            AddLink(addflow, nodes[24], nodes[28]); AddLink(addflow, nodes[11], nodes[8]);
            AddLink(addflow, nodes[7], nodes[8]); AddLink(addflow, nodes[31], nodes[29]);
            AddLink(addflow, nodes[29], nodes[28]); AddLink(addflow, nodes[19], nodes[20]);
            AddLink(addflow, nodes[11], nodes[20]); AddLink(addflow, nodes[19], nodes[7]);
            AddLink(addflow, nodes[14], nodes[18]); AddLink(addflow, nodes[14], nodes[19]);
            AddLink(addflow, nodes[14], nodes[7]); AddLink(addflow, nodes[26], nodes[11]);
            AddLink(addflow, nodes[29], nodes[19]); AddLink(addflow, nodes[28], nodes[18]);
            AddLink(addflow, nodes[10], nodes[18]); AddLink(addflow, nodes[3], nodes[8]);
            AddLink(addflow, nodes[2], nodes[7]); AddLink(addflow, nodes[11], nodes[4]);
            AddLink(addflow, nodes[26], nodes[21]); AddLink(addflow, nodes[21], nodes[15]);
            AddLink(addflow, nodes[15], nodes[12]); AddLink(addflow, nodes[12], nodes[4]);
            AddLink(addflow, nodes[21], nodes[16]); AddLink(addflow, nodes[16], nodes[4]);
            AddLink(addflow, nodes[24], nodes[17]); AddLink(addflow, nodes[17], nodes[13]);
            AddLink(addflow, nodes[17], nodes[9]); AddLink(addflow, nodes[13], nodes[9]);
            AddLink(addflow, nodes[9], nodes[5]); AddLink(addflow, nodes[24], nodes[23]);
            AddLink(addflow, nodes[23], nodes[0]); AddLink(addflow, nodes[0], nodes[5]);
            AddLink(addflow, nodes[6], nodes[2]); AddLink(addflow, nodes[30], nodes[28]);
            AddLink(addflow, nodes[30], nodes[23]); AddLink(addflow, nodes[27], nodes[26]);
            AddLink(addflow, nodes[27], nodes[21]); AddLink(addflow, nodes[27], nodes[22]);
            AddLink(addflow, nodes[22], nodes[16]);
        }
        #region Create nodes and links
        //Adds a node at a certain position
        private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
        {
            // Text is passed as null, so these nodes are created without a label string.
            Node node = new Node(left, top, width, height, null, addflow);
            addflow.AddNode(node);
            return node;
        }

        //Adds a link between two nodes
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            // Origin comes first and destination second; the third constructor argument is passed
            // as null.
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link);
            return link;
        }
        #endregion

        #region Layout
        private void buttonLayout_Click(object sender, RoutedEventArgs e)
        {         
            double xmargin, ymargin, xgrid, ygrid;
            int nodesizeratio;
            try
            {
                // Parsed with the current culture, so the accepted decimal separator depends on
                // system settings.
                xmargin = double.Parse(textBoxOFlowXMargin.Text);
                ymargin = double.Parse(textBoxOFlowYMargin.Text);
                // Grid X and Y spacing are parsed separately and later combined into one Size for
                // the layout.
                xgrid = double.Parse(textBoxOFlowXGrid.Text);
                ygrid = double.Parse(textBoxOFlowYGrid.Text);
                // The text is parsed as a short, so anything outside -32768 to 32767 is reported
                // before the layout starts.
                nodesizeratio = short.Parse(textBoxOFlowNodeSizeRatio.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message, this.Title);
                return;
            }
            // The cast relies on the combo items North, East, South, West being listed in the same
            // order as the Orientation values.
            Norritia.WPF.Flow.Layout.Orientation orientation = (Norritia.WPF.Flow.Layout.Orientation)comboBoxOFlowOrientation.SelectedIndex;
            // All parsing finishes before BeginAction, so rejected text returns without opening an
            // action, and EndAction follows the layout call directly.
            addflow.TaskManager.BeginAction(1002);
            // The argument order is orientation, grid size, ratio, then margins; both Size values
            // take two doubles, so swapping them would still compile but would exchange grid
            // spacing and margins.
            LayoutFlow.OrthogonalGridLayout(addflow, orientation, new Size(xgrid, ygrid), 
                nodesizeratio, new Size(xmargin, ymargin));
            addflow.TaskManager.EndAction();
        }
        #endregion
    }
}
