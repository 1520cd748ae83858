using System;
namespace Norritia.WPF.Flow {
	/// <summary>Represents a common base type which all the items contained in the AddFlow should inherit.</summary>
	public abstract class Item : System.Windows.DependencyObject, ISelectable {
		/// <summary>ForegroundProperty</summary>
		public static readonly System.Windows.DependencyProperty ForegroundProperty = System.Windows.Documents.TextElement.ForegroundProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Brushes.Black, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontFamilyProperty</summary>
		public static readonly System.Windows.DependencyProperty FontFamilyProperty = System.Windows.Documents.TextElement.FontFamilyProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.SystemFonts.MessageFontFamily, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontSizeProperty</summary>
		public static readonly System.Windows.DependencyProperty FontSizeProperty = System.Windows.Documents.TextElement.FontSizeProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.SystemFonts.MessageFontSize, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontStyleProperty</summary>
		public static readonly System.Windows.DependencyProperty FontStyleProperty = System.Windows.Documents.TextElement.FontStyleProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.SystemFonts.MessageFontStyle, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontWeightProperty</summary>
		public static readonly System.Windows.DependencyProperty FontWeightProperty = System.Windows.Documents.TextElement.FontWeightProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.SystemFonts.MessageFontWeight, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontStretchProperty</summary>
		public static readonly System.Windows.DependencyProperty FontStretchProperty = System.Windows.Documents.TextElement.FontStretchProperty.AddOwner(typeof(Item), new System.Windows.FrameworkPropertyMetadata(System.Windows.FontStretches.Normal, new System.Windows.PropertyChangedCallback(Item.AppearancePropertyChanged)));
		/// <summary>FontStrikethroughProperty</summary>
		public static readonly System.Windows.DependencyProperty FontStrikethroughProperty = System.Windows.DependencyProperty.Register(Adorners.EmbeddedResources.GetString(724), typeof(bool), typeof(Item), new System.Windows.FrameworkPropertyMetadata(false, new System.Windows.PropertyChangedCallback(AppearancePropertyChanged)));
		/// <summary>FontUnderlineProperty</summary>
		public static readonly System.Windows.DependencyProperty FontUnderlineProperty = System.Windows.DependencyProperty.Register(Adorners.EmbeddedResources.GetString(759), typeof(bool), typeof(Item), new System.Windows.FrameworkPropertyMetadata(false, new System.Windows.PropertyChangedCallback(AppearancePropertyChanged)));
		/// <summary>
		/// Set by other parts of the control; nothing in this class reads or writes it after
		/// construction.
		/// </summary>
		internal bool IsDirty;
		/// <summary>
		/// Starts true so the first layout pass measures the item before it is ever drawn.
		/// </summary>
		internal bool MeasureNeeded = true;
		internal Task PendingTask;
		private AddFlow addFlow;
		private System.Windows.Rect bounds;
		private System.Windows.Media.DrawingVisual visual;
		private System.Collections.Generic.List<Caption> captions;
		private bool isSelected;
		private bool isSelectable;
		private bool isHitTestVisible;
		private System.Windows.Media.Brush fill = System.Windows.Media.Brushes.White;
		private System.Windows.Media.Brush stroke = System.Windows.Media.Brushes.Black;
		private double strokeThickness = 1d;
		private System.Windows.Media.DashStyle dashStyle = System.Windows.Media.DashStyles.Solid;
		private string text;
		private BackMode backMode;
		private string tooltip;
		/// <summary>
		/// Internal so only the control's own item types can derive and be created.
		/// </summary>
		internal Item() {
			Visual = new System.Windows.Media.DrawingVisual();
			// Tags the visual with its owning item so a hit test on the visual can map back to
			// this item.
			Visual.SetValue(Norritia.WPF.Flow.AddFlow.ItemProperty, this);
		}
		/// <summary>Draws the item</summary>
		internal abstract void Draw();
		/// <summary>Called when the item is selected</summary>
		internal abstract void OnSelected(AddFlow addFlow);
		/// <summary>Called when the item is deselected</summary>
		internal abstract void OnDeselected(AddFlow addFlow);
		/// <summary>Forces the re-drawing of the item</summary>
		public void Refresh() {
			// Marks the item stale and asks the owner to re-measure; with no owner yet, the flag
			// stays set and is honoured on the first layout. A change of an item in a diagram
			// marks the diagram as changed.
			MeasureNeeded = true;
			if (AddFlow != null) {
				AddFlow.IsChanged = true;
				AddFlow.InvalidateMeasure();
			}
		}
		/// <summary>Scrolls the scroll viewer so that the item is centered in the viewport.</summary>
		public void BringIntoView() {
			// An item not yet added to a control, or a control without a scroll viewer, has
			// nothing to scroll.
			if(AddFlow == null)
				return;
			var scroll = AddFlow.ScrollOwner;
			if(scroll == null)
				return;
			double zoom = AddFlow.Zoom;
			var p = Adorners.BorderPointExtractor.GetCenter(Bounds);
			// Viewport sizes are in screen pixels, so they are divided by zoom to get diagram
			// units before halving. Example: zoom 2, viewport 800 wide, centre X 1000 gives 1000 -
			// 200 = 800.
			p = new System.Windows.Point(p.X - scroll.ViewportWidth / zoom / 2, p.Y - scroll.ViewportHeight / zoom / 2);
			// Scroll offsets are in screen pixels, so the diagram-unit corner is scaled back by
			// zoom; 800 at zoom 2 scrolls to 1600.
			p.X *= zoom; p.Y *= zoom;
			scroll.ScrollToHorizontalOffset(p.X);
			scroll.ScrollToVerticalOffset(p.Y);
		}
		/// <summary>Returns the addFlow owner of the item or null if this item has not been associated with one.</summary>
		public AddFlow AddFlow {
			get {
				return addFlow;
			}
			internal set {
				addFlow = value;
			}
		}
		/// <summary>Returns the item bounding rectangle</summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Returns the item bounding rectangle")]
		public System.Windows.Rect Bounds {
			get {
				return bounds;
			}
			internal set {
				bounds = value;
			}
		}
		/// <summary>Returns the visual of this item.</summary>
		public System.Windows.Media.DrawingVisual Visual {
			get {
				return visual;
			}
			internal set {
				visual = value;
			}
		}
		/// <summary>Returns the list of captions attached to this item.</summary>
		public System.Collections.Generic.List<Caption> Captions {
			get {
				return captions;
			}
			internal set {
				captions = value;
			}
		}
		/// <summary>Returns/sets a flag indicating if the item is selected or not</summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Returns/sets a flag indicating if the item is selected or not")]
		[System.ComponentModel.Category("Behavior")]
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				// An unselectable item cannot become selected, but one that is already selected
				// can still be deselected.
				if(!IsSelectable) {
					if(!isSelected) {
						return;
					}
				}
				// Setting the current value does nothing, so neither the selection list nor the
				// event sees duplicates.
				if(isSelected != value) {
					isSelected = value;
					if(AddFlow != null) {
						// The selection list is updated before OnSelected or OnDeselected runs, so
						// those overrides already see the new membership.
						if(isSelected) {
							AddFlow.SelectedItems.Add(this);
							OnSelected(AddFlow);
						}
						else {
							AddFlow.SelectedItems.Remove(this);
							OnDeselected(AddFlow);
						}
						// The event is suppressed while the control turns sending off, for example
						// during a bulk selection change.
						if(AddFlow.CanSendSelectionChangedEvent) {
							AddFlow.RaiseSelectionChanged(this);
						}
					}
				}
			}
		}
		/// <summary>Determines whether the item is selectable by clicking on it with the mouse or unselectable (readonly or inactive).</summary>
		[System.ComponentModel.Description("Determines whether the item is selectable by clicking on it with the mouse or unselectable (readonly or inactive).")]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.DefaultValue(true)]
		public bool IsSelectable {
			get {
				return isSelectable;
			}
			set {
				isSelectable = value;
			}
		}
		/// <summary>Returns/sets a flag indicating whether an item is included in rendering or interaction hit test results.</summary>
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Description("Determines whether the item can be hit tested.")]
		public bool IsHitTestVisible {
			get {
				return isHitTestVisible;
			}
			set {
				isHitTestVisible = value;
			}
		}
		/// <summary>This property allows you to set the text color.</summary>
		[System.ComponentModel.Category("Font")]
		public System.Windows.Media.Brush Foreground {
			get {
				return (System.Windows.Media.Brush)GetValue(ForegroundProperty);
			}
			set {
				SetValue(ForegroundProperty, value);
			}
		}
		/// <summary>Gets or sets the requested font family</summary>
		[System.ComponentModel.Category("Font")]
		public System.Windows.Media.FontFamily FontFamily {
			get {
				return (System.Windows.Media.FontFamily)GetValue(FontFamilyProperty);
			}
			set {
				SetValue(FontFamilyProperty, value);
			}
		}
		/// <summary>Gets or sets the requested font size.</summary>
		[System.ComponentModel.Category("Font")]
		public double FontSize {
			get {
				return (double)GetValue(FontSizeProperty);
			}
			set {
				SetValue(FontSizeProperty, value);
			}
		}
		/// <summary>Gets or sets the requested font style</summary>
		[System.ComponentModel.Category("Font")]
		public System.Windows.FontStyle FontStyle {
			get {
				return (System.Windows.FontStyle)GetValue(FontStyleProperty);
			}
			set {
				SetValue(FontStyleProperty, value);
			}
		}
		/// <summary>Gets or sets the requested font weight</summary>
		[System.ComponentModel.Category("Font")]
		public System.Windows.FontWeight FontWeight {
			get {
				return (System.Windows.FontWeight)GetValue(FontWeightProperty);
			}
			set {
				SetValue(FontWeightProperty, value);
			}
		}
		/// <summary>Gets or sets the degree to which a font is condensed or expanded on the screen.</summary>
		[System.ComponentModel.Category("Font")]
		public System.Windows.FontStretch FontStretch {
			get {
				return (System.Windows.FontStretch)GetValue(FontStretchProperty);
			}
			set {
				SetValue(FontStretchProperty, value);
			}
		}
		/// <summary>Indicates whether the FontStrikethroughProperty is set to true.</summary>
		[System.ComponentModel.Category("Font")]
		public bool FontStrikethrough {
			get {
				return (bool)GetValue(FontStrikethroughProperty);
			}
			set {
				SetValue(FontStrikethroughProperty, value);
			}
		}
		/// <summary>Indicates whether the FontUnderline property is set to true.</summary>
		[System.ComponentModel.Category("Font")]
		public bool FontUnderline {
			get {
				return (bool)GetValue(FontUnderlineProperty);
			}
			set {
				SetValue(FontUnderlineProperty, value);
			}
		}
		/// <summary>Returns/sets the brush used to fill the item</summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Returns/sets the brush used to fill the item")]
		public System.Windows.Media.Brush Fill {
			get {
				return fill;
			}
			set {
				// Reference comparison; a brush changed in place without being replaced does not
				// trigger a redraw here.
				if(fill != value) {
					fill = value;
					Refresh();
				}
			}
		}
		/// <summary>Returns/sets the brush used to draw the item</summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Returns/sets the brush used to draw the item")]
		public System.Windows.Media.Brush Stroke {
			get {
				return stroke;
			}
			set {
				if(stroke != value) {
					stroke = value;
					Refresh();
				}
			}
		}
		/// <summary>Returns/sets the pen width used to draw the item.</summary>
		[System.ComponentModel.DefaultValue(1d)]
		[System.ComponentModel.Description("Returns/sets the pen width used to draw the item.")]
		[System.ComponentModel.Category("Appearance")]
		public double StrokeThickness {
			get {
				return strokeThickness;
			}
			set {
				if(strokeThickness != value) {
					strokeThickness = value;
					Refresh();
				}
			}
		}
		/// <summary>Returns/sets the DashStyle of the pen used to draw the item.</summary>
		[System.ComponentModel.Description("Returns/sets the DashStyle of the pen used to draw the item.")]
		[System.ComponentModel.Category("Appearance")]
		public System.Windows.Media.DashStyle DashStyle {
			get {
				return dashStyle;
			}
			set {
				if(dashStyle != value) {
					dashStyle = value;
					Refresh();
				}
			}
		}
		/// <summary>Returns/sets the text associated with the item</summary>
		[System.ComponentModel.DefaultValue((string)null)]
		[System.ComponentModel.Category("Data")]
		[System.ComponentModel.Description("Returns/sets the text associated with the item")]
		public string Text {
			get {
				return text;
			}
			set {
				if(text != value) {
					text = value;
					Refresh();
				}
			}
		}
		/// <summary>Determines whether the background remains untouched or if it is filled with the current background color before the text of the item</summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(Norritia.WPF.Flow.BackMode.Transparent)]
		[System.ComponentModel.Description("Determines whether the background remains untouched or if it is filled with the current background color before the text of the item")]
		public BackMode BackMode {
			get {
				return backMode;
			}
			set {
				if(backMode != value) {
					backMode = value;
					Refresh();
				}
			}
		}
		/// <summary>Returns/sets the tooltip associated with the item</summary>
		[System.ComponentModel.Description("Returns/sets the tooltip associated with the item")]
		[System.ComponentModel.Category("Data")]
		[System.ComponentModel.DefaultValue((string)null)]
		public string Tooltip {
			get {
				return tooltip;
			}
			set {
				// No Refresh here, unlike the appearance setters, because the tooltip does not
				// affect drawing.
				tooltip = value;
			}
		}
		/// <summary>Returns/sets the z-order index of the item</summary>
		[System.ComponentModel.Category("Layout")]
		[System.ComponentModel.Description("Returns/sets the z-order index of the item")]
		internal int ZOrder {
			get {
				return GetZIndex();
			}
			set {
				SetZIndex(value);
			}
		}
		/// <summary>
		/// The z-order is the item's position in the owner's Items list, so it is 0 both for the
		/// bottom item and for an item with no owner.
		/// </summary>
		internal int GetZIndex() {
			if(AddFlow == null) {
				return 0;
			}
			return AddFlow.Items.IndexOf(this);
		}
		internal void SetZIndex(int i) {
			if(AddFlow == null) {
				return;
			}
			// When virtualizing, only Items bounds the index; otherwise the range is the count of
			// visual children, which ReinsertAt keeps in step with Items.
			int n = AddFlow.IsVirtualizing ? AddFlow.Items.Count : AddFlow.Visual.Children.Count;
			// Valid range is 0 to count - 1; with 5 items, 5 throws.
			if(i < 0 || i >= n) {
				throw new System.ArgumentOutOfRangeException();
			}
			if(GetZIndex() != i) {
				// The undo task is submitted before the move, so it is created while the item
				// still has its old index.
				if(AddFlow.TaskManager.IsRecording) {
					AddFlow.TaskManager.SubmitTask(new Adorners.ZOrderTask(this));
				}
				ReinsertAt(i);
			}
		}
		/// <summary>
		/// Remove then insert at the same index; removing first shifts later indices down, so the
		/// given index is the final position in the shortened list.
		/// </summary>
		internal void ReinsertAt(int index) {
			AddFlow.Items.Remove(this);
			AddFlow.Items.Insert(index, this);
			// Visual children are only kept in list order when not virtualizing; otherwise the
			// drawing order comes from Items alone. A page may add visuals of its own to Visual
			// (lanes, titles), so the visual goes just below that of the item now above it, or on
			// top, rather than at index.
			if(!AddFlow.IsVirtualizing) {
				AddFlow.Visual.Children.Remove(Visual);
				int next = (index + 1 < AddFlow.Items.Count) ? AddFlow.Visual.Children.IndexOf(AddFlow.Items[index + 1].Visual) : -1;
				AddFlow.Visual.Children.Insert((next >= 0) ? next : AddFlow.Visual.Children.Count, Visual);
			}
			Refresh();
		}
		/// <summary>
		/// Shared callback for every font and foreground property, so any text appearance change
		/// forces a re-measure.
		/// </summary>
		private static void AppearancePropertyChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args) {
			var item = obj as Norritia.WPF.Flow.Item;
			if(item != null) {
				item.Refresh();
			}
		}
		internal void RemoveCaptions() {
			if(AddFlow != null) {
				if(Captions != null) {
					if(Captions.Count > 0) {
						// Works on a snapshot and walks backward because RemoveCaption may remove
						// entries from Captions while the loop runs.
						var rg = Captions.ToArray();
						for (int i = rg.Length - 1; i >= 0; i--) {
							AddFlow.RemoveCaption(rg[i]);
						}
					}
				}
			}
		}
	}
}
