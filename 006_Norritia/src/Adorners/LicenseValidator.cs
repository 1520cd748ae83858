using System.Windows;

namespace Adorners
{
	internal partial class LicenseValidator
	{
		/// <summary>
		/// Holds no state; the validation logic lives in LicenseValidator's static nw.
		/// </summary>
		public LicenseValidator()
		{
		}
	}
}
