/*
 * Hosts an editable demo graph in the addflow control and runs the Connect algorithms on it. The
 * constructor builds a fixed graph, hooks mouse and key input and sets the enabled state of the
 * algorithm buttons, and selection changes keep those buttons up to date. The find commands reset
 * every link to black, run a search from each selected node and paint red the links the search
 * reports. Double-clicking while a link is selected opens a popup built from XAML text. Its OK
 * handler parses the typed cost and stores it on the link held in the popup's Tag.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Norritia.Silverlight.Flow;
using Norritia.AlgoFlow;

namespace DemoFlow
{
    public partial class PagePath : UserControl
    {
        public PagePath()
        {
            // A single effect instance is shared by every node that NodeCreated decorates. It is
            // built before InitializeComponent and CreateDiagram so it already exists if any node
            // is created during them.
            shadowEffect = new DropShadowEffect();
            shadowEffect.Color = Colors.Gray;
            shadowEffect.Direction = -45;

            InitializeComponent();
            CreateDiagram();
            addflow.MouseLeftButtonDown += this.addflow_MouseLeftButtonDown;
            // Runs once at startup so the algorithm buttons start disabled until a node is
            // selected.
            ValidateSomeButtons();
            this.KeyDown += new KeyEventHandler(PagePath_KeyDown);
        }

        /// <summary>
        /// The Delete key acts the same as the Delete button on whatever is currently selected.
        /// </summary>
        void PagePath_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                addflow.Delete();
            }
        }

        private void btnClear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            addflow.Clear();
        }

        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            addflow.Delete();
        }

        private void btnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            addflow.SelectAll();
        }

        private void btnUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            addflow.TaskManager.Undo();
        }

        private void btnRedo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            addflow.TaskManager.Redo();
        }

        /// <summary>
        /// The guard covers the handler running while the comboBoxMode field is still null. The
        /// selected index is cast straight to MouseSelection, so the combo items must be listed in
        /// the same order as that enum's values.
        /// </summary>
        private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null)
            {
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
            {
                addflow.BirdView.Show(900, 25);
            }
            else
            {
                addflow.BirdView.Hide();
            }
        }

        private void addflow_NodeCreated(object sender, Norritia.Silverlight.Flow.NodeCreatedEventArgs e)
        {
            e.Node.Effect = shadowEffect;
        }

        /// <summary>
        /// Re-runs the button check on every selection change, so the find commands are enabled
        /// only while a node is selected.
        /// </summary>
        private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
        {
            ValidateSomeButtons();
        }

        private void addflow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first selected item is examined. If it is a link, the second click of a
            // double-click opens the cost dialog for that link.
            if (sender is AddFlow && addflow.SelectedItems != null && addflow.SelectedItems.Count > 0)
            {
                if (addflow.SelectedItems.First() is Link link)
                {
                    if (e.ClickCount == 2)
                    {
                        ShowLinkCostDialogBox(link);
                    }
                }
            }
        }

        /// <summary>
        /// The colours are reset once before the loop, not for each source. With two selected
        /// nodes, the links found from the first stay red, and the links found from the second are
        /// added to them.
        /// </summary>
        private void CommandFindSpanningTreeOnClick(object sender, System.Windows.RoutedEventArgs args)
        {
            ResetColors();
            var nodes = addflow.Children.OfType<Node>();
            var links = addflow.Children.OfType<Link>();
            var sources = addflow.SelectedItems.OfType<Node>();
            foreach (var source in sources)
            {
                // After the search, each link is asked whether it belongs to the resulting tree.
                Connect.FindSpanningTree(nodes, source);
                foreach (var link in links)
                {
                    if (Connect.GetInSpanningTree(link))
                    {
                        link.Stroke = new SolidColorBrush(Colors.Red);
                    }
                }
            }
        }

        /// <summary>
        /// This follows the same flow as the spanning-tree command, but it reads GetInPathTree
        /// after FindShortestPath. With several selected nodes, the red links add up across
        /// sources.
        /// </summary>
        private void CommandFindShortestPathOnClick(object sender, System.Windows.RoutedEventArgs args)
        {
            ResetColors();
            var nodes = addflow.Children.OfType<Node>();
            var links = addflow.Children.OfType<Link>();
            var sources = addflow.SelectedItems.OfType<Node>();
            foreach (var source in sources)
            {
                Connect.FindShortestPath(nodes, source);
                foreach (var link in links)
                {
                    if (Connect.GetInPathTree(link))
                    {
                        link.Stroke = new SolidColorBrush(Colors.Red);
                    }
                }
            }
        }

        private void CommandResetOnClick(object sender, System.Windows.RoutedEventArgs args)
        {
            ResetColors();
        }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The popup is closed first so it goes away even when parsing fails.
            popup.IsOpen = false;
            if (popup.Tag is Link link)
            {
                if (popup.Child is System.Windows.Controls.Border border)
                {
                    if (border.Child is Grid grid)
                    {
                        // Index 1 is the TextBox because of the element order in the XAML built by
                        // ShowLinkCostDialogBox: TextBlock, then TextBox, then StackPanel.
                        if (grid.Children[1] is TextBox textBox)
                        {
                            try
                            {
                                // int.Parse throws on empty, non-numeric or out-of-range text. The
                                // catch shows that message and leaves the link's cost unchanged.
                                int cost = int.Parse(textBox.Text);
                                Connect.SetCost(link, cost);
                                // A cost of 0 is still stored, but the link's label is not
                                // changed. For example, entering 0 on a link labelled "5" leaves
                                // it showing "5".
                                if (cost != 0)
                                    link.Text = cost.ToString();
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                        }
                    }
                }
            }
            // Dropping the child lets the next dialog start from a freshly loaded tree. Tag is
            // left set, but it is overwritten when the dialog opens again.
            popup.Child = null;
        }

        private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            popup.IsOpen = false;
            popup.Child = null;
        }

        private void ShowLinkCostDialogBox(Link link)
        {
            string xaml =
            @"<Border xmlns='http://schemas.microsoft.com/client/2007' 
               xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' 
               x:Name='Border'
               BorderThickness='1,1,1,1'
               Background='LightGray'
               BorderBrush='Black' >
                <Grid Background='LightGray' Margin='10'>
                    <Grid.RowDefinitions>
                        <RowDefinition Height='Auto' MinHeight='26' />
                        <RowDefinition/>
                        <RowDefinition Height='Auto' MinHeight='22' />
                    </Grid.RowDefinitions>
                    <TextBlock Text='Enter link cost:' Width='150' />
                    <TextBox Name='costTextbox' Height='20' Width='40' VerticalAlignment='Top' Margin='90,0,0,0' />
                    <StackPanel Grid.Row='2' Orientation='Horizontal' HorizontalAlignment='Center'>
                        <Button Margin='0,0,5,0' Name='okButton' Height='22' Width='50' Content='OK' />
                        <Button Name='okCancel' Height='22' Width='50' Content='Cancel' />
                    </StackPanel>
                </Grid>
            </Border>";

            // The lookups below cast by position: grid child 0 is the label, 1 is the text box and
            // 2 is the button panel, and panel child 0 is OK and 1 is Cancel. Reordering the
            // markup would break this method and okButton_Click.
            System.Windows.Controls.Border border = System.Windows.Markup.XamlReader.Load(xaml) as System.Windows.Controls.Border;
            Grid grid = border.Child as Grid;
            TextBox textBox = grid.Children[1] as TextBox;
            // The box is pre-filled with the link's current cost so OK without editing stores the
            // same value again.
            textBox.Text = Connect.GetCost(link).ToString();
            StackPanel stackPanel = grid.Children[2] as StackPanel;
            Button okButton = stackPanel.Children[0] as Button;
            Button cancelButton = stackPanel.Children[1] as Button;
            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;

            popup.Child = border;
            popup.HorizontalOffset = 300;
            popup.VerticalOffset = 150;
            popup.IsOpen = true;
            // Tag carries the link to okButton_Click, which is how the handler knows which link to
            // update.
            popup.Tag = link;
        }

        private void ValidateSomeButtons()
        {
            // Only nodes are counted, so a selection made up of links alone disables both
            // commands.
            var selectedItemsCount = addflow.SelectedItems.OfType<Node>().Count();
            if (selectedItemsCount > 0)
            {
                CommandFindSpanningTree.IsEnabled = true;
                CommandFindShortestPath.IsEnabled = true;
            }
            else
            {
                CommandFindSpanningTree.IsEnabled = false;
                CommandFindShortestPath.IsEnabled = false;
            }
        }

        private void ResetColors()
        {
            var links = addflow.Children.OfType<Link>();
            foreach (var link in links)
            {
                // Each link gets its own new black brush, which undoes the red brushes set by the
                // find commands.
                link.Stroke = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Builds 15 nodes of 40 by 40 at positions on a 72-pixel step grid, then adds 18 links
        /// between them. Nodes 0 to 10 form one connected group and nodes 11 to 14 form a separate
        /// group, so a search started in one group cannot reach the other.
        /// </summary>
        private void CreateDiagram()
        {
            addflow.AddNode(24, 84, 40, 40);
            addflow.AddNode(96, 12, 40, 40);
            addflow.AddNode(96, 84, 40, 40);
            addflow.AddNode(96, 156, 40, 40);
            addflow.AddNode(168, 84, 40, 40);
            addflow.AddNode(240, 36, 40, 40);
            addflow.AddNode(240, 132, 40, 40);
            addflow.AddNode(312, 84, 40, 40);
            addflow.AddNode(384, 36, 40, 40);
            addflow.AddNode(384, 132, 40, 40);
            addflow.AddNode(456, 84, 40, 40);
            addflow.AddNode(96, 228, 40, 40);
            addflow.AddNode(192, 228, 40, 40);
            addflow.AddNode(192, 300, 40, 40);
            addflow.AddNode(264, 300, 40, 40);
            // The indexes below assume Children lists the nodes in the order the AddNode calls
            // created them. The array is taken only after all the nodes exist.
            var nodes = addflow.Children.OfType<Node>().ToArray();
            addflow.AddLink(nodes[1], nodes[0]);
            addflow.AddLink(nodes[2], nodes[0]);
            addflow.AddLink(nodes[0], nodes[3]);
            addflow.AddLink(nodes[4], nodes[1]);
            addflow.AddLink(nodes[4], nodes[2]);
            addflow.AddLink(nodes[3], nodes[4]);
            addflow.AddLink(nodes[4], nodes[5]);
            addflow.AddLink(nodes[4], nodes[6]);
            addflow.AddLink(nodes[5], nodes[7]);
            addflow.AddLink(nodes[6], nodes[7]);
            addflow.AddLink(nodes[7], nodes[8]);
            addflow.AddLink(nodes[7], nodes[9]);
            addflow.AddLink(nodes[10], nodes[8]);
            addflow.AddLink(nodes[9], nodes[10]);
            addflow.AddLink(nodes[11], nodes[12]);
            addflow.AddLink(nodes[11], nodes[13]);
            addflow.AddLink(nodes[13], nodes[12]);
            addflow.AddLink(nodes[14], nodes[13]);
        }

        private DropShadowEffect shadowEffect;
        /// <summary>
        /// A single popup is reused for every cost dialog, and its Child is replaced each time the
        /// dialog opens.
        /// </summary>
        private Popup popup = new Popup();
    }
}
