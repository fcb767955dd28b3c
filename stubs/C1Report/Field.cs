// Stand-in for the report component's fields (C1.Win.C1Report.Field, FieldCollection, BorderStyleEnum,
// LineSlantEnum): position in twips within a section, text, font and colours; the designer view
// draws the text in the field's font, colours and bounds.
using System.Collections;
using System.Drawing;

namespace C1.Win.C1Report
{
	public enum BorderStyleEnum { Transparent, Solid }

	public enum LineSlantEnum { NoSlant }

	public class Field
	{
		public string Name { get; set; } = "Field";
		public string Text { get; set; } = string.Empty;
		public SectionTypeEnum Section { get; set; }
		public double Left { get; set; }
		public double Top { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public Font Font { get; set; } = new Font("Tahoma", 8);
		public Color ForeColor { get; set; } = Color.Black;
		public Color BackColor { get; set; } = Color.Transparent;
		public BorderStyleEnum BorderStyle { get; set; }
		public bool Visible { get; set; } = true;
		public int ZOrder { get; set; }
		public LineSlantEnum LineSlant { get; set; }
		public object Picture { get; set; }
		public C1Report Subreport { get; set; }

		internal Field Clone()
		{
			return (Field)MemberwiseClone();
		}

		public void RenderDesigner(Graphics g, Rectangle rc, string text)
		{
			if (BackColor.A > 0)
				using (Brush br = new SolidBrush(BackColor))
					g.FillRectangle(br, rc);
			if (text != null && text.Length > 0)
				using (Brush br = new SolidBrush(ForeColor))
					g.DrawString(text, Font, br, rc);
			if (BorderStyle != BorderStyleEnum.Transparent)
				using (Pen pen = new Pen(ForeColor))
					g.DrawRectangle(pen, rc);
		}
	}

	/// <summary>
	/// The report's fields, or those of one section (a view on the report's list). Add puts a copy
	/// of the given field in the report (in this collection's section, if it has one).
	/// </summary>
	public class FieldCollection : IEnumerable
	{
		C1Report _report;
		Section _section;

		internal FieldCollection(C1Report report, Section section)
		{
			_report = report;
			_section = section;
		}

		ArrayList List
		{
			get
			{
				if (_section == null)
					return _report._fields;
				ArrayList list = new ArrayList();
				foreach (Field f in _report._fields)
					if (f.Section == _section.Type)
						list.Add(f);
				return list;
			}
		}

		public int Count { get { return List.Count; } }
		public Field this[int index] { get { return (Field)List[index]; } }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

		public Field Add(Field field)
		{
			Field f = field.Clone();
			if (_section != null)
				f.Section = _section.Type;
			_report._fields.Add(f);
			return f;
		}

		public void Remove(Field field)
		{
			_report._fields.Remove(field);
		}
	}
}
