/*
 * Defines eight internal license subtype values, numbered implicitly from zero in declaration
 * order.
 */
namespace C1.Win
{
	internal enum LicenseSubtype
	{
		Beta,
		Evaluation,
		Product,
		Studio,
		StudioEnterprise,
		HostProduct,
		Internal,
		GCLicense
	}
}
