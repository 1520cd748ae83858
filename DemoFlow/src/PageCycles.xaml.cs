using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Norritia.Silverlight.Flow;
using Norritia.AlgoFlow;

namespace DemoFlow
{
	/// <summary>
	/// Demo of SL Flow Diagrammer : control of loops
	/// </summary>
	public partial class PageCycles : UserControl
	{
		#region methods

		/// <summary>
		/// Initializes a new instance of the <see cref="PageCycles" /> class.
		/// </summary>
		public PageCycles()
		{
			InitializeComponent();
			CreateDiagram();
			// The handler is attached after the sample diagram is built.
			KeyDown += PageCycles_KeyDown;
		}

		// KeyDown on the page
		void PageCycles_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes the current selection, the same as the Delete button.
			if (e.Key == Key.Delete)
			{
				addflow.Delete();
			}
		}

		// clear diagram
		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			addflow.Clear();
		}
		// delete selection
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			addflow.Delete();
		}
		// select all
		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			addflow.SelectAll();
		}
		// undo last action
		private void btnUndo_Click(object sender, RoutedEventArgs e)
		{
			addflow.TaskManager.Undo();
		}
		// redo = undo last undo
		private void btnRedo_Click(object sender, RoutedEventArgs e)
		{
			addflow.TaskManager.Redo();
		}
		// change nodes mouse interaction in diagram
		private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire during InitializeComponent, before comboBoxMode is
			// assigned. The combo item order must match the MouseSelection values.
			if (comboBoxMode != null)
				addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
		}
		// print diagram
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			Helpers.PrintDiagram(addflow, Name);
		}
		// switch bird-view display on and off
		private void checkBirdView_Click(object sender, RoutedEventArgs e)
		{
			// Value throws if IsChecked is null, so the check box must not be three-state.
			if (checkBirdView.IsChecked.Value)
				addflow.BirdView.Show(900, 25);
			else
				addflow.BirdView.Hide();
		}
		// management of the link added in user interaction
		private void addflow_LinkCreated(object sender, LinkCreatedEventArgs e)
		{
			// cycle control is active ?
			if (comboBoxCycleRule.SelectedIndex != 0)
			{
				IEnumerable<Node> nodes = addflow.Children.OfType<Node>();
				// canceling of new link if cycles are prohibited or not located
				if (comboBoxCycleRule.SelectedIndex == 1)
				{
					// canceling of new link if cycles are prohibited
					if (!Connect.IsDirectedAcyclicGraph(nodes))
						addflow.TaskManager.RemoveLastTask();
				}
				else if (comboBoxCycleRule.SelectedIndex == 2)
				{
					// canceling of new link if cycles are not located
					if (!Connect.IsAcyclicGraph(nodes))
						addflow.TaskManager.RemoveLastTask();
				}
			}
		}

		// create diagram
		private void CreateDiagram()
		{
			// The sample chain A->B->C is acyclic under both rules. With rule 1 a new C->A link is
			// rejected, and with rule 2 A->C is rejected as well.
			addflow.AddNode(20, 20, 60, 60, "A");
			addflow.AddNode(20, 240, 60, 60, "B");
			addflow.AddNode(240, 240, 60, 60, "C");
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();
			addflow.AddLink(nodes[0], nodes[1]);
			addflow.AddLink(nodes[1], nodes[2]);
		}

		#endregion
	}
}
