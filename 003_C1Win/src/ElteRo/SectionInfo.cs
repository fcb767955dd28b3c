using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace C1.Win.ElteRo
{
	#region ** SectionInfo

	/// <summary>
	/// A class that holds section and group pair
	/// </summary>
	internal class SectionInfo
	{
		internal C1.Win.C1Report.Section _section;
		internal C1.Win.C1Report.Group _group;

		// section's bounds excluding the header
		internal Rectangle _rc;
		// the header's bounds
		internal Rectangle _rcHeader;

		internal SectionInfo(C1.Win.C1Report.Section s, C1.Win.C1Report.Group g)
		{
			_section = s;
			_group = g;
		}

		internal SectionInfo(C1.Win.C1Report.Section s)
		{
			_section = s;
		}

		internal int Height
		{
			get
			{
				// In tabular column layout the vertical label spacing is left out of the height
				// drawn in the designer.
				double height = _section.Height;
				C1.Win.C1Report.Layout l = _section.ParentReport.Layout;
				if (l.ColumnLayout == C1.Win.C1Report.ColumnLayoutEnum.Tabular && l.LabelSpacingY > 0)
				{
					height -= l.LabelSpacingY;
				}
				return (int)height;
			}
		}

		internal string GroupCaption
		{
			get 
			{
				if (_group == null)
					return string.Empty;
				string name = _group.Name;
				string text = _group.GroupBy;
				// For example a group named G with GroupBy "City" gives "G (City)".
				return string.Format("{0} ({1})", name, text);
			}
		}
	}

	/// <summary>
	/// A collection of SectionInfo objects.
	/// </summary>
	internal class SectionInfoCollection : IEnumerable
	{
		private ElteRo _owner;
		private ArrayList _list;

		internal SectionInfoCollection(ElteRo owner)
		{
			_owner = owner;
			_list = new ArrayList();
		}

		/// <summary>
		/// Return one of our SectionInfo objects.
		/// </summary>
		internal SectionInfo this[int index]
		{
			get { return (SectionInfo)_list[index]; }
		}

		// private collection functions
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		internal int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Creates the internal list for designer to act upon.
		/// </summary>
		internal void Update()
		{
			// Cleared first, so with no report the list stays empty.
			_list.Clear();

			// fail if no report
			C1.Win.C1Report.C1Report rpt = _owner._report;
			if (rpt == null)
				return;

			// update designer's SectionInfo list
			C1.Win.C1Report.SectionCollection fixedSects = rpt.Sections;
			C1.Win.C1Report.GroupCollection groups = rpt.Groups;
			// Label mode shows only the detail section.
			bool isLabelMode = _owner.IsLabelMode;

			if (!isLabelMode)
			{
				// report top stuff
				_list.Add(new SectionInfo(fixedSects[C1.Win.C1Report.SectionTypeEnum.ReportHeader]));
				_list.Add(new SectionInfo(fixedSects[C1.Win.C1Report.SectionTypeEnum.PageHeader]));

				// group headers
				for (int g = 0; g < groups.Count; g++)
				{
					// Group header and footer section types alternate, so group g's header lies
					// 2*g past GroupHeader1.
					int index = (int)C1.Win.C1Report.SectionTypeEnum.GroupHeader1 + (2 * g);
					_list.Add(new SectionInfo(fixedSects[index], groups[g]));
				}
			}

			// detail section
			_list.Add(new SectionInfo(fixedSects[C1.Win.C1Report.SectionTypeEnum.Detail]));

			if (!isLabelMode)
			{
				// group footers (in reverse)
				for (int g = groups.Count - 1; g >= 0; g--)
				{
					int index = (int)C1.Win.C1Report.SectionTypeEnum.GroupFooter1 + (2 * g);
					_list.Add(new SectionInfo(fixedSects[index], groups[g]));
				}

				// report bottom stuff
				_list.Add(new SectionInfo(fixedSects[C1.Win.C1Report.SectionTypeEnum.PageFooter]));
				_list.Add(new SectionInfo(fixedSects[C1.Win.C1Report.SectionTypeEnum.ReportFooter]));
			}

			// place the sections
			ShowRulerFlags show = _owner.Ruler.Visible;
			// 280 is in the report's units, the same size used for the section header bars.
			_owner._cyRuler = (show & ShowRulerFlags.Horizontal) != 0 ? _owner.ToPixelsY(280.0) : 0;
			_owner._cxRuler = (show & ShowRulerFlags.Vertical) != 0 ? _owner.ToPixelsX(280.0) : 0;
			double width = rpt.Layout.Width;
			if (isLabelMode)
				width -= rpt.Layout.LabelSpacingX;
			Rectangle rcSect = new Rectangle(0, 0, _owner.ToPixelsX(width), 0);
			rcSect.Offset(_owner._cxRuler, _owner._cyRuler);
			int szHeader = _owner.ToPixelsY(280.0);
			foreach (SectionInfo si in _list)
			{
				// place the header
				rcSect.Y = rcSect.Bottom;
				rcSect.Height = szHeader;
				si._rcHeader = rcSect;

				// update section size
				rcSect.Y = rcSect.Bottom;
				rcSect.Height = _owner.ToPixelsY(si.Height);
				si._rc = rcSect;
			}
		}
	}
	#endregion
}
