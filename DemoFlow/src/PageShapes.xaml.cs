/*
 * Shows a gallery of 31 flowchart symbols as nodes in the addflow diagram control, each drawn by a
 * XAML shape parsed at runtime, and wires the toolbar buttons, the mode combo box and the Delete
 * key to the control's edit, undo, bird-view and print operations. The constructor builds the
 * gallery once, after InitializeComponent has created addflow. Every handler after that works on
 * the diagram as the user has left it, so after Clear the symbols come back only through the
 * control's own undo, never through CreateDiagram.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Norritia.Silverlight.Flow;
using System.Windows.Markup;

namespace DemoFlow
{
    public partial class PageShapes : UserControl
    {
        /// <summary>
        /// Order matters: addflow is a field assigned inside InitializeComponent, so CreateDiagram
        /// has to run after it. The key handler only receives keys while this control or one of its
        /// children has focus.
        /// </summary>
        public PageShapes()
        {
            InitializeComponent();
            CreateDiagram();
            KeyDown += new KeyEventHandler(PageShapes_KeyDown);
        }

        /// <summary>
        /// Pressing Delete does the same as the Delete button, and all other keys are ignored.
        /// </summary>
        private void PageShapes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                addflow.Delete();
            }
        }


        #region Events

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
        /// Shows or hides the overview window from the checkbox state. Show gets the same two fixed
        /// numbers on every check.
        /// </summary>
        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }

        /// <summary>
        /// The null test covers SelectionChanged firing while InitializeComponent is still loading
        /// the XAML, before the comboBoxMode field is assigned. The cast maps the item index
        /// straight onto MouseSelection, so the combo box items must stay in the enum's order:
        /// index 0 becomes the enum value 0, and so on.
        /// </summary>
        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null)
            {
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        /// <summary>
        /// The diagram is printed together with this page's Name.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, Name);
        }

        /// <summary>
        /// Each string is a complete XAML element that declares the presentation namespace, which
        /// XamlReader.Load needs to resolve the element on its own. Shapes that set Stretch='Fill'
        /// scale their Points or Data to the node's box, so the coordinates only fix proportions:
        /// the 8-unit diamond 4,0 8,4 4,8 0,4 and a 100-unit polygon both end up 80 by 80.
        /// Rectangle and Ellipse already stretch to fill, so they need no Stretch attribute.
        /// </summary>
        private void CreateDiagram()
        {
            string rectangleXaml = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' />";
            string decisionXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='4,0 8,4 4,8 0,4' />";
            string documentXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z' />";
            // After the outline's Z, the extra M/L pairs are open sub-paths that draw the inner
            // edges of the stacked sheets on top of the fill.
            string multiDocumentXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,60 L 0,16 L 8,16 L 8,8 L 16,8 L 16,0 L 64,0 L 64,48 L 56,48 L 56,56 L 48,56 L 48,61 C 36,52 12,70 0,61 Z M 8,16 L 48,16 M 48,16 L 48,56 M 16,8 L 56,8 M 56,8 L 56,48' />";
            string dataXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='10,0 60,0 50,40 0,40' />";
            string startXaml = "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' />";
            string paperTapeXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,3 C 30,-7 30,13 60,3 V 37 C 30,47 30,27 0,37 Z' />";
            // The two vertical bars are drawn first as open figures, and then the outer rectangle
            // is closed with Z.
            string predefinedXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 50,0 V 40 M 10,0 V 40 M 0 0 H 60 V 40 H 0 Z' />";
            string storedDataXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 5,0 H 60 A 40,40 0 0 0 60,40 H 5 A 40,40 0 0 1 5,0 Z' />";
            string internalStorageXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,10 H 60 M 10,0 V 40 M 0,0 H 60 V 40 H 0 Z' />";
            // Four arcs trace most of a circle, then straight lines square off the lower-right
            // corner.
            string sequentialDataXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 50,100 A 50,50 0 0 1 0,50 A 50,50 0 0 1 50,0 A 50,50 0 0 1 100,50 A 50,50 0 0 1 85.36,85.36 L 100,85.36 L 100,100 L 50,100 Z' />";
            // F 1 selects the nonzero fill rule. The figure has no Z, so the last arc is stroked
            // without a closing line.
            string directDataXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='F 1 M 57,40 H 3 A 4,20 0 1 1 3,0 H 57 A 4,20.1 0 1 1 56,0' />";
            string manualInputXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,10 60,0 60,40 0,40' />";
            string cardXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,10 10,0 60,0 60,40 0,40' />";
            // A flat left side joined to a half circle on the right.
            string delayXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,0 H 40 A 20,20 0 0 1 40,40 H 0 Z' />";
            // Half circles at both ends give a rounded-end bar.
            string terminatorXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 20,40 A 20,20 0 0 1 20,0 H 40 A 20,20 0 0 1 40,40 Z' />";
            string displayXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,20 A 40,40 0 0 1 15,0 H 55 A 60,60 0 0 1 55,40 H 15 A 40,40, 0 0 1 0,20 Z' />";
            string loopLimitXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,10 10,0 50,0 60,10 60,40 0,40' />";
            string preparationXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,20 10,0 50,0 60,20 50,40 10,40' />";
            string manualOperationXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,0 60,0 50,40 10,40' />";
            string offPageReferenceXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,0 60,0 60,20 30,40 0,20' />";
            // The ten points form an arrow with a head at each end inside a 100-unit box.
            string transportXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,50 25,0 25,25 75,25 75,0 100,50 75,100 75,75 25,75 25,100' />";
            // The trailing M/L draws a horizontal line across the middle of the diamond.
            string sortXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,50 L 50,0 L 100,50 L 50,100 Z M 0,50 L 100,50' />";
            // Two half arcs close a circle, then two open lines cross it vertically and
            // horizontally.
            string orXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 32,0 A 32,32 0 0 1 32,64 A 32,32 0 0 1 32,0 Z M 32,0 L 32,64 M0,32 L 64,32' />";
            string orGateXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 0,0 C 80,0 80,60 0,60 C 32,50 32,10 0,0 Z' />";
            // Same circle as the Or shape, but the two lines run diagonally.
            string summingJunctionXaml = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Data='M 32,0 A 32,32 0 0 1 32,64 A 32,32 0 0 1 32,0 Z M 9.366,9.366 L 54.634,54.634 M 54.634,9.636 L 9.636,54.634' />";
            string processIso9000Xaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='100,50 75,100 0,100 25,50 0,0 75,0' />";
            string offPageConnectionXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='100,50 50,100 0,100 0,0 50,0' />";
            string mergeXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,0 100,0 50,100' />";
            string extractXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,100 100,100 50,0' />";
            // The points cross at the centre, so the polygon shows as two triangles meeting tip to
            // tip.
            string collateXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' Stretch='Fill' Points='0,0 100,0 0,100 100,100 0,0' />";

            // Nodes sit on a 100-unit pitch with 80-unit boxes, which leaves 20-unit gaps: column
            // i starts at left 20 + 100·i, and the rows start at top 20, 120 and 220. The first
            // two rows hold ten symbols each, and the third holds eleven, its last at left 1020.
            // Each call pairs a symbol name with its freshly parsed shape, so no two nodes share a
            // shape instance.
            addflow.AddNode(20, 20, 80, 80, "Rectangle", XamlReader.Load(rectangleXaml));
            addflow.AddNode(120, 20, 80, 80, "Decision", XamlReader.Load(decisionXaml));
            addflow.AddNode(220, 20, 80, 80, "Document", XamlReader.Load(documentXaml));
            addflow.AddNode(320, 20, 80, 80, "MultiDocument", XamlReader.Load(multiDocumentXaml));
            addflow.AddNode(420, 20, 80, 80, "Data", XamlReader.Load(dataXaml));
            addflow.AddNode(520, 20, 80, 80, "Start", XamlReader.Load(startXaml));
            addflow.AddNode(620, 20, 80, 80, "PaperTape", XamlReader.Load(paperTapeXaml));
            addflow.AddNode(720, 20, 80, 80, "Predefined", XamlReader.Load(predefinedXaml));
            addflow.AddNode(820, 20, 80, 80, "StoredData", XamlReader.Load(storedDataXaml));
            addflow.AddNode(920, 20, 80, 80, "InternalStorage", XamlReader.Load(internalStorageXaml));
            addflow.AddNode(20, 120, 80, 80, "SequentialData", XamlReader.Load(sequentialDataXaml));
            addflow.AddNode(120, 120, 80, 80, "DirectData", XamlReader.Load(directDataXaml));
            addflow.AddNode(220, 120, 80, 80, "ManualInput", XamlReader.Load(manualInputXaml));
            addflow.AddNode(320, 120, 80, 80, "Card", XamlReader.Load(cardXaml));
            addflow.AddNode(420, 120, 80, 80, "Delay", XamlReader.Load(delayXaml));
            addflow.AddNode(520, 120, 80, 80, "Terminator", XamlReader.Load(terminatorXaml));
            addflow.AddNode(620, 120, 80, 80, "Display", XamlReader.Load(displayXaml));
            addflow.AddNode(720, 120, 80, 80, "LoopLimit", XamlReader.Load(loopLimitXaml));
            addflow.AddNode(820, 120, 80, 80, "Preparation", XamlReader.Load(preparationXaml));
            addflow.AddNode(920, 120, 80, 80, "ManualOperation", XamlReader.Load(manualOperationXaml));
            addflow.AddNode(20, 220, 80, 80, "OffPageReference", XamlReader.Load(offPageReferenceXaml));
            addflow.AddNode(120, 220, 80, 80, "Transport", XamlReader.Load(transportXaml));
            addflow.AddNode(220, 220, 80, 80, "Sort", XamlReader.Load(sortXaml));
            addflow.AddNode(320, 220, 80, 80, "Or", XamlReader.Load(orXaml));
            addflow.AddNode(420, 220, 80, 80, "OrGate", XamlReader.Load(orGateXaml));
            addflow.AddNode(520, 220, 80, 80, "SummingJunction", XamlReader.Load(summingJunctionXaml));
            addflow.AddNode(620, 220, 80, 80, "ProcessIso9000", XamlReader.Load(processIso9000Xaml));
            addflow.AddNode(720, 220, 80, 80, "OffPageConnection", XamlReader.Load(offPageConnectionXaml));
            addflow.AddNode(820, 220, 80, 80, "Merge", XamlReader.Load(mergeXaml));
            addflow.AddNode(920, 220, 80, 80, "Extract", XamlReader.Load(extractXaml));
            addflow.AddNode(1020, 220, 80, 80, "Collate", XamlReader.Load(collateXaml));
        }

        #endregion

    }
}
