/*
 * Lets a double-click on the first selected node edit its text and tooltip in a dialog, and
 * records the change as an undoable task. The task is built from the node's values before the
 * dialog's values are written. Its Undo swaps the stored and current values, so Redo, which
 * repeats Undo, swaps them back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class CustomUndo : Page
	{
		public CustomUndo()
		{
			InitializeComponent();
			addflow.ApplyTemplate();
			CreateDiagram();
		}

		void CreateDiagram()
		{
			addflow.CanEditContentItem = false;
			addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
			addflow.NodeModel.Text = "Double click me!";
			// The text argument replaces the model's text, so the model's text is passed.
			addflow.AddNode(new Node(100, 100, 200, 80, addflow.NodeModel.Text, addflow));
		}

		void addflow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2)
			{
				if (addflow.SelectedItems != null && addflow.SelectedItems.Count > 0)
				{
					if (addflow.SelectedItems[0] is Node)
					{
						Node node = addflow.SelectedItems[0] as Node;
						NodePropDlg dlg = new NodePropDlg(node);

						// Places the dialog's top-left corner at the node's location, converted
						// from the control's coordinates to screen coordinates.
						Point point = addflow.PointToScreen(node.Location);
						dlg.Left = point.X;
						dlg.Top = point.Y;

						if (dlg.ShowDialog() == true)
						{
							addflow.TaskManager.SubmitTask(new NodePropertiesTask(node, node.Text, node.Tooltip));
							node.Text = dlg.NodeText;
							node.Tooltip = dlg.NodeToolTip;
						}
					}
				}
			}
		}
	}

	class NodePropertiesTask : Task
	{
		string oldText;
		string oldTooltip;
		Node node;

		private NodePropertiesTask()
		{
		}

		internal NodePropertiesTask(Node node, string oldText, string oldTooltip)
		{
			this.Code = (Norritia.WPF.Flow.Action)1002;
			this.node = node;
			this.oldText = oldText;
			this.oldTooltip = oldTooltip;
		}

		public override void Redo()
		{
			Undo();
		}

		public override void Undo()
		{
			// Example: with node text "B" and stored "A", Undo leaves the node showing "A" with
			// "B" stored, and a second call reverses this.
			string copytext = node.Text;
			node.Text = oldText;
			oldText = copytext;
			string copytooltip = node.Tooltip;
			node.Tooltip = oldTooltip;
			oldTooltip = copytooltip;
		}
	}
}
