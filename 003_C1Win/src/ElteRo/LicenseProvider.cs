using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.ElteRo
{
	/// <summary>
	/// The licence provider named by ElteRo's [LicenseProvider] attribute. No licence key is issued
	/// and none is accepted, so every use is licensed as an evaluation.
	/// </summary>
	internal class LicenseProvider : System.ComponentModel.LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return new ProviderInfo(LicenseSubtype.Evaluation);
		}
	}

	/// <summary>
	/// The licence a control runs under.
	/// </summary>
	internal class ProviderInfo : License
	{
		internal readonly LicenseSubtype Subtype;

		internal ProviderInfo(LicenseSubtype subtype)
		{
			Subtype = subtype;
		}

		public override string LicenseKey
		{
			get { return string.Empty; }
		}

		public override void Dispose()
		{
		}

		/// <summary>
		/// Gets the licence of a control being made from its [LicenseProvider]; throws a
		/// LicenseException when there is none.
		/// </summary>
		internal static ProviderInfo Validate(Type type, object instance)
		{
			return (ProviderInfo)LicenseManager.Validate(type, instance);
		}

		/// <summary>
		/// Shows the product name, its version and the licence subtype.
		/// </summary>
		internal static void ShowAboutBox(object component)
		{
			ProviderInfo info = Validate(typeof(ElteRo), component);
			MessageBox.Show(string.Format("ElteRo\nVersion {0}\nLicence: {1}",
				typeof(ElteRo).Assembly.GetName().Version, info.Subtype), "About ElteRo");
		}
	}
}
