/*
 * Builds two rectangular nodes joined by one link and places two of the link's points at fixed
 * offsets from the nodes' locations. Any node passed to the NodeCreated handler is sized to 100 by
 * 200.
 */
using Norritia.WPF.Flow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Annotations;

namespace DemoFlow
{
    public partial class Connectors : Page
    {
        public Connectors()
        {
            this.InitializeComponent();
            this.addflow.ApplyTemplate();
            this.CreateDiagram();
        }

        void addflow_NodeCreated(object sender, NodeCreatedEventArgs e)
        {
            e.Node.Size = new Size(100, 200);
        }

        void CreateDiagram()
        {
            // Assigned before the AddNode calls, so the rectangle geometry is already in place
            // when they run.
            addflow.NodeModel.Geometry = new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(0, 0, 64, 64));
            Node org = addflow.AddNode(100, 40, 100, 200);
            Node dst = addflow.AddNode(600, 100, 100, 200);
            Link link = addflow.AddLink(org, dst);
            // The points are derived from each node's location. With org at (100, 40), point 0
            // lands at (187.5, 97.5), which is 12.5 in from its right side given the width of 100
            // passed above. With dst at (600, 100), point 3 lands at (612.5, 217.5).
            link.SetPoint(new System.Windows.Point(org.Location.X + 100 - 12.5, org.Location.Y + 57.5), 0);
            link.SetPoint(new System.Windows.Point(dst.Location.X + 12.5, dst.Location.Y + 117.5), 3);
        }
    }
}
