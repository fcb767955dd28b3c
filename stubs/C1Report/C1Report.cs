// Stand-in for the report component that ElteRo edits (C1.Win.C1Report.C1Report): a report that
// holds its layout, sections, groups and fields, and turns them into definition text and back.
// Written from ElteRo's calls only; it renders nothing but the designer view of a field.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;

namespace C1.Win.C1Report
{
	public enum SectionTypeEnum
	{
		Detail, Header, Footer, PageHeader, PageFooter, GroupHeader1, GroupFooter1,
		ReportHeader = Header, ReportFooter = Footer
	}

	public enum ColumnLayoutEnum { Down, Labels, Tabular }

	/// <summary>Page and column layout; lengths in twips.</summary>
	public class Layout
	{
		public double Width { get; set; } = 9360;
		public Size PageSize { get; set; } = new Size(12240, 15840);
		public double MarginLeft { get; set; } = 1440;
		public double MarginRight { get; set; } = 1440;
		public int Columns { get; set; } = 1;
		public ColumnLayoutEnum ColumnLayout { get; set; }
		public double LabelSpacingX { get; set; }
		public double LabelSpacingY { get; set; }
	}

	public class C1Report
	{
		internal System.Collections.ArrayList _fields = new System.Collections.ArrayList();

		public C1Report()
		{
			Fields = new FieldCollection(this, null);
			Sections = new SectionCollection(this);
			Groups = new GroupCollection(this);
			Layout = new Layout();
		}

		public FieldCollection Fields { get; private set; }
		public SectionCollection Sections { get; private set; }
		public GroupCollection Groups { get; private set; }
		public Layout Layout { get; private set; }

		/// <summary>
		/// The whole report as XML text: layout, sections, groups and fields, each element holding
		/// the object's properties as invariant strings. Setting it replaces the report's contents.
		/// </summary>
		public string ReportDefinition
		{
			get
			{
				StringWriter sw = new StringWriter();
				using (XmlWriter w = XmlWriter.Create(sw))
				{
					w.WriteStartElement("Report");
					Write(w, "Layout", Layout);
					foreach (Section s in Sections) Write(w, "Section", s);
					foreach (Group g in Groups) Write(w, "Group", g);
					foreach (Field f in _fields) Write(w, "Field", f);
					w.WriteEndElement();
				}
				return sw.ToString();
			}
			set
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);
				_fields.Clear();
				Sections._list.Clear();
				Groups._list.Clear();
				foreach (XmlElement e in doc.DocumentElement.ChildNodes)
				{
					switch (e.Name)
					{
						case "Layout": Read(e, Layout); break;
						case "Section": Sections._list.Add(Read(e, new Section(this, 0))); break;
						case "Group": Groups._list.Add(Read(e, new Group())); break;
						case "Field": _fields.Add(Read(e, new Field())); break;
					}
				}
			}
		}

		/// <summary>Makes this report a copy of another one, through its definition.</summary>
		public void CopyFrom(C1Report report)
		{
			ReportDefinition = report.ReportDefinition;
		}

		// properties that a string converter can carry (pictures and subreports are left out)
		static PropertyInfo[] Stored(object obj)
		{
			return Array.FindAll(obj.GetType().GetProperties(), p =>
				p.GetSetMethod(true) != null &&
				TypeDescriptor.GetConverter(p.PropertyType).CanConvertFrom(typeof(string)));
		}

		static void Write(XmlWriter w, string name, object obj)
		{
			w.WriteStartElement(name);
			foreach (PropertyInfo p in Stored(obj))
			{
				object v = p.GetValue(obj, null);
				if (v != null)
					w.WriteAttributeString(p.Name, TypeDescriptor.GetConverter(p.PropertyType).ConvertToInvariantString(v));
			}
			w.WriteEndElement();
		}

		static object Read(XmlElement e, object obj)
		{
			foreach (PropertyInfo p in Stored(obj))
			{
				if (e.HasAttribute(p.Name))
					p.GetSetMethod(true).Invoke(obj, new object[] {
						TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(e.GetAttribute(p.Name)) });
			}
			return obj;
		}
	}
}
