using System;
using C1.Win.C1Report;

namespace C1.Win.ElteRo.Util
{
	/// <summary>
	/// Specifies the line style of RenderArea border.
	/// </summary>
	public enum BorderStyleEnum
	{
		/// <summary>No border.</summary>
		None,
		/// <summary>Single line border.</summary>
		FixedSingle,
		/// <summary>3D border that appears sunken.</summary>
		Fixed3D,
		/// <summary>3D border that appears as a light relief.</summary>
		Light3D,
	}
}
