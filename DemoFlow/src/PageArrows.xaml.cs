/*
 * Builds a fixed showcase diagram in which each of fourteen link arrow styles is drawn on its own
 * horizontal link, and wires the page's toolbar and keyboard to the diagram control. The
 * constructor loads the markup, then fills the diagram, then listens for keys. Every button
 * handler forwards straight to a command of the diagram control, with undo and redo going through
 * its TaskManager. The only state is the addflow control itself, which all the handlers share.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using Norritia.AlgoFlow;
using Norritia.Silverlight.Arrows;

namespace DemoFlow
{
    public partial class PageArrows : UserControl
    {
        public PageArrows()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it needs the addflow control that the markup
            // creates and assigns to the field.
            CreateDiagram();
            // permit to use keyboard
            this.KeyDown += new KeyEventHandler(PageArrows_KeyDown);

        }

        void PageArrows_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Delete key is handled; it runs the same diagram Delete command as the
            // Delete button, and any other key is ignored.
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
            // Undo and redo are routed through the diagram's TaskManager rather than through
            // methods on the diagram itself.
            this.addflow.TaskManager.Undo();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            this.addflow.TaskManager.Redo();
        }

        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box index is cast straight to MouseSelection, so the order of its items
            // must match the enum's values: index 0 maps to the value 0, index 1 to 1, and so on.
            // The null check covers the event firing while the markup is still loading, before the
            // comboBoxMode field is assigned.
            if (this.comboBoxMode != null)
                this.addflow.MouseSelection = (MouseSelection)this.comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(this.addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            // The check box state alone decides the view: checked shows the bird view with the
            // arguments 900 and 25, and unchecked hides it.
            if ((bool)this.checkBirdView.IsChecked)
                this.addflow.BirdView.Show(900, 25);
            else
                this.addflow.BirdView.Hide();
        }

        /// <summary>
        /// create nodes and links
        /// </summary>
        private void CreateDiagram()
        {
            // Lays out 28 nodes of 40 by 40 in two columns, x = 50 and x = 300, with one pair per
            // row from y = 50 to y = 700 in steps of 50. Each left node therefore faces the right
            // node of its own row.
            this.addflow.AddNode(50, 50, 40, 40);
            this.addflow.AddNode(300, 50, 40, 40);

            this.addflow.AddNode(50, 100, 40, 40);
            this.addflow.AddNode(300, 100, 40, 40);

            this.addflow.AddNode(50, 150, 40, 40);
            this.addflow.AddNode(300, 150, 40, 40);

            this.addflow.AddNode(50, 200, 40, 40);
            this.addflow.AddNode(300, 200, 40, 40);

            this.addflow.AddNode(50, 250, 40, 40);
            this.addflow.AddNode(300, 250, 40, 40);

            this.addflow.AddNode(50, 300, 40, 40);
            this.addflow.AddNode(300, 300, 40, 40);

            this.addflow.AddNode(50, 350, 40, 40);
            this.addflow.AddNode(300, 350, 40, 40);

            this.addflow.AddNode(50, 400, 40, 40);
            this.addflow.AddNode(300, 400, 40, 40);

            this.addflow.AddNode(50, 450, 40, 40);
            this.addflow.AddNode(300, 450, 40, 40);

            this.addflow.AddNode(50, 500, 40, 40);
            this.addflow.AddNode(300, 500, 40, 40);

            this.addflow.AddNode(50, 550, 40, 40);
            this.addflow.AddNode(300, 550, 40, 40);

            this.addflow.AddNode(50, 600, 40, 40);
            this.addflow.AddNode(300, 600, 40, 40);

            this.addflow.AddNode(50, 650, 40, 40);
            this.addflow.AddNode(300, 650, 40, 40);

            this.addflow.AddNode(50, 700, 40, 40);
            this.addflow.AddNode(300, 700, 40, 40);

            // OfType keeps only the nodes. The pairing below relies on Children listing them in
            // the order they were added, which puts the pair for row k at indices 2k and 2k+1; for
            // example, nodes[4] and nodes[5] both sit at y = 150.
            Node[] nodes = this.addflow.Children.OfType<Node>().ToArray();
            // Each link joins one row's pair and carries its style's name as text. It uses the
            // same style at both its origin and destination ends, so the two heads can be
            // compared.
            Link link = this.addflow.AddLink(nodes[0], nodes[1], "Arrow");
            link.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Arrow);
            link.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Arrow);

            Link link2 = this.addflow.AddLink(nodes[2], nodes[3], "Arrow2");
            link2.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Arrow2);
            link2.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Arrow2);

            Link link3 = this.addflow.AddLink(nodes[4], nodes[5], "Circle");
            link3.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Circle);
            link3.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Circle);

            Link link4 = this.addflow.AddLink(nodes[6], nodes[7], "Fork");
            link4.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Fork);
            link4.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Fork);

            Link link5 = this.addflow.AddLink(nodes[8], nodes[9], "ClosedFork");
            link5.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.ClosedFork);
            link5.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.ClosedFork);

            Link link6 = this.addflow.AddLink(nodes[10], nodes[11], "Losange");
            link6.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Losange);
            link6.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Losange);

            Link link7 = this.addflow.AddLink(nodes[12], nodes[13], "Many");
            link7.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Many);
            link7.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.Many);

            Link link8 = this.addflow.AddLink(nodes[14], nodes[15], "ManyOptional");
            // The optional styles get a 16 by 8 head at each end instead of the default size, set
            // alongside the geometry.
            link8.ArrowOrgWidth = 16;
            link8.ArrowOrgHeight = 8;
            link8.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.ManyOptional);
            link8.ArrowDstWidth = 16;
            link8.ArrowDstHeight = 8;
            link8.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.ManyOptional);

            Link link9 = this.addflow.AddLink(nodes[16], nodes[17], "One");
            link9.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.One);
            link9.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.One);

            Link link10 = this.addflow.AddLink(nodes[18], nodes[19], "OneOptional");
            // Same 16 by 8 head size at both ends as the ManyOptional link.
            link10.ArrowOrgWidth = 16;
            link10.ArrowOrgHeight = 8;
            link10.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OneOptional);
            link10.ArrowDstWidth = 16;
            link10.ArrowDstHeight = 8;
            link10.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OneOptional);

            Link link11 = this.addflow.AddLink(nodes[20], nodes[21], "OneOrMany");
            link11.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OneOrMany);
            link11.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OneOrMany);

            Link link12 = this.addflow.AddLink(nodes[22], nodes[23], "OpenedArrow");
            link12.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OpenedArrow);
            link12.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OpenedArrow);

            Link link13 = this.addflow.AddLink(nodes[24], nodes[25], "HalfArrow");
            link13.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.HalfArrow);
            link13.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.HalfArrow);

            // Last of the fourteen styles, on the bottom row at y = 700.
            Link link14 = this.addflow.AddLink(nodes[26], nodes[27], "OpenedHalfArrow");
            link14.ArrowOrgGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OpenedHalfArrow);
            link14.ArrowDstGeometry = PredefinedArrow.GetLinkArrowGeometry(LinkArrowStyle.OpenedHalfArrow);
        }
    }
}
