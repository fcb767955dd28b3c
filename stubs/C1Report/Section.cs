// Stand-in for the report component's sections and groups (C1.Win.C1Report.Section, SectionCollection,
// Group, GroupCollection): one section per SectionTypeEnum value, indexed by it; each group adds
// a header and a footer section.
using System.Collections;
using System.Drawing;

namespace C1.Win.C1Report
{
	public class Section
	{
		internal Section(C1Report report, SectionTypeEnum type)
		{
			ParentReport = report;
			Type = type;
		}

		public SectionTypeEnum Type { get; private set; }
		public string Name { get; set; }
		public double Height { get; set; }
		public bool Visible { get; set; } = true;
		public Color BackColor { get; set; } = Color.Transparent;
		public C1Report ParentReport { get; private set; }
		public FieldCollection Fields { get { return new FieldCollection(ParentReport, this); } }
	}

	public class SectionCollection : IEnumerable
	{
		internal ArrayList _list = new ArrayList();

		internal SectionCollection(C1Report report)
		{
			string[] names = { "Detail", "ReportHeader", "ReportFooter", "PageHeader", "PageFooter" };
			for (int i = 0; i < names.Length; i++)
				_list.Add(new Section(report, (SectionTypeEnum)i) { Name = names[i] });
		}

		public int Count { get { return _list.Count; } }
		public Section this[int index] { get { return (Section)_list[index]; } }
		public Section this[SectionTypeEnum type] { get { return (Section)_list[(int)type]; } }
		public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
	}

	public class Group
	{
		public string Name { get; set; }
		public string GroupBy { get; set; }
	}

	public class GroupCollection : IEnumerable
	{
		internal ArrayList _list = new ArrayList();
		C1Report _report;

		internal GroupCollection(C1Report report)
		{
			_report = report;
		}

		public int Count { get { return _list.Count; } }
		public Group this[int index] { get { return (Group)_list[index]; } }
		public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }

		/// <summary>Adds a group with its header and footer sections.</summary>
		public Group Add(string name, string groupBy)
		{
			int type = (int)SectionTypeEnum.GroupHeader1 + 2 * _list.Count;
			_report.Sections._list.Add(new Section(_report, (SectionTypeEnum)type) { Name = name + " Header" });
			_report.Sections._list.Add(new Section(_report, (SectionTypeEnum)(type + 1)) { Name = name + " Footer" });
			Group g = new Group { Name = name, GroupBy = groupBy };
			_list.Add(g);
			return g;
		}
	}
}
