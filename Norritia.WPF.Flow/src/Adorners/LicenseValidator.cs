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

		/// <summary>
		/// The rule that accepts a licence key is not in this repository, so no key is accepted.
		/// </summary>
		internal static bool nw(string key)
		{
			return false;
		}
	}
}
