using Norritia.WPF.Flow;
namespace Adorners {
	internal partial class InPlaceTextboxAdorner : System.Windows.Documents.Adorner {
		private Norritia.WPF.Flow.AddFlow addFlow;
		private System.Windows.Controls.Canvas canvas;
		private System.Windows.Media.VisualCollection visuals;
		private Norritia.WPF.Flow.ContentItem contentItem;
		private InPlaceTextBox textBox;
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
