/*
 * Builds a demo diagram of twenty-five unlabelled nodes joined by links when the page is
 * constructed, then routes toolbar buttons, a selection-mode combo box, a bird-view check box and
 * the Delete key to calls on the addflow control. The layout button parses four number boxes and
 * two combo-box positions and passes them to LayoutFlow.TreeLayout. That call sits between
 * BeginAction and EndAction on addflow.TaskManager, the same object the Undo and Redo buttons use.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;

namespace DemoFlow
{
	public partial class PageTreeLayout : UserControl
	{
        public PageTreeLayout()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it fills the addflow field that the
            // generated code assigns.
            CreateDiagram();
            this.KeyDown += new KeyEventHandler(PageTreeLayout_KeyDown);
        }

        private void PageTreeLayout_KeyDown(object sender, KeyEventArgs e)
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

        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still setting up the combo
            // box, before this field is assigned; the item's position is then cast to a
            // MouseSelection value.
            if ( comboBoxMode != null )
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);       
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
               addflow.BirdView.Show(900,25);
            else
               addflow.BirdView.Hide();
        }

        /// <summary>
        /// Reads the panel settings and runs a tree layout inside one undo action. A parse failure
        /// is reported before BeginAction, so no action is left open.
        /// </summary>
        private void btnLayout_Click(object sender, RoutedEventArgs e)
        {
            double x, y, vertexDistance, layerDistance;
            try
            {
                // Each box is parsed with the current culture, and the first failure jumps to the
                // catch, so all four distances are used only when every box parses.
                x = double.Parse(textBoxXMargin.Text);
                y = double.Parse(textBoxYMargin.Text);
                vertexDistance = double.Parse(textBoxVertexDistance.Text);
                layerDistance = double.Parse(textBoxLayerDistance.Text);
            }
            catch (Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message);
                return;
            }
            // Both enums come from the item's position in its combo box, so the order of the items
            // must match the enum values, e.g. index 0 maps to the enum's zero value.
            Norritia.Silverlight.Flow.Layout.Orientation orientation = (Norritia.Silverlight.Flow.Layout.Orientation)comboBoxOrientation.SelectedIndex;
            TreeDrawingStyle style = (TreeDrawingStyle)comboBoxDrawingStyle.SelectedIndex;

            addflow.TaskManager.BeginAction(1002);

            // An exception from the layout is shown, and control still reaches EndAction, so the
            // opened action is always closed.
            try
            {
                // Arguments go in as layer distance, vertex distance, style, orientation, then the
                // margin Size with x as width and y as height.
                LayoutFlow.TreeLayout( this.addflow,
                                       //mandatory parameters
                                       layerDistance,vertexDistance,style,orientation,new System.Windows.Size(x,y)
                                       );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            addflow.TaskManager.EndAction();
        }

        private void CreateDiagram()
        {
            addflow.AddNode(322, 297, 30, 30);	
            addflow.AddNode(286, 361, 30, 30);	
            addflow.AddNode(196, 356, 30, 30);	
            addflow.AddNode(248, 305, 30, 30);	
            addflow.AddNode(127, 341, 30, 30);	
            addflow.AddNode(71, 296, 30, 30);	
            addflow.AddNode(122, 290, 30, 30);	
            addflow.AddNode(134, 246, 30, 30);	
            addflow.AddNode(231, 269, 30, 30);	
            addflow.AddNode(188, 235, 30, 30);	
            addflow.AddNode(329, 248, 30, 30);	

            addflow.AddNode(60, 205, 30, 30);	
            addflow.AddNode(119, 183, 30, 30);	
            addflow.AddNode(256, 196, 30, 30);	
            addflow.AddNode(353, 165, 30, 30);	
            addflow.AddNode(307, 151, 30, 30);	
            addflow.AddNode(263, 152, 30, 30);	
            addflow.AddNode(196, 156, 30, 30);	
            addflow.AddNode(152, 130, 30, 30);	
            addflow.AddNode(112, 112, 30, 30);	
            addflow.AddNode(63, 108, 30, 30);	
            addflow.AddNode(220, 79, 30, 30);	
                    
            addflow.AddNode(165, 40, 30, 30);	
            addflow.AddNode(108, 63, 30, 30);	
            addflow.AddNode(263, 97, 30, 30);	

            // E holds the nodes in the order Children enumerates them, and each index below picks
            // a node by that position, so adding or reordering AddNode calls can change which
            // nodes a link joins.
            Node[] E = addflow.Children.OfType<Node>().ToArray();
            // The 24 links join all 25 nodes with no cycle, and every node except E[13] is the
            // target of exactly one link, so following links from E[13] reaches every node.
            addflow.AddLink(E[6],E[5]);		
            addflow.AddLink(E[6],E[4]);		
            addflow.AddLink(E[7],E[12]);		
            addflow.AddLink(E[7],E[6]);		
            addflow.AddLink(E[9],E[7]);		

            addflow.AddLink(E[19],E[22]);		
            addflow.AddLink(E[19],E[23]);		
            addflow.AddLink(E[19],E[20]);		
            addflow.AddLink(E[19],E[11]);		
            addflow.AddLink(E[9],E[8]);		
            addflow.AddLink(E[8],E[3]);		
            addflow.AddLink(E[3],E[2]);		
            addflow.AddLink(E[3],E[1]);		
            addflow.AddLink(E[3],E[0]);		
            addflow.AddLink(E[13],E[17]);		
            addflow.AddLink(E[13],E[9]);		

            // This group connects E[17] and E[16] to E[15], E[18], E[21], E[19] and E[24]; E[19]
            // already has the outgoing links from the earlier group.
            addflow.AddLink(E[17],E[16]);		
            addflow.AddLink(E[17],E[18]);		
            addflow.AddLink(E[18],E[21]);		
            addflow.AddLink(E[18],E[19]);		
            addflow.AddLink(E[15],E[14]);		
            addflow.AddLink(E[15],E[10]);		
            addflow.AddLink(E[16],E[15]);
            addflow.AddLink(E[16],E[24]);
        }
	}
}
