/*
 * Shows one of several registered UserControl pages next to a list of their names. AddPage puts
 * each page into the same grid cell, collapsed, and records it under its name. Choosing a name in
 * the list makes that page visible and collapses the one shown before.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DemoFlow
{
	public partial class PageViewer : UserControl
	{
		public PageViewer()
		{
			InitializeComponent();
		}

		public void AddPage(string name, UserControl page)
		{
			TextBlock textblock = new TextBlock();
			textblock.Text = name;
			textblock.FontSize = 12;
			textblock.Foreground = System.Windows.Markup.XamlReader.Load(@"<SolidColorBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Color='Navy'/>") as Brush;
			pageList.Items.Add(textblock);
			// Dictionary.Add throws on a duplicate name, so every name added must be unique.
			pagesByName.Add(name, page);
			RootGrid.Children.Add(page);
			Grid.SetRow(page, 0);
			Grid.SetColumn(page, 1);
			page.VerticalAlignment = VerticalAlignment.Top;
			page.Visibility = Visibility.Collapsed;
		}

		public void SelectPage(string name)
		{
			if (currentPage != null)
			{
				currentPage.Visibility = Visibility.Collapsed;
			}
			// The indexer throws for an unknown name, so the null check only matters when the
			// stored page itself is null.
			UserControl page = GetPageByName(name);
			if (page != null)
			{
				currentPage = page;
				currentPage.Visibility = Visibility.Visible;
				currentPage.Focus();
			}
		}

		private UserControl GetPageByName(string name)
		{
			return pagesByName[name];
		}

		private void pageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each list item is the TextBlock made in AddPage, so its Text is the dictionary key.
			SelectPage((pageList.SelectedItem as TextBlock).Text);
		}

		Dictionary<string, UserControl> pagesByName = new Dictionary<string, UserControl>();
		private UserControl currentPage;
	}
}
