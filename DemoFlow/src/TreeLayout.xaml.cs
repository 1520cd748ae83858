/*
 * Builds a twenty-five-node tree in the page's AddFlow control when the page opens, then
 * rearranges it with the library's tree layout on each click of the layout button. CreateDiagram
 * adds unlabelled 30 by 30 nodes through AddNode and connects them by index through AddLink. The
 * click handler parses margins and distances, casts the drawing style and orientation combo
 * selections to their enums, and runs the layout between TaskManager.BeginAction and EndAction,
 * reporting any exception the layout throws.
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
    public partial class TreeLayout : Page
    {
        public TreeLayout()
        {
            InitializeComponent();
            addflow.ApplyTemplate(); // necessary for scrollbar position
            // CreateDiagram is declared further down, but it runs here once, after the template
            // has been applied.
            CreateDiagram();
        }

        #region Layout
        private void buttonLayout_Click(object sender, RoutedEventArgs e)
        {         
            double xmargin, ymargin, vertexdist, layerdist;
            try
            {
                // double.Parse uses the current culture, so the decimal separator these boxes
                // accept depends on system settings.
                xmargin = double.Parse(textBoxTFlowXMargin.Text);
                ymargin = double.Parse(textBoxTFlowYMargin.Text);
                vertexdist = double.Parse(textBoxTFlowVertexDistance.Text);
                layerdist = double.Parse(textBoxTFlowLayerDistance.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message, this.Title);
                return;
            }
            Norritia.WPF.Flow.Layout.Orientation orientation = (Norritia.WPF.Flow.Layout.Orientation)comboBoxTFlowOrientation.SelectedIndex;
            // Like the orientation, the drawing style comes from a direct cast of the combo
            // position, so index 0 gives the member whose value is 0.
            TreeDrawingStyle drawingstyle = (TreeDrawingStyle)comboBoxTFlowDrawingStyle.SelectedIndex;
            // Parsing finishes before BeginAction, so invalid text returns before any action is
            // opened.
            addflow.TaskManager.BeginAction(1002);
            try
            {
                // The arguments go layer distance, vertex distance, style, orientation, then
                // margins; the surrounding catch keeps EndAction reachable when the layout throws.
                LayoutFlow.TreeLayout(addflow, layerdist, vertexdist, 
                    drawingstyle, orientation, new Size(xmargin, ymargin));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title);
            }
            addflow.TaskManager.EndAction();
        }
        #endregion

        private void CreateDiagram()
        {
            // These are the starting positions only; every node is 30 by 30 and has no text.
            AddNode(addflow, 322, 297, 30, 30);
            AddNode(addflow, 286, 361, 30, 30);
            AddNode(addflow, 196, 356, 30, 30);
            AddNode(addflow, 248, 305, 30, 30);
            AddNode(addflow, 127, 341, 30, 30);
            AddNode(addflow, 71, 296, 30, 30);
            AddNode(addflow, 122, 290, 30, 30);
            AddNode(addflow, 134, 246, 30, 30);
            AddNode(addflow, 231, 269, 30, 30);
            AddNode(addflow, 188, 235, 30, 30);
            AddNode(addflow, 329, 248, 30, 30);
            AddNode(addflow, 60, 205, 30, 30);
            AddNode(addflow, 119, 183, 30, 30);
            AddNode(addflow, 256, 196, 30, 30);
            AddNode(addflow, 353, 165, 30, 30);
            AddNode(addflow, 307, 151, 30, 30);
            AddNode(addflow, 263, 152, 30, 30);
            AddNode(addflow, 196, 156, 30, 30);
            AddNode(addflow, 152, 130, 30, 30);
            AddNode(addflow, 112, 112, 30, 30);
            AddNode(addflow, 63, 108, 30, 30);
            AddNode(addflow, 220, 79, 30, 30);
            AddNode(addflow, 165, 40, 30, 30);
            AddNode(addflow, 108, 63, 30, 30);
            AddNode(addflow, 263, 97, 30, 30);
            
            
            // If Items keeps the order of the AddNode calls, nodes[13], placed at 256,196, is the
            // root of the tree built below.
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();
            // There are twenty-four links for twenty-five nodes: every node except nodes[13] is
            // the destination of exactly one link, and every node can be reached from nodes[13],
            // for example along 13-9-8-3-0.
            AddLink(addflow, nodes[6], nodes[5]); AddLink(addflow, nodes[6], nodes[4]);
            AddLink(addflow, nodes[7], nodes[12]); AddLink(addflow, nodes[7], nodes[6]);
            AddLink(addflow, nodes[9], nodes[7]); AddLink(addflow, nodes[19], nodes[22]);
            AddLink(addflow, nodes[19], nodes[23]); AddLink(addflow, nodes[19], nodes[20]);
            AddLink(addflow, nodes[19], nodes[11]); AddLink(addflow, nodes[9], nodes[8]);
            AddLink(addflow, nodes[8], nodes[3]); AddLink(addflow, nodes[3], nodes[2]);
            AddLink(addflow, nodes[3], nodes[1]); AddLink(addflow, nodes[3], nodes[0]);
            AddLink(addflow, nodes[13], nodes[17]); AddLink(addflow, nodes[13], nodes[9]);
            AddLink(addflow, nodes[17], nodes[16]); AddLink(addflow, nodes[17], nodes[18]);
            AddLink(addflow, nodes[18], nodes[21]); AddLink(addflow, nodes[18], nodes[19]);
            AddLink(addflow, nodes[15], nodes[14]); AddLink(addflow, nodes[15], nodes[10]);
            AddLink(addflow, nodes[16], nodes[15]); AddLink(addflow, nodes[16], nodes[24]);
        }
        #region Create nodes and links
        //Adds a node at a certain position
        private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
        {
            // The node is built against the same control it is added to, and its text is passed as
            // null.
            Node node = new Node(left, top, width, height, null, addflow);
            addflow.AddNode(node);
            return node;
        }

        //Adds a link between two nodes
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            // The link runs from org, the parent, to dst, the child, which is the direction the
            // links above rely on.
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link);
            return link;
        }
        #endregion
    }
}
