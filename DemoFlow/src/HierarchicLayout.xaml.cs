/*
 * Builds a fixed sixteen-node directed diagram in the page's AddFlow control when the page is
 * constructed, then rearranges it with the library's hierarchic layout each time the layout button
 * is clicked. The constructor calls InitializeComponent, ApplyTemplate and CreateDiagram in that
 * order, so the control and its template exist before any node is added. CreateDiagram places
 * labelled nodes through AddNode, then reads them back from addflow.Items and joins them by index
 * through AddLink. The click handler parses the option text boxes, casts the orientation combo
 * selection to the enum, and runs the layout between TaskManager.BeginAction and EndAction.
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
    public partial class HierarchicLayout : Page
    {
        public HierarchicLayout()
        {
            InitializeComponent();
            addflow.ApplyTemplate(); // necessary for scrollbar position
            CreateDiagram(addflow);
        }

        /// <summary>
        /// The control arrives as a parameter; the constructor passes the page's own addflow field,
        /// so both names refer to the same control here.
        /// </summary>
        private void CreateDiagram(AddFlow addflow)
        {
            addflow.LinkModel.RoundedCornerSize=20;
                        // Each node is 30 by 30 at the given left and top and is labelled a
                        // through p in call order; these positions are what the page shows before
                        // any layout is run.
                        AddNode(addflow, 111.5, 16, 30, 30, "a");
                        AddNode(addflow, 63.5, 64, 30, 30, "b");
                        AddNode(addflow, 111.5, 64, 30, 30, "c");
                        AddNode(addflow, 155.5, 83.75, 30, 30, "d");
                        AddNode(addflow, 111.5, 112, 30, 30, "e");
                        AddNode(addflow, 239.5, 32, 30, 30, "f");
                        AddNode(addflow, 347.5, 32, 30, 30, "g");
                        AddNode(addflow, 31.5, 160, 30, 30, "h");
                        AddNode(addflow, 99.5, 200, 30, 30, "i");
                        AddNode(addflow, 287.5, 180, 30, 30, "j");
                        AddNode(addflow, 175.5, 160, 30, 30, "k");
                        AddNode(addflow, 39.5, 228, 30, 30, "l");
                        AddNode(addflow, 175.5, 208, 30, 30, "m");
                        AddNode(addflow, 140, 276, 30, 30, "n");
                        AddNode(addflow, 224, 296, 30, 30, "o");
                        AddNode(addflow, 344, 236, 30, 30, "p");
            // Links pick nodes by their position among the Node entries of addflow.Items, so if
            // that enumeration follows the AddNode calls, nodes[0] is a and nodes[15] is p, and
            // inserting a node above would shift every later index.
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();
            // Twenty-three directed links, origin first; for example nodes[0] to nodes[5] joins a
            // to f, and nodes[0] is never a destination.
            AddLink(addflow, nodes[0], nodes[1]);  AddLink(addflow, nodes[0], nodes[2]);
            AddLink(addflow, nodes[0], nodes[3]);  AddLink(addflow, nodes[0], nodes[5]);
            AddLink(addflow, nodes[3], nodes[5]);  AddLink(addflow, nodes[3], nodes[6]);
            AddLink(addflow, nodes[1], nodes[7]);  AddLink(addflow, nodes[2], nodes[4]);
            AddLink(addflow, nodes[4], nodes[7]);  AddLink(addflow, nodes[4], nodes[8]);
            AddLink(addflow, nodes[4], nodes[9]);  AddLink(addflow, nodes[4], nodes[10]);
            AddLink(addflow, nodes[5], nodes[9]);  AddLink(addflow, nodes[6], nodes[15]);
            AddLink(addflow, nodes[10], nodes[12]);AddLink(addflow, nodes[12], nodes[15]);
            AddLink(addflow, nodes[12], nodes[14]);AddLink(addflow, nodes[10], nodes[13]);
            AddLink(addflow, nodes[9], nodes[14]); AddLink(addflow, nodes[7], nodes[11]);
            AddLink(addflow, nodes[8], nodes[11]); AddLink(addflow, nodes[11], nodes[13]);
            AddLink(addflow, nodes[6], nodes[9]);
        }

        #region Create nodes and links
        //Adds a node at a certain position
        private Node AddNode(AddFlow addflow, double left, double top, double width, double height, string text)
        {
            // The node is constructed against the same control it is then added to.
            Node node = new Node(left, top, width, height, text, addflow);
            addflow.AddNode(node);
            return node;
        }

        //Adds a link between two nodes
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            // The link runs from org to dst in that direction; the third constructor argument is
            // passed as null.
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link);
            return link;
        }
        #endregion

        #region Layout
        private void buttonLayout_Click(object sender, RoutedEventArgs e)
        {         
            double xmargin, ymargin, vertexdist, layerdist;
            int layerwidth;
            try
            {
                // double.Parse follows the current culture, so the decimal separator these boxes
                // accept depends on system settings.
                xmargin = double.Parse(textBoxHFlowXMargin.Text);
                ymargin = double.Parse(textBoxHFlowYMargin.Text);
                vertexdist = double.Parse(textBoxHFlowVertexDistance.Text);
                layerdist = double.Parse(textBoxHFlowLayerDistance.Text);
                // int.Parse rejects fractional text such as 2.5 and values beyond the int range,
                // and either case lands in the catch below.
                layerwidth = int.Parse(textBoxHFlowLayerWidth.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message, this.Title);
                return;
            }
            // SelectedIndex is cast straight to the enum, so combo position 0 gives the
            // Orientation member whose value is 0, position 1 the member with value 1, and so on.
            Norritia.WPF.Flow.Layout.Orientation orientation = (Norritia.WPF.Flow.Layout.Orientation)comboBoxHFlowOrientation.SelectedIndex;
            // Every value is parsed before BeginAction, so a parse failure returns without opening
            // an action.
            addflow.TaskManager.BeginAction(1002);
            // Both margins travel together as one Size after the layer and vertex distances; layer
            // width goes last.
            LayoutFlow.HierarchicLayout(addflow, layerdist, vertexdist,
                orientation, new Size(xmargin, ymargin), layerwidth);
            addflow.TaskManager.EndAction();
        }
        #endregion
    }
}
