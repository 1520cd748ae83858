/*
 * Displays a small state diagram of development phases in the flow control and lets the user edit
 * it, undo and redo, print, and switch to a bird view. The field selectedItem records the item
 * highlighted for the current selection; the selection handler clears the old item's red text and
 * glow and then marks the first selected item. The same field is used when a context handle is
 * clicked, so a browser prompt sets the text of that item. CreateDiagram adds five nodes and
 * labelled links, many with two set points, and attaches a Loaded handler that gives the text box
 * of each labelled link a border.
 */
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;

namespace DemoFlow
{
    public partial class PageStateDiagram : UserControl
    {
        /// <summary>
        /// Holds at most one item, the one currently shown in red with a glow, and is null when
        /// nothing is selected.
        /// </summary>
        private ISelectable selectedItem; // anything that is selected : node or link

        public PageStateDiagram()
        {
            InitializeComponent();
            CreateDiagram();

            this.KeyDown += new KeyEventHandler(PageStateDiagram_KeyDown);
        }

        private void PageStateDiagram_KeyDown(object sender, KeyEventArgs e)
        {
            // if we touch the delete button
            if (e.Key == Key.Delete) addflow.Delete();
        }
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            addflow.Clear(); // clear flow
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            addflow.Delete(); // delete selected elements
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            addflow.SelectAll(); // select all elements
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Undo(); // undo
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Redo(); // Redo
        }

