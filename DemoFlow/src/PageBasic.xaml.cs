/*
 * Builds a fixed sample graph in the addflow control and wires buttons for editing, undo/redo,
 * printing, mouse mode and a bird view. The rest is a set of highlight commands: each calls
 * ResetColors to put every node and link back to black and blue, then paints a subset red, chosen
 * from the whole diagram or from the current selection. Commands that walk a node's links need a
 * Node in the selection, so ValidateSomeButtons re-runs on every selection change and once at
 * startup to enable or disable them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace DemoFlow
{
  public partial class PageBasic
  {
    /// <summary>
    /// addflow and the command buttons only exist after InitializeComponent, and
    /// ValidateSomeButtons runs after CreateDiagram so the buttons start out matching the selection
    /// of the built diagram.
    /// </summary>
    public PageBasic()
    {
      InitializeComponent();
      CreateDiagram();
      ValidateSomeButtons();
      KeyDown += PageBasic_KeyDown;
    }

    /// <summary>
    /// The Delete key does the same as btnDelete.
    /// </summary>
    private void PageBasic_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete)
      {
        addflow.Delete();
      }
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

    /// <summary>
    /// The guard covers the event arriving while comboBoxMode is still null; the cast relies on the
    /// combo's item order matching the MouseSelection values, so item 1 maps to the enum value 1.
    /// </summary>
    private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (comboBoxMode != null)
        addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
    }

    private void btnPrint_Click(object sender, RoutedEventArgs e)
    {
      Helpers.PrintDiagram(addflow, Name);
    }

    /// <summary>
    /// Shows or hides the bird view to match the checkbox after each click.
    /// </summary>
    private void checkBirdView_Click(object sender, RoutedEventArgs e)
    {
      if (checkBirdView.IsChecked.Value)
        addflow.BirdView.Show(900, 25);
      else
        addflow.BirdView.Hide();
    }

    #region Commands

    /// <summary>
    /// For each link touching a selected node, the endpoint that is not that node is emphasized, so
    /// neighbours in both directions turn red. Selecting node "0" marks 1, 2, 5 and 13 through its
    /// Org links and 3, 6 and 7 through its Dst links; the selected node itself keeps the reset
    /// colour unless it is also a neighbour.
    /// </summary>
    private void CommandInOutNodesOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
        {
          var node2 = (link.Org == node) ? link.Dst : link.Org;
          EmphasizeNode(node2, new SolidColorBrush(Colors.Red), 2);
        }
    }

    /// <summary>
    /// Keeps only links where the selected node is Org and marks their Dst; for node "0" that is 1,
    /// 2, 5 and 13.
    /// </summary>
    private void CommandOutNodesOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
          if (link.Org == node)
          {
            var node2 = link.Dst;
            EmphasizeNode(node2, new SolidColorBrush(Colors.Red), 2);
          }
    }

    /// <summary>
    /// Keeps only links where the selected node is Dst and marks their Org; for node "0" that is 3,
    /// 6 and 7.
    /// </summary>
    private void CommandInNodesOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
          if (link.Dst == node)
          {
            var node2 = link.Org;
            EmphasizeNode(node2, new SolidColorBrush(Colors.Red), 2);
          }
    }

    /// <summary>
    /// A link between two selected nodes is visited once from each end, which just sets the same
    /// red stroke twice.
    /// </summary>
    private void CommandInOutLinksOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
          EmphasizeLink(link, new SolidColorBrush(Colors.Red));
    }

    private void CommandOutLinksOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
          if (link.Org == node)
          {
            EmphasizeLink(link, new SolidColorBrush(Colors.Red));
          }
    }

    private void CommandInLinksOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        foreach (var link in node.Links)
          if (link.Dst == node)
          {
            EmphasizeLink(link, new SolidColorBrush(Colors.Red));
          }
    }

    /// <summary>
    /// Works on the whole diagram, not the selection, so it stays enabled whatever is selected.
    /// </summary>
    private void CommandAllItemsOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var link in addflow.Children.OfType<Link>())
        EmphasizeLink(link, new SolidColorBrush(Colors.Red));
      foreach (var node in addflow.Children.OfType<Node>())
        EmphasizeNode(node, new SolidColorBrush(Colors.Red), 2);
    }

    private void CommandAllNodesOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.Children.OfType<Node>())
        EmphasizeNode(node, new SolidColorBrush(Colors.Red), 2);
    }

    private void CommandAllLinksOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var link in addflow.Children.OfType<Link>())
        EmphasizeLink(link, new SolidColorBrush(Colors.Red));
    }

    /// <summary>
    /// Links and nodes are taken from the selection separately, so a mixed selection has both kinds
    /// marked.
    /// </summary>
    private void CommandAllSelectedItemsOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var link in addflow.SelectedItems.OfType<Link>())
        EmphasizeLink(link, new SolidColorBrush(Colors.Red));
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        EmphasizeNode(node, new SolidColorBrush(Colors.Red), 2);
    }

    private void CommandAllSelectedNodesOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var node in addflow.SelectedItems.OfType<Node>())
        EmphasizeNode(node, new SolidColorBrush(Colors.Red), 2);
    }

    private void CommandAllSelectedLinksOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
      foreach (var link in addflow.SelectedItems.OfType<Link>())
        EmphasizeLink(link, new SolidColorBrush(Colors.Red));
    }

    private void CommandResetOnClick(object sender, RoutedEventArgs args)
    {
      ResetColors();
    }
    #endregion

    /// <summary>
    /// Restores the baseline look: black node outlines with zero thickness and blue links. Every
    /// highlight command calls it first, so earlier red marks never pile up.
    /// </summary>
    private void ResetColors()
    {
      foreach (var node in addflow.Children.OfType<Node>())
        EmphasizeNode(node, new SolidColorBrush(Colors.Black), 0);
      foreach (var link in addflow.Children.OfType<Link>())
        EmphasizeLink(link, new SolidColorBrush(Colors.Blue));
    }

    /// <summary>
    /// Only nodes whose Content is a Shape can change; any other content is left as it is. A
    /// thickness of 0 hides the outline, 2 makes the red one visible.
    /// </summary>
    private void EmphasizeNode(Node node, Brush brush, double strokeThickness)
    {
      if (node.Content is Shape)
      {
        var shape = node.Content as Shape;
        shape.Stroke = brush;
        shape.StrokeThickness = strokeThickness;
      }
    }

    /// <summary>
    /// Links have no thickness argument; only their Stroke brush changes.
    /// </summary>
    private void EmphasizeLink(Link link, Brush brush)
    {
      link.Stroke = brush;
    }

    private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
    {
      ValidateSomeButtons();
    }

    /// <summary>
    /// The six neighbour commands walk node links, so they need at least one Node in the selection;
    /// the three AllSelected commands only need any item. With only links selected,
    /// CommandAllSelectedNodes is still enabled and then just resets colours.
    /// </summary>
    private void ValidateSomeButtons()
    {
      var isSelectionNotEmpty = (addflow.SelectedItems.Count > 0);
      var isSelectionAnyNode = (addflow.SelectedItems.OfType<Node>().Count() > 0);
      CommandInOutNodes.IsEnabled = isSelectionAnyNode;
      CommandOutNodes.IsEnabled = isSelectionAnyNode;
      CommandInNodes.IsEnabled = isSelectionAnyNode;

      CommandInOutLinks.IsEnabled = isSelectionAnyNode;
      CommandOutLinks.IsEnabled = isSelectionAnyNode;
      CommandInLinks.IsEnabled = isSelectionAnyNode;

      CommandAllSelectedItems.IsEnabled = isSelectionNotEmpty;
      CommandAllSelectedNodes.IsEnabled = isSelectionNotEmpty;
      CommandAllSelectedLinks.IsEnabled = isSelectionNotEmpty;
    }

    /// <summary>
    /// The ellipse markup is assigned before any node is added; an Ellipse is a Shape, which is
    /// what EmphasizeNode needs to recolour a node's outline.
    /// </summary>
    private void CreateDiagram()
    {
      addflow.XamlNodeContent = "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' >" +
                                "<Ellipse.Fill>" +
                                "<LinearGradientBrush StartPoint='0,0' EndPoint='1,1'>" +
                                "<LinearGradientBrush.GradientStops>" +
                                "<GradientStop Color='White' Offset='0' />" +
                                "<GradientStop Color='LightSeaGreen' Offset='1' />" +
                                "</LinearGradientBrush.GradientStops>" +
                                "</LinearGradientBrush></Ellipse.Fill>" +
                                "</Ellipse>";
      // The last argument of each call matches the node's index in the nodes array built below, so
      // node "7" is nodes[7].
      addflow.AddNode(120, 120, 40, 40, "0");
      addflow.AddNode(20, 80, 40, 40, "1");
      addflow.AddNode(100, 20, 40, 40, "2");
      addflow.AddNode(200, 40, 40, 40, "3");
      addflow.AddNode(40, 160, 40, 40, "4");
      addflow.AddNode(40, 20, 40, 40, "5");
      addflow.AddNode(80, 300, 40, 40, "6");
      addflow.AddNode(160, 260, 40, 40, "7");
      addflow.AddNode(220, 400, 40, 40, "8");
      addflow.AddNode(300, 160, 40, 40, "9");
      addflow.AddNode(280, 60, 40, 40, "10");
      addflow.AddNode(360, 20, 40, 40, "11");
      addflow.AddNode(380, 140, 40, 40, "12");
      addflow.AddNode(300, 300, 40, 40, "13");
      addflow.AddNode(430, 40, 40, 40, "14");

      // nodes is indexed by the order the nodes were added above, so node "0" is nodes[0].
      // Adding, removing or reordering an AddNode call shifts every index used by the links below.
      var nodes = addflow.Children.OfType<Node>().ToArray();
      // The links form two separate groups, nodes 0–8 with 13 and nodes 9–12 with 14, so neighbour
      // highlights from one group never reach the other.
      addflow.AddLink(nodes[0], nodes[1]);
      addflow.AddLink(nodes[0], nodes[2]);
      addflow.AddLink(nodes[0], nodes[5]);
      addflow.AddLink(nodes[0], nodes[13]);
      addflow.AddLink(nodes[1], nodes[4]);
      addflow.AddLink(nodes[2], nodes[3]);
      addflow.AddLink(nodes[3], nodes[0]);
      addflow.AddLink(nodes[6], nodes[0]);
      addflow.AddLink(nodes[4], nodes[6]);
      addflow.AddLink(nodes[7], nodes[0]);
      addflow.AddLink(nodes[7], nodes[13]);
      addflow.AddLink(nodes[8], nodes[7]);
      addflow.AddLink(nodes[9], nodes[10]);
      addflow.AddLink(nodes[9], nodes[12]);
      addflow.AddLink(nodes[10], nodes[11]);
      addflow.AddLink(nodes[11], nodes[12]);
      addflow.AddLink(nodes[11], nodes[9]);
      addflow.AddLink(nodes[11], nodes[14]);
      // This link closes the loop 0, 13, 8, 7 and back to 0 through the earlier 7-to-0 link.
      addflow.AddLink(nodes[13], nodes[8]);
    }
  }
}
