namespace C1.Win.ElteRo
{
	#region ** AutoAdjustEnum

	/// <summary>
	/// Defines automatic modifications to existing report and sections
	/// when a field is moved or resized.
	/// </summary>
	public enum AutoAdjustEnum
	{
		/// <summary>No modifications</summary>
		None,
		/// <summary>Make the report width encompass all placed fields</summary>
		ReportWidth,
		/// <summary>Make the height of each section encompass the placed fields</summary>
		SectionHeight,
		/// <summary>Make the report width and all sections encompass all placed fields</summary>
		Both,
	}

	#endregion
}
