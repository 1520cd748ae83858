/*
 * Builds a small network diagram of five image nodes joined in a ring, and connects the toolbar
 * buttons, the mode combo box, the bird-view checkbox and the Delete key to the addflow control.
 * The constructor calls InitializeComponent before CreateDiagram because CreateDiagram uses the
 * addflow field that the markup creates. Each button handler forwards to a single addflow or
 * TaskManager call, and printing goes through Helpers.PrintDiagram.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;

namespace DemoFlow
{
    public partial class PageNetwork : UserControl
    {
        /// <summary>
        /// XAML for a rectangle with transparent fill and stroke. CreateDiagram assigns it to
        /// addflow.XamlNodeContent before adding any node, so the node shapes draw nothing visible
        /// and only their images and text show.
        /// </summary>
        string xamlNodeContent = "<Rectangle " +
            "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "Fill='Transparent' Stroke='Transparent' />";

        public PageNetwork()
        {
            InitializeComponent();
            CreateDiagram();

            this.KeyDown += new KeyEventHandler(PageNetwork_KeyDown);
        }

        void PageNetwork_KeyDown(object sender, KeyEventArgs e)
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
            // The null check matters because SelectionChanged can fire while InitializeComponent
            // is still loading the markup, before comboBoxMode is assigned. The cast maps
            // SelectedIndex straight onto MouseSelection, so the order of the combo items must
            // match the enum order.
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value expects a two-state checkbox, because reading Value when IsChecked
            // is null throws.
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        private void CreateDiagram()
        {
            addflow.XamlNodeContent = xamlNodeContent;

            Uri uriComputer = new Uri("../Images/computer.png", UriKind.Relative);
            Uri uriPrinter = new Uri("../Images/printer.png", UriKind.Relative);
            Uri uriUsers = new Uri("../Images/users.png", UriKind.Relative);

            // persons - network
            addflow.AddNode(30, 135, 50, 70, "Paul");
            addflow.AddNode(180, 30, 50, 70, "Vera");
            addflow.AddNode(435, 105, 50, 70, "Chang");
            addflow.AddNode(375, 255, 50, 50, "");
            addflow.AddNode(135, 270, 50, 50, "");
            // The indexes below rely on Children listing these five nodes in the order they were
            // added: 0 Paul, 1 Vera, 2 Chang, 3 and 4 the two unnamed nodes.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            nodes[0].ImageUri = uriComputer; 
            nodes[1].ImageUri = uriComputer; 
            nodes[2].ImageUri = uriComputer; 
            nodes[3].ImageUri = uriPrinter; 
            nodes[4].ImageUri = uriUsers; 

            // network connections
            addflow.AddLink(nodes[0], nodes[1]);
            addflow.AddLink(nodes[1], nodes[2]);
            addflow.AddLink(nodes[2], nodes[3]);
            addflow.AddLink(nodes[3], nodes[4]);
            addflow.AddLink(nodes[4], nodes[0]);
        }
    }
}
