/*
 * Licence provider that keeps the last key it was asked to validate and returns it from GetKey.
 * LicenseHead is static, so it is shared by every instance, and the Pro and Std checks compare it
 * with embedded strings.
 */
using System.ComponentModel;
using Adorners;

namespace Norritia.WPF.Flow
{
	public class AddFlowLicenseProvider : LicFileLicenseProvider
	{
		private const string StandardLicenseHead = "AW2S";

		private const string ProfessionalLicenseHead = "AW2P";

		private string licenseKey;

		private static string licenseHead;

		internal static string LicenseHead
		{
			get
			{
				return AddFlowLicenseProvider.licenseHead;
			}
			set
			{
                AddFlowLicenseProvider.licenseHead = value;
			}
		}

		public static bool IsLicensePro()
		{
            return AddFlowLicenseProvider.LicenseHead == EmbeddedResources.ez(1558);
		}

		public static bool IsLicenseStd()
		{
            return AddFlowLicenseProvider.LicenseHead == EmbeddedResources.ez(1567);
		}

		protected override bool IsKeyValid(string key, System.Type type)
		{
			// The key is stored before it is validated, so GetKey returns it even when validation
			// fails.
			this.licenseKey = key;
			return key != null && LicenseValidator.nw(key);
		}

		protected override string GetKey(System.Type type)
		{
			return this.licenseKey;
		}

		internal static bool IsKeyAccepted(string key)
		{
			return LicenseValidator.nw(key);
		}
	}
}
