/*
 * Builds a social graph of eleven nodes sized to their names and eighteen links, then changes how
 * nodes look and are named as the user works. Three XAML rectangle templates mark a node's state:
 * transparent for named nodes, a light gray outline for nodes with no text, and a red outline for
 * selected nodes. On every selection change, addflow_SelectionChanged reloads every node's content
 * from these templates. New nodes with null text ask for a name through a browser prompt, and a
 * node's context handle opens a popup editor whose OK handler writes the name back and resizes the
 * node. ShowNodeDialogBox and both button handlers share the popup field, and its Tag carries the
 * node being edited.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using System.Windows.Browser;

namespace DemoFlow
{
    public partial class PageSocialNetwork : UserControl
    {
        string xamlTextNode = "<Rectangle " +
            "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "Fill='Transparent' Stroke='Transparent' />";
        string xamlEmptyNode = "<Rectangle " +
            "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "Fill='Transparent' Stroke='LightGray' />";
        string xamlSelectedNode = "<Rectangle " +
            "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "Fill='Transparent' Stroke='Red' StrokeThickness='2' />";

        /// <summary>
        /// A single popup is reused for every edit. Child holds the dialog and Tag holds the target
        /// node, and both button handlers set Child back to null.
        /// </summary>
        Popup popup = new Popup();

        public PageSocialNetwork()
        {
            InitializeComponent();
            CreateDiagram();

            this.KeyDown += new KeyEventHandler(PageSocial_KeyDown);
        }

        void PageSocial_KeyDown(object sender, KeyEventArgs e)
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
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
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
        /// Restyles all nodes, not only the ones whose selection changed. Selection takes priority
        /// over empty text. Each node gets a freshly loaded rectangle, because one UI element
        /// cannot be the content of two nodes.
        /// </summary>
        private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
        {
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // set styles
            foreach (Node node in nodes)
            {
                if (node.IsSelected)
                    node.Content = XamlReader.Load(xamlSelectedNode);
                else if (String.IsNullOrEmpty(node.Text))
                    node.Content = XamlReader.Load(xamlEmptyNode);
                else
                    node.Content = XamlReader.Load(xamlTextNode);
            }
        }

        /// <summary>
        /// Only a node whose Text is null asks for a name. Prompt returns null when the user
        /// cancels, which leaves the node unnamed at its current size. An empty answer sets Text to
        /// "" and the node is still measured.
        /// </summary>
        private void addflow_NodeCreated(object sender, NodeCreatedEventArgs e)
        {
            if (e.Node.Text == null)
            {
                string text = HtmlPage.Window.Prompt("Enter a name:");
                if (text != null)
                {
                    e.Node.Text = text;
                    SetNodeSizeToText(e.Node);
                }
            }
        }

        private void addflow_ContextHandleClicked(object sender, ContextHandleClickedEventArgs e)
        {
            // The item can be a link, which has no name to edit.
            if (e.Item is Node)
                ShowNodeDialogBox(e.Item as Node);
        }

        /// <summary>
        /// Nodes are added while the transparent template is set. The template switches to
        /// xamlEmptyNode at the end, so nodes added after this point get the light gray outline.
        /// </summary>
        private void CreateDiagram()
        {
            // template minimum node
            addflow.XamlNodeContent = xamlTextNode;

            // nodes
            CreateNode("Johnny", 330, 150);
            CreateNode("Robert", 400, 300);
            CreateNode("Christian", 480, 150);
            CreateNode("Ibrahim", 550, 300);
            CreateNode("Ayako", 20, 310);
            CreateNode("David", 330, 410);
            CreateNode("Aurelia", 220, 280);
            CreateNode("Elisabeth", 120, 170);
            CreateNode("Patrick", 240, 50);
            CreateNode("Dimitri", 120, 410);
            CreateNode("Diana", 400, 20);
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // Indexes follow the CreateNode order: 4 Ayako, 6 Aurelia, 7 Elisabeth and 10 Diana
            // get blue text.
            nodes[4].Foreground = new SolidColorBrush(Colors.Blue);
            nodes[6].Foreground = new SolidColorBrush(Colors.Blue);
            nodes[7].Foreground = new SolidColorBrush(Colors.Blue);
            nodes[10].Foreground = new SolidColorBrush(Colors.Blue);

            // connections
            addflow.AddLink(nodes[0], nodes[1]);
            addflow.AddLink(nodes[0], nodes[2]);
            addflow.AddLink(nodes[0], nodes[8]);
            addflow.AddLink(nodes[1], nodes[6]);
            addflow.AddLink(nodes[2], nodes[1]);
            addflow.AddLink(nodes[2], nodes[3]);
            addflow.AddLink(nodes[3], nodes[1]);
            addflow.AddLink(nodes[1], nodes[5]);
            addflow.AddLink(nodes[5], nodes[6]);
            addflow.AddLink(nodes[6], nodes[0]);
            addflow.AddLink(nodes[7], nodes[4]);
            addflow.AddLink(nodes[7], nodes[6]);
            addflow.AddLink(nodes[8], nodes[7]);
            addflow.AddLink(nodes[9], nodes[4]);
            addflow.AddLink(nodes[9], nodes[5]);
            addflow.AddLink(nodes[10], nodes[0]);
            addflow.AddLink(nodes[10], nodes[2]);
            addflow.AddLink(nodes[10], nodes[8]);

            // set some link styles
            Link[] links = addflow.Children.OfType<Link>().ToArray();
            // Link indexes follow the AddLink order: 3 is Robert→Aurelia, 12 is Patrick→Elisabeth,
            // 13 is Dimitri→Ayako and 17 is Diana→Patrick.
            links[3].StrokeThickness = 2;
            links[3].Stroke = new SolidColorBrush(Colors.Brown);
            links[12].StrokeThickness = 2;
            links[12].Stroke = new SolidColorBrush(Colors.Brown);
            links[13].StrokeThickness = 2;
            links[13].Stroke = new SolidColorBrush(Colors.Brown);
            links[17].StrokeThickness = 2;
            links[17].Stroke = new SolidColorBrush(Colors.Brown);

            // template minimum node
            addflow.XamlNodeContent = xamlEmptyNode;
        }

        /// <summary>
        /// The node starts at 1×1 and is resized to its text before it is added, so the placeholder
        /// size never appears in the diagram.
        /// </summary>
        private void CreateNode(string name, double left, double top)
        {
            // create a node and insert it in the diagram
            Node node = new Node(left, top, 1, 1, name);
            SetNodeSizeToText(node);
            addflow.AddNode(node);
        }

        /// <summary>
        /// Measures the text with a TextBlock that is never added to the visual tree, reading
        /// ActualWidth and ActualHeight right after setting its properties. The node's font family
        /// and size are copied so the measurement matches how the node draws its text. Two pixels
        /// are added to each dimension; for example, text measuring 40×16 gives a 42×18 node.
        /// </summary>
        private void SetNodeSizeToText(Node node)
        {
            // create a TextBlock skeleton to measure the size of the text
            TextBlock text = new TextBlock();
            text.Text = node.Text;
            text.FontFamily = node.FontFamily;
            text.FontSize = node.FontSize;
            text.TextAlignment = TextAlignment.Center;
            text.TextWrapping = TextWrapping.Wrap;

            // set node size
            node.Width = text.ActualWidth + 2;
            node.Height = text.ActualHeight + 2;
        }

        /// <summary>
        /// The dialog's parts are found by their position among the children, not by name:
        /// grid.Children[1] is the TextBox and Children[2] is the StackPanel holding OK at [0] and
        /// Cancel at [1]. Reordering the markup breaks these lookups. Each call builds new buttons,
        /// so their Click handlers are attached only once.
        /// </summary>
        private void ShowNodeDialogBox(Node node)
        {
            // create a pop-up window
            Border border = XamlReader.Load(
                "<Border " +
                "xmlns='http://schemas.microsoft.com/client/2007' " +
                "xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' " +
                "x:Name='Border' " +
                "BorderThickness='1,1,1,1' Background='LightGray' BorderBrush='Black' >" +
                "<Grid Background='LightGray' Margin='10'>" +
                    "<Grid.RowDefinitions>" +
                        "<RowDefinition Height='Auto' MinHeight='26' />" +
                        "<RowDefinition/>" +
                        "<RowDefinition Height='Auto' MinHeight='22' />" +
                    "</Grid.RowDefinitions>" +
                    "<TextBlock Text='Enter name:' Width='150' />" +
                    "<TextBox Name='text' Height='20' Width='100' VerticalAlignment='Top' Margin='90,0,0,0' />" +
                    "<StackPanel Grid.Row='2' Orientation='Horizontal' HorizontalAlignment='Center'>" +
                        "<Button Margin='0,0,5,0' Name='okButton' Height='22' Width='50' Content='OK' />" +
                        "<Button Name='okCancel' Height='22' Width='50' Content='Cancel' />" +
                    "</StackPanel>" +
                "</Grid>" +
                "</Border>") as Border;
            Grid grid = border.Child as Grid;
            TextBox textBox = grid.Children[1] as TextBox;
            if (node.Text == null)
                textBox.Text = "";
            else
                textBox.Text = node.Text;
            StackPanel stack = grid.Children[2] as StackPanel;
            Button buttonOK = stack.Children[0] as Button;
            Button buttonCancel = stack.Children[1] as Button;
            buttonOK.Click += new RoutedEventHandler(okButton_Click);
            buttonCancel.Click += new RoutedEventHandler(cancelButton_Click);

            // display the pop-up window
            popup.Child = border;
            // The popup opens at a fixed offset of 300, 150, whichever node was clicked.
            popup.HorizontalOffset = 300;
            popup.VerticalOffset = 150;
            popup.IsOpen = true;
            // okButton_Click reads the node back from Tag once the user confirms.
            popup.Tag = node;
        }

        /// <summary>
        /// Closes the popup first, while Tag and Child are still set. Each step uses an "as" cast
        /// followed by a null check, so an unexpected structure skips the update instead of
        /// throwing. Any exception from setting the text or resizing is shown in a message box.
        /// Child is cleared on every path.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;    // hide popup
            Node node = popup.Tag as Node;
            Border border = popup.Child as Border;
            if (node != null && border != null)
            {
                Grid grid = border.Child as Grid;
                if (grid != null)
                {
                    TextBox textBox = grid.Children[1] as TextBox;
                    if (textBox != null)
                    {
                        try
                        {
                            node.Text = textBox.Text;
                            SetNodeSizeToText(node);  // change the size of the node
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            popup.Child = null;  // destroy pop-up
        }

        /// <summary>
        /// Closes the dialog without touching the node, so its text and size stay as they were.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;   // hide popup
            popup.Child = null;     // destroy pop-up
        }
    }
}
