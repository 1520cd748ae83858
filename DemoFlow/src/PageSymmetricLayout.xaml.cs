/*
 * Builds a demo diagram of nineteen labelled nodes and their links when the page is constructed,
 * then routes toolbar buttons, a selection-mode combo box, a bird-view check box and the Delete
 * key to calls on the addflow control. The layout button parses three number boxes, reads three
 * radio options and passes them all to LayoutFlow.SymmetricLayout. That call sits between
 * BeginAction and EndAction on addflow.TaskManager, the same object the Undo and Redo buttons use.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using System.Windows.Input;

namespace DemoFlow
{
	public partial class PageSymmetricLayout : UserControl
	{
        public PageSymmetricLayout()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it fills the addflow field that the
            // generated code assigns.
            CreateDiagram();
            // Delete pressed on the page goes to the same call as the Delete button.
            this.KeyDown += new KeyEventHandler(PageSymmetricLayout_KeyDown);
        }

        private void PageSymmetricLayout_KeyDown(object sender, KeyEventArgs e)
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
               addflow.BirdView.Show(900,25);
            else
               addflow.BirdView.Hide();
        }

        /// <summary>
        /// Reads the side-panel options and rearranges the whole diagram as one undoable step.
        /// An empty or non-numeric box is reported, and the handler ends before any action is
        /// opened.
        /// </summary>
        private void btnLayout_Click(object sender, RoutedEventArgs e)
        {
            double x, y, vertexDistance;
            try
            {
                // Each box is parsed with the current culture, and the first failure jumps to the
                // catch, so x, y and vertexDistance are used only when all three parse.
                x = double.Parse(textBoxXMargin.Text);
                y = double.Parse(textBoxYMargin.Text);
                vertexDistance = double.Parse(textBoxVertexDistance.Text);
            }
            catch (System.Exception ex)
            {
                // Empty or non-numeric text is reported, and nothing is laid out.
                MessageBox.Show(ex.Message);
                return;
            }

            // The flags are read here as unmoveable, send-step, random-start, but the call below
            // takes them as unmoveable, random-start, send-step.
            bool unmoveablesAllowed = radioButtonSFlowUnmoveableNodesAccepted.IsChecked.Value;
            bool sflowSendStep = radioButtonSFlowSendStepEvent.IsChecked.Value;
            bool randomStart = radioButtonSFlowRandomStart.IsChecked.Value;
                
            // Opened only after all input has parsed, and no path between here and EndAction
            // returns early.
            addflow.TaskManager.BeginAction(1002);

            // The two margin boxes become width and height, so margins 20 and 30 give Size(20,
            // 30); vertexDistance is passed before it.
            LayoutFlow.SymmetricLayout(this.addflow,
                                     // mandatory parameters
                                     vertexDistance, new System.Windows.Size(x, y),
                                     // SFlow parameters
                                     unmoveablesAllowed, randomStart, sflowSendStep
                                     );

            addflow.TaskManager.EndAction();
        }

        private void CreateDiagram()
        {
            // Assigned before any AddNode call; the markup describes a navy-outlined ellipse
            // filled with a diagonal gradient from white to forest green.
            addflow.XamlNodeContent =
          @"<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Navy'>
        <Ellipse.Fill>
          <LinearGradientBrush StartPoint='0,0' EndPoint='1,1'>
            <LinearGradientBrush.GradientStops>
              <GradientStop Color='White' Offset='0'/>
              <GradientStop Color='ForestGreen' Offset='1'/>
            </LinearGradientBrush.GradientStops>
          </LinearGradientBrush>
        </Ellipse.Fill>
      </Ellipse>" ;

            // Only the first two numbers and the label vary between these calls; every node gets
            // the same 30, 30 pair.
            addflow.AddNode(62, 129, 30, 30, "a");
            addflow.AddNode(63, 185, 30, 30, "b");
            addflow.AddNode(25, 279, 30, 30, "c");
            addflow.AddNode(17, 217, 30, 30, "d");
            addflow.AddNode(94, 188, 30, 30, "e");
            addflow.AddNode(125, 250, 30, 30, "f");
            addflow.AddNode(187, 203, 30, 30, "g");
            addflow.AddNode(207, 141, 30, 30, "h");
            addflow.AddNode(73, 307, 30, 30, "i");
            addflow.AddNode(102, 342, 30, 30, "j");            
            addflow.AddNode(311, 217, 30, 30, "k");
            addflow.AddNode(303, 264, 30, 30, "l");
            addflow.AddNode(332, 172, 30, 30, "m");
            addflow.AddNode(316, 82, 30, 30, "n");
            addflow.AddNode(287, 45, 30, 30, "o");
            addflow.AddNode(155, 121, 30, 30, "p");
            addflow.AddNode(94, 105, 30, 30, "q");
            addflow.AddNode(40, 74, 30, 30, "r");
            addflow.AddNode(47, 25, 30, 30, "s");
            
            // E holds the nodes in the order Children enumerates them, and each index below picks
            // a node by that position, so adding or reordering AddNode calls can change which
            // nodes a link joins.
            Node[] E = addflow.Children.OfType<Node>().ToArray();
            // If Children keeps the AddNode order, E[0] is a and E[18] is s, so this first group
            // links q to e and p, and p onward to h, f, n, o and m.
            addflow.AddLink(E[16],E[4]);
            addflow.AddLink(E[16],E[15]    );
            addflow.AddLink(E[15],E[7]	);
            addflow.AddLink(E[15],E[5]	);
            addflow.AddLink(E[15],E[13]	);
            addflow.AddLink(E[13],E[14]	);
            addflow.AddLink(E[7],E[12]	);

            // This group and the two after it hang the chains e-s-r, e-c-b, e-a-d and e-i-j off
            // node e.
            addflow.AddLink(E[4],E[18]	);
            addflow.AddLink(E[18],E[17]	);

            addflow.AddLink(E[2],E[1]	);
            addflow.AddLink(E[4],E[2]	);
            addflow.AddLink(E[4],E[0]	);
            addflow.AddLink(E[0],E[3]	);

            addflow.AddLink(E[4],E[8]	);
            addflow.AddLink(E[8],E[9]	);


            // With these last three, the 18 links join all 19 nodes into one connected graph with
            // no cycle.
            addflow.AddLink(E[5],E[6]	);
            addflow.AddLink(E[15],E[11]	);
            addflow.AddLink(E[11],E[10]	);
        }
	}
}
