using System;
using System.Threading;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Norritia.WPF.Flow.Layout
{
	public partial class AboutDialogBox : Window 
	{
		internal AboutDialogBox() 
		{
			this.InitializeComponent();

			Assembly ass = Assembly.GetExecutingAssembly();

			string num = Support.Resources2.Version + " (" + ass.GetName().Version.ToString();

			string copyright = "";
			string product = "";
							
			// Get customized attribute
			object[] attribs = ass.GetCustomAttributes(false);
			for (int i = 0; i < attribs.Length; i++)
			{
				string attrib = attribs[i].GetType().ToString();
				// Attributes are matched by full type name. When one is missing, its label stays
				// empty; when one is repeated, the last one wins.
				if (attrib == "System.Reflection.AssemblyCopyrightAttribute")
				{
					AssemblyCopyrightAttribute attribCopy = (AssemblyCopyrightAttribute) attribs[i];
					copyright = attribCopy.Copyright.ToString();
				}
				else if (attrib == "System.Reflection.AssemblyProductAttribute")
				{
					AssemblyProductAttribute attribProduct = (AssemblyProductAttribute) attribs[i];
					product = attribProduct.Product.ToString();
				}
			}

            this.ProductLabel.Content = product;
            this.VersionLabel.Content = num;
            this.CopyrightLabel.Content = copyright;
			// new Uri throws UriFormatException when Resources2.Web is not an absolute URI.
			this.WebLink.NavigateUri = new Uri(Support.Resources2.Web);
            this.WarningLabel.Foreground = Brushes.Red;
            this.WarningLabel.Content = Support.Resources2.NoLicenseWarning;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			System.Threading.Thread.Sleep(1000);
		}
	}
}
