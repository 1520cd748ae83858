/*
 * Hosts a navigation frame that shows example diagram pages picked from a tree view, and exposes
 * the AddFlow control found on the current page through a dependency property so that the menus,
 * toolbar and routed commands act on whichever diagram is shown. Navigation sets AddFlow from the
 * page's element named "addflow" and syncs the title and mouse-mode menu checks. File commands
 * share strLoadedFile and the control's changed flag: OkToTrash runs before New and Open, and each
 * successful save resets the flag and refreshes the title. Loading, saving, clipboard work and
 * printing go through Serial and DiagramPaginator.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using Norritia.WPF.Flow;
using Norritia.WPF.XMLFlow;
using System.Printing;

namespace DemoFlow
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Defaults to null and stays null until a navigated page has an element named "addflow";
        /// the CanExecute handlers test for null before reading it.
        /// </summary>
        public static readonly DependencyProperty AddFlowProperty = DependencyProperty.Register("AddFlow",
            typeof(AddFlow),
            typeof(MainWindow),
            new FrameworkPropertyMetadata(
                null                                                        // Default value
                )
            );
        public AddFlow AddFlow
        {
            get { return (AddFlow)GetValue(AddFlowProperty); }
            set { SetValue(AddFlowProperty, value); }
        }
        /// <summary>
        /// The assembly title is read once here because the title bar, message boxes and print job
        /// name all reuse it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.strAppTitle = GetAppTitle();
        }
        private string strAppTitle;
        /// <summary>
        /// Null means the diagram is untitled; the save paths also treat an empty string as having
        /// no file.
        /// </summary>
        private string strLoadedFile;

        /// <summary>
        /// Starts on the state diagram example and selects the matching tree node so the tree and
        /// the frame agree; that selection also raises treeView_SelectedItemChanged, which sets the
        /// frame Source again.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.treeView.Focus();
            this.frameDemo.Navigate(new Uri("Examples/StateDiagram.xaml", UriKind.Relative));
            SelectPageByAttribute(this.treeView, "StateDiagram");
        }
        /// <summary>
        /// Depth-first search over the tree's data items, which are XmlElements compared by their
        /// Header attribute. Containers exist only for generated items, so each branch is expanded
        /// before recursing to create its children, and it is collapsed back if the match is not
        /// found there. Returns true as soon as a match is found, which leaves the path to that
        /// node expanded.
        /// </summary>
        static bool SelectPageByAttribute(ItemsControl ctrl, string strAttribute)
        {
            foreach (object dataItem in ctrl.Items)
            {
                TreeViewItem item = ctrl.ItemContainerGenerator.ContainerFromItem(dataItem) as TreeViewItem;
                XmlElement xmlItem = dataItem as XmlElement;
                // A match on the data item returns true even when its container has not been
                // generated yet, in which case nothing gets selected.
                if (strAttribute == xmlItem.GetAttribute("Header"))
                {
                    if (item != null)
                        if (!item.IsSelected)
                            item.IsSelected = true;
                    return true;
                }
                else if (item != null)
                    if (item.HasItems)
                    {
                        // Remembering the old state lets a branch that holds no match revert, so
                        // only the path to the found item stays expanded.
                        bool bExpanded = item.IsExpanded;
                        item.IsExpanded = true;
                        if (SelectPageByAttribute(item, strAttribute))
                            return true;
                        item.IsExpanded = bExpanded;
                    }
            }
            return false;
        }
        /// <summary>
        /// Pages with no "addflow" element set AddFlow to null and keep the previous title. The
        /// page title comes from a "PageTitle" resource, and the three menu checks mirror the
        /// control's current MouseSelection.
        /// </summary>
        private void frameDemo_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Page page = (Page)e.Content;
            if (page == null)
                return;
            this.AddFlow = page.FindName("addflow") as AddFlow;
            if (this.AddFlow != null)
            {
                this.Title = this.strAppTitle + ": " + (string)page.FindResource("PageTitle");
                this.SelectModeMenuItem.IsChecked = this.AddFlow.MouseSelection == MouseSelection.Node;
                this.ZoomModeMenuItem.IsChecked = this.AddFlow.MouseSelection == MouseSelection.Zoom;
                this.PanModeMenuItem.IsChecked = this.AddFlow.MouseSelection == MouseSelection.Pan;
            }
        }
        /// <summary>
        /// SelectedValue holds a relative page path, such as "Examples/StateDiagram.xaml"; a node
        /// with no value only gets expanded.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.treeView.SelectedItem != null)
            {
                if (this.treeView.SelectedValue != null)
                {
                    this.frameDemo.Source = new Uri(this.treeView.SelectedValue as string, UriKind.Relative);
                }
                // Ensure the item is expanded
                TreeViewItem container = this.treeView.ItemContainerGenerator.ContainerFromItem(this.treeView.SelectedItem) as TreeViewItem;
                if (container != null)
                    container.IsExpanded = true;
            }
        }
        /// <summary>
        /// Clearing the undo history and the changed flag as well as the items means the next
        /// OkToTrash will not prompt for an empty diagram.
        /// </summary>
        void NewOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (!OkToTrash())
                return;

            strLoadedFile = null;
            UpdateTitle();

            AddFlow.Clear();
            AddFlow.TaskManager.Clear();
            AddFlow.ResetChangedFlag();
        }
        /// <summary>
        /// Order matters: selection is cleared before Clear, and the task history is cleared both
        /// before and after LoadFile so the steps of loading cannot be undone. Cancelling the
        /// dialog leaves the diagram and strLoadedFile untouched.
        /// </summary>
        void OpenOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (!OkToTrash())
                return;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.Filter = "Xml files(*.xml)|*.xml|All Files(*.*)|*.*";
            if (dlg.ShowDialog(this).Value)
            {
                // Mandatory for loading
                AddFlow.UnselectAll();
                // Loading
                AddFlow.Clear();
                AddFlow.TaskManager.Clear();
                LoadFile(AddFlow, dlg.FileName);
                // After loading
                strLoadedFile = dlg.FileName;
                UpdateTitle();
                AddFlow.TaskManager.Clear();
                AddFlow.ResetChangedFlag();
            }
        }
        /// <summary>
        /// Offers the current file name as the default; the dialog updates strLoadedFile only if
        /// the user confirms.
        /// </summary>
        void SaveAsOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            this.SaveFileDlg(strLoadedFile);
        }

        /// <summary>
        /// With no file yet, Save acts as Save As with an empty proposed name.
        /// </summary>
        void SaveOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (strLoadedFile == null || strLoadedFile.Length == 0)
            {
                this.SaveFileDlg("");
                return;
            }
            SaveFile(AddFlow, strLoadedFile);
            AddFlow.ResetChangedFlag();
            UpdateTitle();
        }
        /// <summary>
        /// The print dialog's printable area sets the page size used by the paginator in Print.
        /// </summary>
        void PrintOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
            if (printDlg.ShowDialog().Value)
            {
                Print(AddFlow, printDlg, strAppTitle);
            }
        }
        void CloseOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            this.Close();
        }
        /// <summary>
        /// Undo and Redo are disabled while no page has supplied an AddFlow; the menu headers in
        /// EditMenuItem_SubmenuOpened depend on this enabled state.
        /// </summary>
        void UndoCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = AddFlow != null && AddFlow.TaskManager.CanUndo;
        }
        void UndoOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            AddFlow.TaskManager.Undo();
        }
        void RedoCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = AddFlow != null && AddFlow.TaskManager.CanRedo;
        }
        void RedoOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            AddFlow.TaskManager.Redo();
        }

        /// <summary>
        /// Delete, Cut and Copy share one rule: a control is present, it is enabled, and at least
        /// one item is selected.
        /// </summary>
        void DeleteCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = AddFlow != null && AddFlow.IsEnabled && AddFlow.SelectedItems.Count > 0;
        }
        void DeleteOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            AddFlow.Delete();
        }
        void CutCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = AddFlow != null && AddFlow.IsEnabled && AddFlow.SelectedItems.Count > 0;
        }
        void CutOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Cut(AddFlow);
        }
        void CopyCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = AddFlow != null && AddFlow.IsEnabled && AddFlow.SelectedItems.Count > 0;
        }
        void CopyOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Copy(AddFlow);
        }
        /// <summary>
        /// Paste depends only on the clipboard holding text data, not on whether AddFlow is set.
        /// </summary>
        void PasteCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = Clipboard.GetDataObject().GetDataPresent(DataFormats.Text);
        }
        void PasteOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Paste(AddFlow);
        }

        void SelectAllOnExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            AddFlow.SelectAll();
        }

        /// <summary>
        /// Toggles between Node and None. The three modes are exclusive, so the other two checks
        /// are cleared; for example, in Pan mode a click gives Node, checks Select and unchecks
        /// Pan.
        /// </summary>
        void SelectModeOnClick(object sender, RoutedEventArgs args)
        {
            if (AddFlow.MouseSelection == MouseSelection.Node)
            {
                AddFlow.MouseSelection = MouseSelection.None;
            }
            else
            {
                AddFlow.MouseSelection = MouseSelection.Node;
            }
            SelectModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Node);
            PanModeMenuItem.IsChecked = false;
            ZoomModeMenuItem.IsChecked = false;
        }
        /// <summary>
        /// Same toggle pattern as SelectModeOnClick, for Pan.
        /// </summary>
        void PanModeOnClick(object sender, RoutedEventArgs args)
        {
            if (AddFlow.MouseSelection == MouseSelection.Pan)
            {
                AddFlow.MouseSelection = MouseSelection.None;
            }
            else
            {
                AddFlow.MouseSelection = MouseSelection.Pan;
            }
            PanModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Pan);
            SelectModeMenuItem.IsChecked = false;
            ZoomModeMenuItem.IsChecked = false;
        }
        /// <summary>
        /// Same toggle pattern as SelectModeOnClick, for Zoom.
        /// </summary>
        void ZoomModeOnClick(object sender, RoutedEventArgs args)
        {
            if (AddFlow.MouseSelection == MouseSelection.Zoom)
            {
                AddFlow.MouseSelection = MouseSelection.None;
            }
            else
            {
                AddFlow.MouseSelection = MouseSelection.Zoom;
            }
            ZoomModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Zoom);
            PanModeMenuItem.IsChecked = false;
            SelectModeMenuItem.IsChecked = false;
        }

        /// <summary>
        /// Builds the Undo and Redo labels from the pending task codes, for example "_Undo link
        /// creation". The mode checks are re-read here because the combo box can change
        /// MouseSelection without touching the menu items.
        /// </summary>
        void EditMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (UndoMenuItem.IsEnabled == true)
                UndoMenuItem.Header = "_Undo " + ActionName(AddFlow.TaskManager.UndoCode);
            else
                UndoMenuItem.Header = "_Undo";
            if (RedoMenuItem.IsEnabled == true)
                RedoMenuItem.Header = "_Redo " + ActionName(AddFlow.TaskManager.RedoCode);
            else
                RedoMenuItem.Header = "_Redo";
            SelectModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Node);
            ZoomModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Zoom);
            PanModeMenuItem.IsChecked = (AddFlow.MouseSelection == MouseSelection.Pan);
        }
        /// <summary>
        /// The four z-order items share the Delete/Cut/Copy rule, worked out each time the submenu
        /// opens.
        /// </summary>
        void ZOrderMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            bool enabled = AddFlow.IsEnabled && AddFlow.SelectedItems.Count > 0;
            BringToFrontMenuItem.IsEnabled = enabled;
            SendToBackMenuItem.IsEnabled = enabled;
            SendBackwardMenuItem.IsEnabled = enabled;
            BringForwardMenuItem.IsEnabled = enabled;
        }

        void BringToFrontOnClick(object sender, RoutedEventArgs args)
        {
            AddFlow.BringToFront();
        }
        void SendToBackOnClick(object sender, RoutedEventArgs args)
        {
            AddFlow.SendToBack();
        }
        void BringForwardOnClick(object sender, RoutedEventArgs args)
        {
            AddFlow.BringForward();
        }
        void SendBackwardOnClick(object sender, RoutedEventArgs args)
        {
            AddFlow.SendBackward();
        }

        void AboutOnClick(object sender, RoutedEventArgs args)
        {
            MessageBox.Show("AddFlow for WPF 2016 Demo\r\n" +
                "Copyright © 2009-2016 Example Components Ltd",
                            "AddFlow for WPF 2016");
        }

        /// <summary>
        /// The slider is in percent: 150 gives Zoom 1.5 and shows "1.5". Moves made before a
        /// diagram is present are ignored.
        /// </summary>
        void SliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.AddFlow != null)
            {
                this.AddFlow.Zoom = e.NewValue / 100;
                this.TextBlockZoom.Text = this.AddFlow.Zoom.ToString();
            }
        }

        /// <summary>
        /// Combo index order maps to modes 0 None, 1 Selection, 2 Selection2, 3 Node, 4 Zoom, 5
        /// Pan, 6 DrawRectangle; any other index, including -1 with nothing selected, leaves the
        /// mode unchanged.
        /// </summary>
        void ComboBoxMouseSelections_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.AddFlow != null)
            {
                ComboBox combo = sender as ComboBox;
                if (combo != null)
                {
                    var selected = combo.SelectedIndex;
                    switch (selected)
                    {
                        case 0:
                            AddFlow.MouseSelection = MouseSelection.None;
                            break;
                        case 1:
                            AddFlow.MouseSelection = MouseSelection.Selection;
                            break;
                        case 2:
                            AddFlow.MouseSelection = MouseSelection.Selection2;
                            break;
                        case 3:
                            AddFlow.MouseSelection = MouseSelection.Node;
                            break;
                        case 4:
                            AddFlow.MouseSelection = MouseSelection.Zoom;
                            break;
                        case 5:
                            AddFlow.MouseSelection = MouseSelection.Pan;
                            break;
                        case 6:
                            AddFlow.MouseSelection = MouseSelection.DrawRectangle;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the file name, so "diagrams\flow.xml" becomes "flow.xml - " followed by the
        /// assembly title.
        /// </summary>
        void UpdateTitle()
        {
            if (strLoadedFile == null)
            {
                Title = "Untitled - " + strAppTitle;
                return;
            }
            Title = System.IO.Path.GetFileName(strLoadedFile) + " - " + strAppTitle;
        }
        /// <summary>
        /// Returns true only when the user confirms and the save completes; on cancel,
        /// strLoadedFile keeps its old value and false tells OkToTrash to abort.
        /// </summary>
        bool SaveFileDlg(string strFileName)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = strFileName;
            dlg.Filter = "Xml files(*.xml)|*.xml|All Files(*.*)|*.*";
            if (dlg.ShowDialog(this).Value)
            {
                strLoadedFile = dlg.FileName;
                SaveFile(AddFlow, strLoadedFile);
                AddFlow.ResetChangedFlag();
                UpdateTitle();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when the caller may discard the current diagram. No discards, Cancel
        /// aborts, and Yes saves to the known file or, when untitled, asks for a name; cancelling
        /// that dialog also aborts. The default button is Yes.
        /// </summary>
        bool OkToTrash()
        {
            if (!AddFlow.IsChanged)
                return true;

            MessageBoxResult result = MessageBox.Show("The diagram in the "
                + strLoadedFile + " file has changed.\n\n" + "Do you want to save the changes?",
                strAppTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (result == MessageBoxResult.Cancel)
                return false;
            if (result == MessageBoxResult.No)
                return true;
            if (strLoadedFile != null && strLoadedFile.Length > 0)
            {
                SaveFile(AddFlow, strLoadedFile);
                AddFlow.ResetChangedFlag();
                UpdateTitle();
                return true;
            }
            return this.SaveFileDlg("");
        }
        /// <summary>
        /// Takes the first AssemblyTitleAttribute of this assembly, so the assembly must declare
        /// one.
        /// </summary>
        static internal string GetAppTitle()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute assemblyTitle = (AssemblyTitleAttribute)assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
            return assemblyTitle.Title;
        }
        /// <summary>
        /// Codes not listed return an empty string, which leaves a label such as "_Undo " with a
        /// trailing space.
        /// </summary>
        static string ActionName(Norritia.WPF.Flow.Action code)
        {
            switch (code)
            {
                case Norritia.WPF.Flow.Action.Org: return "change of link origin";
                case Norritia.WPF.Flow.Action.Dst: return "change of link destination";
                case Norritia.WPF.Flow.Action.Paste: return "paste";
                case Norritia.WPF.Flow.Action.ItemLayout: return "moving or resizing of nodes";
                case Norritia.WPF.Flow.Action.ZOrder: return "change of ZOrder";
                case Norritia.WPF.Flow.Action.NodeRotate: return "rotation of nodes";
                case Norritia.WPF.Flow.Action.LinkAdd: return "link creation";
                case Norritia.WPF.Flow.Action.NodeAdd: return "node creation";
                case Norritia.WPF.Flow.Action.DeleteSel: return "selection delete";
                case Norritia.WPF.Flow.Action.LinkStretch: return "link stretching";
            }
            return "";
        }

        /// <summary>
        /// The glow is a drop shadow with no offset, frozen before use, and glowSize is its blur
        /// radius. Items without a Visual are skipped.
        /// </summary>
        static internal void AddGlow(Item item, double glowSize, Color glowColor)
        {
            if (item.Visual != null)
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = glowColor;
                effect.BlurRadius = glowSize;
                effect.ShadowDepth = 0;
                effect.Opacity = 0.6;
                effect.Freeze();
                item.Visual.Effect = effect;
            }
        }
        /// <summary>
        /// Clears the whole Effect, so any other effect on the visual is removed along with the
        /// glow.
        /// </summary>
        static internal void RemoveGlow(Item item)
        {
            if (item.Visual != null)
                item.Visual.Effect = null;
        }
        /// <summary>
        /// The diagram is split into pages sized to the printable area, and the job is named after
        /// the app title. Only PrintSystemException is caught and shown; other exceptions propagate
        /// to the caller.
        /// </summary>
        static void Print(AddFlow addflow, PrintDialog pd, String strAppTitle)
        {
            DiagramPaginator paginator = new DiagramPaginator(addflow, pd.PrintableAreaWidth, pd.PrintableAreaHeight);
            try
            {
                pd.PrintDocument(paginator, strAppTitle);
            }
            catch (PrintSystemException ex)
            {
                MessageBox.Show(ex.Message, strAppTitle);
            }
        }
        /// <summary>
        /// DTDs are prohibited and no resolver is set, so no external entities or DTDs get fetched
        /// while parsing. The reader is disposed once the XElement is built, before Serial.LoadXML
        /// fills the control.
        /// </summary>
        static private void LoadFile(AddFlow addflow, String strFileName)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            XElement xml;
            using (XmlReader reader = XmlReader.Create(strFileName, settings))
                xml = XElement.Load(reader);
            Serial.LoadXML(addflow, xml);
        }
        /// <summary>
        /// The whole diagram is serialized to one XElement and written to the path, replacing any
        /// existing file.
        /// </summary>
        static private void SaveFile(AddFlow addflow, String strFileName)
        {
            XElement ser = Serial.SaveXML(addflow);
            ser.Save(strFileName);
        }
        /// <summary>
        /// Cut, Copy and Paste pass straight to Serial; the false argument is passed to
        /// Serial.Paste as given.
        /// </summary>
        static void Cut(AddFlow addflow)
        {
            Serial.Cut(addflow);
        }
        static void Copy(AddFlow addflow)
        {
            Serial.Copy(addflow);
        }
        static void Paste(AddFlow addflow)
        {
            Serial.Paste(addflow, false);
        }
    }

}
