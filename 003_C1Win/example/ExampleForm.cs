using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Report;
using C1.Win.ElteRo;

namespace ElteRoExample
{
	/// <summary>
	/// Hosts the report designer on a small report, with a property grid on the designer and the
	/// edit commands in a menu.
	/// </summary>
	class ExampleForm : Form
	{
		ElteRo _designer = new ElteRo();

		ExampleForm()
		{
			Text = "ElteRo example";
			ClientSize = new Size(900, 500);

			C1Report report = new C1Report();
			report.Groups.Add("CityGroup", "City");
			foreach (Section s in report.Sections)
				s.Height = 600;
			report.Sections[SectionTypeEnum.Detail].Height = 1440;
			report.Sections[SectionTypeEnum.PageFooter].Visible = false;
			AddField(report, SectionTypeEnum.ReportHeader, "Title", "Customer list", 0, 100, 4000, 400);
			AddField(report, SectionTypeEnum.PageHeader, "NameLabel", "Name", 0, 200, 2000, 300);
			AddField(report, SectionTypeEnum.PageHeader, "PhoneLabel", "Phone", 2400, 200, 2000, 300);
			AddField(report, SectionTypeEnum.GroupHeader1, "City", "City", 0, 150, 3000, 300);
			AddField(report, SectionTypeEnum.Detail, "Name", "Name", 0, 200, 2000, 300);
			AddField(report, SectionTypeEnum.Detail, "Phone", "Phone", 2400, 200, 2000, 300);
			AddField(report, SectionTypeEnum.Detail, "Notes", "Notes", 0, 700, 4400, 300).Visible = false;
			AddField(report, SectionTypeEnum.GroupFooter1, "Count", "Count", 0, 150, 2000, 300);
			AddField(report, SectionTypeEnum.ReportFooter, "End", "End of report", 0, 150, 3000, 300);

			_designer.Dock = DockStyle.Fill;
			_designer.Report = report;
			_designer.CreateField += new CreateFieldEventHandler(OnCreateField);

			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Right;
			grid.Width = 300;
			grid.SelectedObject = _designer;

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
			edit.DropDownItems.Add("Undo", null, delegate { _designer.UndoStack.Undo(); });
			edit.DropDownItems.Add("Redo", null, delegate { _designer.UndoStack.Redo(); });
			edit.DropDownItems.Add("Cut", null, delegate { _designer.ClipboardHandler.Cut(); });
			edit.DropDownItems.Add("Copy", null, delegate { _designer.ClipboardHandler.Copy(); });
			edit.DropDownItems.Add("Paste", null, delegate { _designer.ClipboardHandler.Paste(); });
			edit.DropDownItems.Add("Delete", null, delegate { _designer.ClipboardHandler.Delete(); });
			edit.DropDownItems.Add("New field", null, delegate { _designer.CreateFieldInfo = "Field"; });
			menu.Items.Add(edit);

			Controls.Add(_designer);
			Controls.Add(grid);
			Controls.Add(menu);
			MainMenuStrip = menu;
		}

		static Field AddField(C1Report report, SectionTypeEnum section, string name, string text,
			double left, double top, double width, double height)
		{
			Field f = new Field();
			f.Name = name;
			f.Text = text;
			f.Left = left;
			f.Top = top;
			f.Width = width;
			f.Height = height;
			return report.Sections[section].Fields.Add(f);
		}

		void OnCreateField(object sender, CreateFieldEventArgs e)
		{
			_designer.UndoStack.SaveState();
			Rectangle rc = e.FieldBounds;
			Field f = AddField(_designer.Report, e.Section.Type, "Field" + _designer.Report.Fields.Count,
				"New field", rc.X, rc.Y, rc.Width, rc.Height);
			_designer.SelectedFields = new Field[] { f };
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