        private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null) // combobox is not initialized yet
            {
                // The combo box entries must follow the order of the MouseSelection values,
                // because the index is cast directly to the enum.
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        /// <summary>
        /// Undoes the old highlight before applying the new one, so at most one item ever shows red
        /// text and a glow. When several items are selected, only the one at index 0 is marked.
        /// </summary>
        private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
        {
            // if some item was selected before
            if (selectedItem != null)
            {
                // we change its color to black
                if (selectedItem is Node)
                {
                    Node node = selectedItem as Node;
                    node.Foreground = new SolidColorBrush(Colors.Black);
                }
                else if (selectedItem is Link)
                {
                    Link link = selectedItem as Link;
                    link.Foreground = new SolidColorBrush(Colors.Black);
                }

                // remove glow
                Helpers.RemoveGlow(selectedItem as Control);
            }

            // if there's at least one selected item
            if (addflow.SelectedItems.Count > 0)
            {
                selectedItem = addflow.SelectedItems[0]; // this one is the latest one selected
                // change its color
                if (selectedItem is Node)
                {
                    Node node = selectedItem as Node;
                    node.Foreground = new SolidColorBrush(Colors.Red);
                }
                else if (selectedItem is Link)
                {
                    Link link = selectedItem as Link;
                    link.Foreground = new SolidColorBrush(Colors.Red);
                }

                // glow
                Helpers.AddGlow(selectedItem as Control, 10, Colors.Orange);
            }
            else
            {
                selectedItem = null; // nothing is selected
            }

        }

        // link loaded
        private void link_Loaded(object sender, RoutedEventArgs e)
        {
            Link link = sender as Link;
            // Skips links with no text or no border, so only labelled links get a framed text box.
            if (link != null && link.TextBlockBorder != null && !string.IsNullOrEmpty(link.Text))
            {
                // change color of text block border
                link.TextBlockBorder.BorderThickness = new Thickness(0.5);
                link.TextBlockBorder.BorderBrush = new SolidColorBrush(Colors.Blue);
                link.TextBlockBorder.Background = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Changes the text of the item held in selectedItem, not necessarily the one whose handle
        /// was clicked. An empty answer is not null, so it is still applied and clears the text.
        /// </summary>
        private void addflow_ContextHandleClicked(object sender, ContextHandleClickedEventArgs e)
        {
            // Prompt returns null when the dialog is cancelled, and the text is then kept.
            string newtext = HtmlPage.Window.Prompt("new text value ?");
            if (newtext == null)
                return;

            // When nothing is selected, neither branch matches and the answer is discarded.
            if (selectedItem is Node)
            {
                Node node = selectedItem as Node;
                node.Text = newtext;
            }
            else if (selectedItem is Link)
            {
                Link link = selectedItem as Link;
                link.Text = newtext;
            }
        }

        private void CreateDiagram()
        {
            // create content
            addflow.XamlNodeContent =
                "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Navy'>" +
                "<Ellipse.Fill>" +
                    "<LinearGradientBrush StartPoint='0,0' EndPoint='1,1'>" +
                        "<LinearGradientBrush.GradientStops>" +
                            "<GradientStop Color='White' Offset='0' />" +
                            "<GradientStop Color='LightBlue' Offset='1' />" +
                        "</LinearGradientBrush.GradientStops>" +
                    "</LinearGradientBrush>" +
                "</Ellipse.Fill>" +
                "</Ellipse>";

            // Only the first node is kept in a variable, and it is the only one given a tooltip.
            Node node = addflow.AddNode(36, 249, 106.5, 48, @"Development");
            ToolTipService.SetToolTip(node, @"Development");

            addflow.AddNode(309, 250.5, 96, 48, @"Alpha tests");
            addflow.AddNode(201, 61.5, 81, 64.5, @"Design phase");
            addflow.AddNode(310.5, 432, 112.5, 49.5, @"Beta tests");
            addflow.AddNode(43.5, 453, 111, 45, @"Release");

            // The indexes below assume that Children lists nodes in the order added: 0
            // Development, 1 Alpha tests, 2 Design phase, 3 Beta tests, 4 Release.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // Each SetPoint call places one of two points on the link, numbered 1 and 2.
            Link link = addflow.AddLink(nodes[0], nodes[1], @"End");
            link.SetPoint(new Point(177, 228), 1);
            link.SetPoint(new Point(260, 228), 2);

            // Four links join a node to itself (Design phase, Release, Alpha tests and Beta
            // tests); each gets two set points placed outside the node.
            Link link_0 = addflow.AddLink(nodes[2], nodes[2], @"Test");
            link_0.SetPoint(new Point(331.5, 21), 1);
            link_0.SetPoint(new Point(195, 7.5), 2);

            // Two links run from Alpha tests back to Development ("Problem" and "new ideas");
            // their set points sit at y 300 and y 370 so the paths stay apart.
            Link link_1 = addflow.AddLink(nodes[1], nodes[0], @"Problem");
            link_1.SetPoint(new Point(250, 300), 1);
            link_1.SetPoint(new Point(213, 300), 2);

            Link link_2 = addflow.AddLink(nodes[1], nodes[3], @"Stable");
            link_2.SetPoint(new Point(351, 320), 1);
            link_2.SetPoint(new Point(324, 320), 2);

            addflow.AddLink(nodes[3], nodes[4], @"Work");

            addflow.AddLink(nodes[4], nodes[0], @"new features");

            Link link_3 = addflow.AddLink(nodes[4], nodes[4], @"bug");
            link_3.SetPoint(new Point(175.5, 564), 1);
            link_3.SetPoint(new Point(58.5, 586.5), 2);

            Link link_4 = addflow.AddLink(nodes[2], nodes[0], @"Development decision");
            link_4.SetPoint(new Point(120, 153), 1);
            link_4.SetPoint(new Point(130, 153), 2);

            Link link_5 = addflow.AddLink(nodes[1], nodes[1], @"bug");
            link_5.SetPoint(new Point(420, 200), 1);
            link_5.SetPoint(new Point(280, 200), 2);

            Link link_6 = addflow.AddLink(nodes[3], nodes[3], @"bug");
            link_6.SetPoint(new Point(480, 408), 1);
            link_6.SetPoint(new Point(409.5, 366), 2);

            Link link_7 = addflow.AddLink(nodes[1], nodes[0], @"new ideas");
            link_7.SetPoint(new Point(270, 370), 1);
            link_7.SetPoint(new Point(250, 370), 2);

            // The only link styled differently: an orange dotted line with an orange arrowhead.
            Link link_8 = addflow.AddLink(nodes[3], nodes[0], @"Design problem");
            link_8.Stroke = new SolidColorBrush(Colors.Orange);
            link_8.ArrowDstFill = new SolidColorBrush(Colors.Orange);
            link_8.LineStyle = Norritia.Silverlight.Flow.LineStyle.Doted;
            link_8.SetPoint(new Point(255, 396), 1);
            link_8.SetPoint(new Point(169.5, 357), 2);

            // Only links that exist at this point receive the Loaded handler; links the user draws
            // later keep the default look.
            Link[] links = addflow.Children.OfType<Link>().ToArray();

            foreach (Link l in links)
                l.Loaded += new RoutedEventHandler(link_Loaded);
        }
    }
}
