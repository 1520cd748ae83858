namespace DemoFlow
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Cost Dialog 
    /// </summary>
    public partial class CostDlg
    {
        /// <summary>
        /// Cost of action
        /// </summary>
        private int cost;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cost">cost</param>
        public CostDlg(int cost)
        {
            this.InitializeComponent();
            this.Cost = cost;
            this.costTextbox.Text = cost.ToString();
            // Focus starts in the text box so the user can type the cost straight away. The OK
            // button is the default, so Enter confirms.
            this.costTextbox.Focus();
        }

        /// <summary>
        /// Gets or sets Cost
        /// </summary>
        public int Cost
        {
            get
            {
                return this.cost;
            }

            set
            {
                this.cost = value;
            }
        }

        /// <summary>
        /// Ok Button Click event
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event args</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text. The message is then
                // shown and the dialog stays open. Cost keeps its earlier value and DialogResult
                // is not set.
                this.Cost = int.Parse(this.costTextbox.Text);
                // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
                this.DialogResult = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, MainWindow.GetAppTitle(), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
