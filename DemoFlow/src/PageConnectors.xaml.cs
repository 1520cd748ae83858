/*
 * Builds a two-node diagram in the flow control and shows six string values per node in text boxes
 * inside each node. The values are held in attached dependency properties owned by this page.
 * CreateDiagram runs from the constructor, after InitializeComponent, so addflow exists before
 * nodes are added. Each tbN_Loaded handler climbs the visual tree from its TextBox to the
 * enclosing Node with GetNode, then copies the matching FieldN value into the box; the copy goes
 * one way and happens only when the box loads. The remaining handlers pass toolbar, combo box,
 * check box and Delete key input to the control and its TaskManager.
 */
namespace DemoFlow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Norritia.Silverlight.Flow;
    using System.Windows.Input;

public partial class PageConnectors : UserControl
    {
public PageConnectors()
        {
            // InitializeComponent must run first, because it assigns addflow and the other named
            // elements that CreateDiagram and the handlers use.
            this.InitializeComponent();

            CreateDiagram();

            KeyDown += PageConnectors_KeyDown;
        }

void PageConnectors_KeyDown(object sender, KeyEventArgs e)
        {
// Only the Delete key is handled, and it calls the same addflow.Delete() as the Delete button, so
// both paths behave alike.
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
            // The field stays null until InitializeComponent has assigned it, so a selection event
            // raised before then is ignored. The cast needs the combo items in the same order as
            // the MouseSelection values.
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked must hold a value here, because .Value throws on a null, three-state
            // result.
            if (checkBirdView.IsChecked.Value)
            {
                addflow.BirdView.Show(900, 25);
            }
            else
            {
                addflow.BirdView.Hide();
            }
        }

private void CommandResetOnClick(object sender, RoutedEventArgs args)
        {
            addflow.Clear();
        }

private void tb1_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
// The as cast gives null when sender is not a TextBox, and GetNode then returns null; it also
// returns null when the box has no Node above it. In both cases the box keeps its text.
Node node = GetNode(tb);
if (node != null)
{
string text = GetField1(node);
// Null means Field1 was never set on this node, since the property defaults to null, so the box
// keeps its existing text.
if (text != null)
{
tb.Text = text;
}
}
        }

private void tb2_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
Node node = GetNode(tb);
if (node != null)
{
string text = GetField2(node);
if (text != null)
{
tb.Text = text;
}
}
        }

private void tb3_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
Node node = GetNode(tb);
if (node != null)
{
string text = GetField3(node);
if (text != null)
{
tb.Text = text;
}
}
        }

private void tb4_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
Node node = GetNode(tb);
if (node != null)
{
string text = GetField4(node);
if (text != null)
{
tb.Text = text;
}
}
        }

private void tb5_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
Node node = GetNode(tb);
if (node != null)
{
string text = GetField5(node);
if (text != null)
{
tb.Text = text;
}
}
        }

private void tb6_Loaded(object sender, RoutedEventArgs e)
        {
TextBox tb = sender as TextBox;
Node node = GetNode(tb);
if (node != null)
{
string text = GetField6(node);
if (text != null)
{
tb.Text = text;
}
}
        }

/// <summary>
/// Walks up VisualTreeHelper.GetParent from element until it reaches a Node or runs out of parents.
/// For example, a TextBox inside node1's template yields node1, and an element outside any node
/// yields null.
/// </summary>
internal static Node GetNode(DependencyObject element)
        {
if (element != null)
{
while (element != null && !(element is Node))
element = VisualTreeHelper.GetParent(element);
}
return element as Node;
        }

public static string GetField1(Node node)
        {
if (node == null)
return null;
// When the property was never set, GetValue returns the registered default null, and casting null
// to string gives null rather than throwing.
return (string)node.GetValue(Field1Property);
        }

public static void SetField1(Node node, string value)
        {
if (node != null)
node.SetValue(Field1Property, value);
        }

public static string GetField2(Node node)
        {
if (node == null)
return null;
return (string)node.GetValue(Field2Property);
        }

public static void SetField2(Node node, string value)
        {
if (node != null)
node.SetValue(Field2Property, value);
        }

public static string GetField3(Node node)
        {
if (node == null)
return null;
return (string)node.GetValue(Field3Property);
        }

public static void SetField3(Node node, string value)
        {
if (node != null)
node.SetValue(Field3Property, value);
        }

public static string GetField4(Node node)
        {
if (node == null)
return null;
return (string)node.GetValue(Field4Property);
        }

public static void SetField4(Node node, string value)
        {
if (node != null)
node.SetValue(Field4Property, value);
        }

public static string GetField5(Node node)
        {
if (node == null)
return null;
return (string)node.GetValue(Field5Property);
        }

public static void SetField5(Node node, string value)
        {
if (node != null)
node.SetValue(Field5Property, value);
        }

public static string GetField6(Node node)
        {
if (node == null)
return null;
return (string)node.GetValue(Field6Property);
        }

public static void SetField6(Node node, string value)
        {
if (node != null)
node.SetValue(Field6Property, value);
        }

/// <summary>Identifies the Field1 attached dependency property</summary>
public static readonly DependencyProperty Field1Property = DependencyProperty.RegisterAttached("Field1", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));
/// <summary>Identifies the Field2 attached dependency property</summary>
public static readonly DependencyProperty Field2Property = DependencyProperty.RegisterAttached("Field2", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));
/// <summary>Identifies the Field3 attached dependency property</summary>
public static readonly DependencyProperty Field3Property = DependencyProperty.RegisterAttached("Field3", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));
/// <summary>Identifies the Field4 attached dependency property</summary>
public static readonly DependencyProperty Field4Property = DependencyProperty.RegisterAttached("Field4", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));
/// <summary>Identifies the Field5 attached dependency property</summary>
public static readonly DependencyProperty Field5Property = DependencyProperty.RegisterAttached("Field5", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));
/// <summary>Identifies the Field6 attached dependency property</summary>
public static readonly DependencyProperty Field6Property = DependencyProperty.RegisterAttached("Field6", typeof(string), typeof(PageConnectors), new PropertyMetadata(null));

private void CreateDiagram()
        {
addflow.XamlNodeContent = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' />";
// Création des noeuds
Node node1 = addflow.AddNode(100, 40, 200, 220);
// The fields are set after AddNode has returned the node, so they are already in place when that
// node's text boxes load and read them.
SetField1(node1, "field11");
SetField2(node1, "field12");
SetField3(node1, "field13");
SetField4(node1, "field14");
SetField5(node1, "field15");
SetField6(node1, "field16");

Node node2 = addflow.AddNode(600, 100, 200, 220);
SetField1(node2, "field21");
SetField2(node2, "field22");
SetField3(node2, "field23");
SetField4(node2, "field24");
SetField5(node2, "field25");
SetField6(node2, "field26");

Link link = addflow.AddLink(node1, node2);
// Link point 0 sits 12.5 inside node1's right edge and 55 below its top. With node1 at (100, 40)
// and width 200, that is (287.5, 95).
link.SetPoint(new Point(node1.Location.X + 200 - 12.5, node1.Location.Y + 55), 0);
// Point 3 sits 12.5 inside node2's left edge and 115 below its top. With node2 at (600, 100), that
// is (612.5, 215).
link.SetPoint(new Point(node2.Location.X + 12.5, node2.Location.Y + 115), 3);
        }
    }
}
