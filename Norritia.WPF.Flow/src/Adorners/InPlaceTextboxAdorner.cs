using Norritia.WPF.Flow;
namespace Adorners {
	internal class InPlaceTextboxAdorner : System.Windows.Documents.Adorner {
		private Norritia.WPF.Flow.AddFlow addFlow;
		private System.Windows.Controls.Canvas canvas;
		private System.Windows.Media.VisualCollection visuals;
		private Norritia.WPF.Flow.ContentItem contentItem;
		private InPlaceTextBox textBox;
		/// <summary>
		/// Created when the edit begins, so it keeps the text from before the edit.
		/// </summary>
		private TextEditTask textEditTask;
		/// <summary>
		/// Editing starts on Loaded, not here, so the text box is created once the adorner is in
		/// the visual tree.
		/// </summary>
		internal InPlaceTextboxAdorner(Norritia.WPF.Flow.AddFlow owner, Norritia.WPF.Flow.ContentItem item) : base(owner) {
			addFlow = owner;
			contentItem = item;
			canvas = new System.Windows.Controls.Canvas();
			visuals = new System.Windows.Media.VisualCollection(this);
			visuals.Add(canvas);
			this.Loaded += new System.Windows.RoutedEventHandler(InPlaceTextboxAdorner_Loaded);
		}
		private void InPlaceTextboxAdorner_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			BeginEdit(contentItem);
		}
		/// <summary>
		/// Puts the editor on the canvas and gives it the focus. The text box is placed on the
		/// item's bounds, in diagram coordinates, which are the control's own coordinates.
		/// </summary>
		private void BeginEdit(Norritia.WPF.Flow.ContentItem item) {
			textEditTask = new TextEditTask(item);
			textBox = new InPlaceTextBox(this, item);
			canvas.Children.Add(textBox);
			textBox.Focus();
		}
		/// <summary>
		/// With commit, AfterEdit is raised with the typed text; unless it is cancelled, the item
		/// takes the text (as the handler left it), the TextEditTask is submitted when the text
		/// changed, and the item ends its edit. Without commit, CancelEdit is raised; then, as after
		/// a cancelled AfterEdit, the item cancels its edit and keeps its text. Either way the item's
		/// EndEdit or CancelEdit closes the editor through AddFlow.InvokeEndEdit.
		/// </summary>
		internal void EndEdit(Norritia.WPF.Flow.ContentItem item, bool commit) {
			// Closing the editor can take its focus away and call this again; only the first
			// call ends the edit.
			TextEditTask task = textEditTask;
			if(task == null) {
				return;
			}
			textEditTask = null;
			string text = textBox != null ? textBox.Text : item.Text;
			if(commit) {
				AfterEditEventArgs args = new AfterEditEventArgs(text, item);
				addFlow.RaiseAfterEdit(args);
				if(!args.Cancel.Cancel) {
					if(item.Text != args.Text) {
						item.Text = args.Text;
						if(addFlow.TaskManager.IsRecording) {
							addFlow.TaskManager.SubmitTask(task);
						}
					}
					item.EndEdit();
					return;
				}
			}
			else {
				addFlow.RaiseCancelEdit(new CancelEditEventArgs(text, item));
			}
			item.CancelEdit();
		}
		protected override int VisualChildrenCount {
			get {
				return visuals.Count;
			}
		}
		protected override System.Windows.Media.Visual GetVisualChild(int index) {
			return visuals[index];
		}
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize) {
			// The canvas is sized to the whole control rather than finalSize, so the editor's
			// Canvas position lines up with diagram coordinates.
			canvas.Arrange(new System.Windows.Rect(0d, 0d, addFlow.ActualWidth, addFlow.ActualHeight));
			return finalSize;
		}
	}
}
