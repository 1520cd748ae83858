/*
 * Shows a node's text and tooltip for editing. The OK handler copies them into NodeText and
 * NodeToolTip and sets DialogResult, which closes the dialog and makes ShowDialog return true.
 */
using System.Windows;
using System.Windows.Controls;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class NodePropDlg : Window
	{
		string nodeText;
		public  string NodeText
		{
			get
			{
				return nodeText;
			}
			set
			{
				nodeText = value;
			}
		}

		string nodeToolTip;
		public  string NodeToolTip
		{
			get
			{
				return nodeToolTip;
			}
			set
			{
				nodeToolTip = value;
			}
		}

		public NodePropDlg(Node node)
		{
			InitializeComponent();
			textTextBox.Text = node.Text;
			tooltipTextBox.Text = node.Tooltip;
			textTextBox.Focus();
		}

		void okButton_Click(object sender, RoutedEventArgs e)
		{
			// An empty box yields null rather than an empty string.
			this.NodeText = textTextBox.Text.Length > 0 ? textTextBox.Text : null;
			this.NodeToolTip = tooltipTextBox.Text.Length > 0 ? tooltipTextBox.Text : null;

			this.DialogResult = true;
		}
	}
}
