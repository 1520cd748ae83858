/*
 * Lets the user edit the text and foreground colour of a selected node and passes each edit to the
 * control's TaskManager. When the selection changes, the first selected item, if it is a Node,
 * fills textBoxNodeText and comboBoxColor. Submit then records the node's current text and brush
 * in a NodePropertiesTask and only afterwards writes the new values. Combo indices 0, 1 and 2 mean
 * blue, red and green in both directions, and CreateDiagram starts one node of each colour. The
 * other handlers pass toolbar and Delete key input to the control.
 */
namespace DemoFlow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Norritia.Silverlight.Flow;
using System.Windows.Media;using System.Diagnostics;

public partial class PageCustomUndo : UserControl
    {
static internal string xamlEllipse = "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' />";
static internal string xamlDocument = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='Gold' Stretch='Fill' Data='M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z' />";
static internal string xamlLosange = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Navy' Fill='LightSkyBlue' Stretch='Fill' Points='4,0 8,4 4,8 0,4' />";

public PageCustomUndo()
        {
            this.InitializeComponent();

            CreateDiagram();

            KeyDown += PageCustomUndo_KeyDown;
        }

void PageCustomUndo_KeyDown(object sender, KeyEventArgs e)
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
            {
                addflow.BirdView.Show(900, 25);
            }
            else
            {
                addflow.BirdView.Hide();
            }
        }

private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
        {
            // Only the first selected item is read. An empty selection, or a first item that is a
            // link, leaves the text box and combo box unchanged.
            if (addflow.SelectedItems.Count > 0)
            {
                ISelectable selectable = addflow.SelectedItems[0];
                if (selectable is Node)
                {
                    Node node = selectable as Node;
                    textBoxNodeText.Text = node.Text != null ? node.Text : "";

                    SolidColorBrush brush = node.Foreground as SolidColorBrush;
                    // Foreground must be a SolidColorBrush here, otherwise brush is null and
                    // reading Color throws. Any colour other than blue or red maps to index 2.
                    if (brush.Color == Colors.Blue)
                        comboBoxColor.SelectedIndex = 0;
                    else if (brush.Color == Colors.Red)
                        comboBoxColor.SelectedIndex = 1;
                    else
                        comboBoxColor.SelectedIndex = 2;
                }
            }
        }

private void CommandSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (addflow.SelectedItems.Count > 0)
            {
                ISelectable selectable = addflow.SelectedItems[0];
                if (selectable is Node)
                {
                    Node node = selectable as Node;
                    // The task is submitted before the assignments below, so it holds the text and
                    // brush from before the edit.
                    addflow.TaskManager.SubmitTask(new NodePropertiesTask(node, node.Text, node.Foreground));

                    node.Text = textBoxNodeText.Text;
                    // An index of -1 (no item chosen) matches no case and leaves the foreground as
                    // it was, while the text is still replaced.
                    switch (comboBoxColor.SelectedIndex)
                    {
                        case 0: node.Foreground = new SolidColorBrush(Colors.Blue); break;
                        case 1: node.Foreground = new SolidColorBrush(Colors.Red); break;
                        case 2: node.Foreground = new SolidColorBrush(Colors.Green); break;
                    }
                }
            }
        }

private void CreateDiagram()
        {
// Each colour matches one combo index (blue 0, red 1, green 2), so selecting any starting node
// shows its colour in the combo.
Node n = addflow.AddNode(20, 20, 80, 80, "node 1");
n.Foreground = new SolidColorBrush(Colors.Blue);
n = addflow.AddNode(140, 140, 80, 80, "node 2");
n.Foreground = new SolidColorBrush(Colors.Red);
n = addflow.AddNode(260, 260, 80, 80, "node 3");
n.Foreground = new SolidColorBrush(Colors.Green);
        }
    }
}
