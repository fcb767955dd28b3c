/*
 * Runs a mouse state machine for the report designer control. The left-button down handler
 * hit-tests the point, keeps the result in _htDown and picks a state: rectangle select, ruler
 * select, pre-move or move, field sizing, or width or height sizing. Moves dispatch on that state
 * and redraw a Marquee of client rectangles as feedback, either focus outlines or black bars.
 * Mouse-up applies the marquee to the report after saving undo state, selects the section under
 * the cursor, and ResetMouseState returns to None and erases the marquee. During drags, mouse
 * moves and a timer drive auto-scrolling, which shifts the marquee by the same amount as the view.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1Report;
using System.IO;
namespace C1.Win.ElteRo
{
	/// <summary>
	/// Keeps the mouse state. <see cref="ElteRo"/> class owns an instance of this class.
	/// </summary>
	public partial class MouseHandler
	{
		/// <summary>
		/// The owner provides hit testing, the selection list, the report, scroll state and the
		/// Fire* event hooks this class calls.
		/// </summary>
		private ElteRo _owner;

		/// <summary>
		/// None between gestures. Down handlers set it, move and up handlers read it, and
		/// ResetMouseState clears it.
		/// </summary>
		private MouseStateEnum _state;
		/// <summary>
		/// Hit info from the last left-button down. Later moves, the up handler and double-click
		/// measure from its point, handle flags and section.
		/// </summary>
		private HitTestInfo _htDown;
		private Marquee _marquee;
		private Point _marqueeOffset;
		/// <summary>
		/// True when a field drop copies instead of moving. Only UpdateMoveCursor sets it to true.
		/// </summary>
		private bool _ctl;
		/// <summary>
		/// FireMoveCopyFields fills these. ResetMouseState sets both back to true for the next
		/// gesture.
		/// </summary>
		private bool _allowMove;
		private bool _allowCopy;
		/// <summary>
		/// Static, so all instances share them. The first constructor loads all four.
		/// </summary>
		private static Cursor _curCopy;
		private static Cursor _curDrag;
		private static Cursor _curRulerH;
		private static Cursor _curRulerV;
		/// <summary>
		/// Created on the first auto-scroll step. It keeps scrolling while the mouse is held still
		/// near an edge.
		/// </summary>
		private Timer _scrollTimer;
		/// <summary>
		/// Number of scroll steps since auto-scroll was armed. It enlarges each step up to a cap.
		/// </summary>
		private int _scrollCount = 0;
		/// <summary>
		/// Milliseconds to wait before the first scroll step (_delayStart) and between later steps
		/// (_delayScroll).
		/// </summary>
		private int _delayStart = 500;
		private int _delayScroll = 50;
		private int _delay = 500;
		/// <summary>
		/// Zero means no auto-scroll is armed. Otherwise it holds the millisecond time of the last
		/// arm or step.
		/// </summary>
		private long _lastTime = 0;

		public MouseHandler(ElteRo owner)
		{
			_owner = owner;
			_state = MouseStateEnum.None;
			// The marquee needs the owner to create Graphics for drawing and to invalidate when
			// erasing.
			_marquee = new Marquee { _owner = owner };

			// Only _curDrag is tested because all four cursors are assigned together.
			if (_curDrag == null)
			{
				_curDrag = new Cursor(GetResourceStream("Drag.cur"));
				_curCopy = new Cursor(GetResourceStream("Copy.cur"));
				_curRulerH = new Cursor(GetResourceStream("RulerH.cur"));
				_curRulerV = new Cursor(GetResourceStream("RulerV.cur"));
			}
		}
		/// <summary>
		/// Matches by suffix because manifest resource names carry a namespace prefix. It returns
		/// the first matching resource, or null when none matches.
		/// </summary>
		private Stream GetResourceStream(string name)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			foreach (string resname in assembly.GetManifestResourceNames())
			{
				if (resname.EndsWith(name))
				{
					return assembly.GetManifestResourceStream(resname);
				}
			}
			return null;
		}
		internal MouseStateEnum State{get{ return _state; }}
		/// <summary>
		/// Normalized, so a drag toward the upper left still yields a positive width and height.
		/// </summary>
		internal Rectangle Marquee{get{ return _marquee.BoundsNormal; }}

		// message handlers
		internal void HandleDown(MouseEventArgs e)
		{
			// Any button focuses the control, but only the left button starts a gesture.
			if (!_owner.Focused) _owner.Focus();
			if ((e.Button & MouseButtons.Left) == 0) return;

			_htDown = _owner.HitTest(e.X, e.Y); // test objects under cursor

			bool b;
			// For edge hits, resizing starts only if FireResizeFieldSection approves. Otherwise
			// control falls to default, which clears the selection.
			switch (_htDown._code)
			{
				case HitCodeEnum.EdgeRight: // query user before allowing inside sections
					b = _owner.FireResizeFieldSection(_htDown);
					if (b) HandleDownEdgeRight(_htDown);
					else goto default;
                    break;
				case HitCodeEnum.EdgeBottom: // query user before allowing inside sections
					b = _owner.FireResizeFieldSection(_htDown);
					if (b) HandleDownEdgeBottom(_htDown);
					else goto default;
					break;
				case HitCodeEnum.Field:
					b = HandleDownField(_htDown);
					// A field click whose move or copy was refused clears the selection, unless
					// the owner is Locked.
					if (!b && !_owner.Locked) goto default;
					break;
				case HitCodeEnum.Section: // inside section (but no field)
					HandleDownSection(_htDown);
					break;
				case HitCodeEnum.Empty:
					if (_htDown.Section != null) // between sections
						HandleDownSection(_htDown);
					else
						goto default;
					break;
				case HitCodeEnum.RulerHorz:
				case HitCodeEnum.RulerVert:
					HandleDownRuler(_htDown);
					break;
				case HitCodeEnum.SectionHdr:
					HandleDownSectionHdr(_htDown);
					break;

				default: // outside sections
					_state = MouseStateEnum.None;
					// SelectionChanged fires only when the selection is marked dirty.
					if (_owner._selection.Count > 0)
						_owner.ClearSelection();
					if (_owner._selection.IsDirty)
						_owner.FireSelectionChanged();
					break;
			}
		}
		internal void HandleMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
			{
				// With no button down, only the cursor is updated. Field-creation mode always
				// shows a cross.
				if (_owner._createFieldInfo != null)
				{
					_owner.SetTempCursor(Cursors.Cross);
				}
				else
				{
					HandleHover(e);
				}
				return;
			}

			// The auto-scroll check runs before the state handler, so any marquee offset from
			// scrolling is already applied when the handler reads the bounds.
			HandleAutoScroll();

			switch (_state)
			{
				case MouseStateEnum.Select:
					HandleMoveSelect(e);
					break;
				case MouseStateEnum.SelectRuler:
					HandleMoveSelectRuler(e);
					break;

				// Both states share one handler, which promotes PreMoveField to MoveField once the
				// drag passes its threshold.
				case MouseStateEnum.PreMoveField:
				case MouseStateEnum.MoveField:
					HandleMoveField(e);
					break;
				case MouseStateEnum.SizeField:
					HandleMoveSizeField(e);
					break;

				case MouseStateEnum.SizeWidth:
					HandleMoveSizeWidth(e);
					break;
				case MouseStateEnum.SizeHeight:
					HandleMoveSizeHeight(e);
					break;
			}
		}

		internal void HandleHover(MouseEventArgs e)
		{
			HitTestInfo ht = _owner.HitTest(e.X, e.Y);
			// If FireResizeFieldSection returns false for edges, sections or fields, the method
			// returns and the cursor stays as it was.
			switch (ht.Code)
			{
				case HitCodeEnum.EdgeRight:
				case HitCodeEnum.EdgeBottom:
				case HitCodeEnum.Section:
				case HitCodeEnum.Field:
					if (!_owner.FireResizeFieldSection(ht)) return;
					break;
			}
			switch (ht._code)
			{
				case HitCodeEnum.RulerHorz:
					_owner.SetTempCursor(_curRulerH);
                    break;
				case HitCodeEnum.RulerVert:
					_owner.SetTempCursor(_curRulerV);
					break;

				case HitCodeEnum.EdgeBottom:
					_owner.SetTempCursor(Cursors.SizeNS);
					break;
				case HitCodeEnum.EdgeRight:
					_owner.SetTempCursor(Cursors.SizeWE);
					break;

				case HitCodeEnum.Field:
					// Handle flags combine a horizontal and a vertical position. For example,
					// Left|CenterV is the middle of the left edge and gets SizeWE, while Right|Top
					// is a corner and gets SizeNESW.
					switch (ht._hdl)
					{
						case HitHandleFlags.Left | HitHandleFlags.CenterV:
						case HitHandleFlags.Right | HitHandleFlags.CenterV:
							_owner.SetTempCursor(Cursors.SizeWE);
							break;
						case HitHandleFlags.Center | HitHandleFlags.Top:
						case HitHandleFlags.Center | HitHandleFlags.Bottom:
							_owner.SetTempCursor(Cursors.SizeNS);
							break;
						case HitHandleFlags.Right | HitHandleFlags.Top: 
						case HitHandleFlags.Left | HitHandleFlags.Bottom:
							_owner.SetTempCursor(Cursors.SizeNESW);
							break;
						case HitHandleFlags.Left | HitHandleFlags.Top:
						case HitHandleFlags.Right | HitHandleFlags.Bottom:
							_owner.SetTempCursor(Cursors.SizeNWSE);
							break;
						default:
							_owner.SetTempCursor(null);
							break;
					}
                    break;
				default:
					_owner.SetTempCursor(null);
					break;
			}
		}

		internal void HandleUp(MouseEventArgs e)
		{
			// PreMoveField has no up handler, so a field click that never passed the drag
			// threshold changes only the selection.
			switch (_state)
			{
				case MouseStateEnum.Select:
					HandleUpSelect(e);
					break;
				case MouseStateEnum.SelectRuler:
					HandleUpSelectRuler(e);
					break;

				case MouseStateEnum.SizeField:
					HandleUpSizeField(e);
					break;

				case MouseStateEnum.SizeWidth:
					HandleUpSizeWidth(e);
					break;
				case MouseStateEnum.SizeHeight:
					HandleUpSizeHeight(e);
					break;

				case MouseStateEnum.MoveField:
					HandleUpMoveField(e);
					break;
			}

			HitTestInfo htUp = _owner.HitTest(e.X, e.Y);
			// The section is cleared only when both down and up hit empty space. Otherwise the
			// section under the release point is selected.
			if (_htDown.Code == HitCodeEnum.Empty && htUp.Code == HitCodeEnum.Empty) _owner.SelectedSection = null;
			else SelectSection(htUp);

			ResetMouseState();
		}
		internal void SelectSection(HitTestInfo ht)
		{
			int sectionType = ht.SectionType;
			// The control is invalidated and marked dirty only when the paste section changes.
			// Dirtiness left by earlier steps still fires the event.
			if (sectionType != _owner._pasteSection)
			{
				_owner.Invalidate();
				_owner._selection.IsDirty = true;
				_owner._pasteSection = sectionType;
			}
			if (_owner._selection.IsDirty) _owner.FireSelectionChanged();
		}
		internal void ResetMouseState()
		{
			// The marquee is erased only when a gesture was active, since otherwise nothing was
			// drawn.
			if (_state != MouseStateEnum.None)
			{
				_state = MouseStateEnum.None;
				_marquee.Erase();
            }
			_ctl = false;
			_allowMove = _allowCopy = true;
			_owner.SetTempCursor(null);
		}
		internal void HandleDoubleClick()
		{
			// Uses the hit info from the preceding mouse-down. A double-click on an approved
			// handle auto-sizes the field; anywhere else it starts editing the field.
			if (_htDown._hdl != 0 && _owner.FireResizeFieldSection(_htDown))
			{
				HandleAutoSizeField(_htDown);
			}
			else
			{
				_owner.StartEditingField();
			}
		}

		// field
		internal bool HandleDownField(HitTestInfo ht)
		{
			if (ht._hdl != 0 && _owner.FireResizeFieldSection(ht)) // test handles
			{
				HandleDownSizeField(ht);
				return true; // handled
			}

			Field field = ht.Field;
			// Shift toggles the field's selection without starting a drag.
			if ((Control.ModifierKeys & Keys.Shift) != 0) // toggle selection
			{
				_owner.SelectField(field, SelectCmd.Toggle);
				_owner.FireSelectionChanged();
				return true; // handled
			}

			// select the field
			bool isOldSelection = _owner.IsFieldSelected(field);
			// An already selected field that is not last is deselected and reselected, which moves
			// it to the end of the selection list.
			if (isOldSelection && _owner._selection.IndexOf(field) != _owner._selection.Count - 1)
			{
				_owner.SelectField(field, SelectCmd.Deselect);
				_owner.SelectField(field, SelectCmd.Select);
			}
			if (!isOldSelection) // select only this field
			{
				_owner.ClearSelection();
				_owner.SelectField(field, SelectCmd.Select);
				_owner.FireSelectionChanged();
			}

			// Returning false lets HandleDown fall through to its default case.
			if (!_owner.FireMoveCopyFields(out _allowMove, out _allowCopy))
				return false; // don't start move or copy

			HandleDownMoveField(ht);
			return true;
		}
		internal void HandleMoveField(MouseEventArgs e)
		{
            if (_state == MouseStateEnum.PreMoveField)
			{
				// A 4-pixel dead zone. For example, down at (100,50) and move to (103,52) stays
				// PreMoveField, while a move to (104,50) starts the move.
				if (Math.Abs(e.X - _htDown.X) < 4 && Math.Abs(e.Y - _htDown.Y) < 4) return;
				
				_state = MouseStateEnum.MoveField;
                UpdateMoveCursor();
			}

			HitTestInfo ht = _owner.HitTest(e.X, e.Y);
			// The offset is added before snapping, so the snapped point is compared against the
			// marquee origin rather than the raw cursor.
			ht._pt.Offset(_marqueeOffset.X, _marqueeOffset.Y); // relocate
			ht.SnapToGrid();

			Rectangle rectOld = _marquee.Bounds;
			// Every marquee rectangle moves by the same dx and dy, so the fields keep their
			// relative layout.
			int dx = ht.X - rectOld.X;
			int dy = ht.Y - rectOld.Y;
			if (dx == 0 && dy == 0) return;

			_marquee.Erase();
			_marquee.Offset(dx, dy);
			_marquee.Draw();

		}
		internal void HandleUpMoveField(MouseEventArgs e)
		{
			HitTestInfo ht = _owner.HitTest(e.X, e.Y);
			if (ht.Section == null)
				return;

			// When the drop stays in the down section, SetFieldRect receives
			// (SectionTypeEnum)(-1). Otherwise it receives the target section's type.
			SectionTypeEnum sectionType = (ht._sec == _htDown._sec) 
				? (SectionTypeEnum)(-1)
				: ht.Section.Type;

			// Undo is saved before any copies are added, so one undo reverts both the copies and
			// their placement.
			_owner.SaveUndoState();

			if (_ctl) // copy instead of move
			{
				// Each copy replaces its original in the selection, so the next loop positions the
				// copies and the originals stay where they were.
				for (int i = 0; i < _owner._selection.Count; i++)
				{
					Field fieldOld = (Field)_owner._selection[i];
					Field fieldNew = _owner._report.Fields.Add(fieldOld);
					_owner.EnsureUniqueName(fieldNew);
					_owner._selection[i] = fieldNew;
				}
			}

			for (int i = 0; i < _owner._selection.Count; i++)
			{
				Field field = (Field)_owner._selection[i];
				// Marquee rectangles are matched to selected fields by index, in selection order.
				Rectangle rc = ((Rectangle)_marquee._rects[i]);
				_owner.SetFieldRect(field, rc, sectionType);
			}

			// A copy changes the selection, so SelectionChanged fires. A move changes field
			// values, so ValuesChanged fires.
			if (_ctl) 
				_owner.FireSelectionChanged();
			else 
				_owner.FireValuesChanged();
		}

		internal void UpdateMoveCursor()
		{
			if (_state != MouseStateEnum.MoveField)
				return;

			_ctl = ((Control.ModifierKeys & Keys.Control) == Keys.Control);
			// When only one of move or copy is allowed, that one is forced regardless of the Ctrl
			// key.
			if (_allowMove && !_allowCopy) _ctl = false;
			if (!_allowMove && _allowCopy) _ctl = true;
			_owner.SetTempCursor(_ctl ? _curCopy : _curDrag);
		}

		internal void HandleAutoSizeField(HitTestInfo ht)
		{
			Field field = ht.Field;
			Rectangle rc = _owner.GetFieldRect(field, true);
			using (Graphics graphics = _owner.CreateGraphics())
			{
				// A bottom handle sets the height to the measured text height plus 1 pixel, and a
				// right handle sets the width. A corner such as Right|Bottom sets both.
				if ((ht._hdl & HitHandleFlags.Bottom) != 0)
				{
					rc.Height = (int)graphics.MeasureString(field.Text, field.Font).Height + 1;
				}
				if ((ht._hdl & HitHandleFlags.Right) != 0)
				{
					rc.Width = (int)graphics.MeasureString(field.Text, field.Font).Width + 1;
				}
			}

			_owner.SaveUndoState();
			_owner.SetFieldRect(field, rc);
			_owner.FireValuesChanged();

			// The double-click ends the gesture, so the state is reset here.
			ResetMouseState();
		}

		internal void HandleDownSizeField(HitTestInfo ht)
		{
			Field field = ht.Field;

			_state = MouseStateEnum.SizeField;
			// The marquee starts as the field's rectangle, and the move handler edits it relative
			// to the handle that was grabbed.
			_marquee.SetRect(_owner.GetFieldRect(field, true));
			_marquee.Draw();
		}
		internal void HandleMoveSizeField(MouseEventArgs e)
		{
			HitTestInfo ht = new HitTestInfo(_owner, e.X, e.Y);
			ht.SnapToGrid();

			Rectangle rc = _marquee.Bounds;
			// Width is the cursor position minus the left edge, floored at 0. For example, X=100
			// with the cursor at 80 gives width 0 rather than a flipped rectangle.
			if ((_htDown._hdl & HitHandleFlags.Right) != 0) // ui shows right or left
				rc.Width = Math.Max(ht.X - rc.X, 0);
			if ((_htDown._hdl & HitHandleFlags.Bottom) != 0)
				rc.Height = Math.Max(ht.Y - rc.Y, 0);

			if ((_htDown._hdl & HitHandleFlags.Left) != 0)
			{
				// x is capped at Right so the width stays at least 0, and floored at the ruler
				// width. For example, Right=200 with the cursor at 250 gives x=200 and width 0.
				int x = Math.Min(ht.X, rc.Right);
				int left = _owner._cxRuler;
				if (x < left) x = left;
				rc.Width = rc.Right - x;
				rc.X = x;
			}
			if ((_htDown._hdl & HitHandleFlags.Top) != 0)
			{
				int y = Math.Min(ht.Y, rc.Bottom);
				// The top limit is the section's top in client coordinates: the section
				// rectangle's Y plus the scroll position's Y.
				int top = _owner.SI(_htDown._sec)._rc.Y + _owner.ScrollPosition.Y;
				if (y < top) y = top;

				rc.Height = rc.Bottom - y;
				rc.Y = y;
			}

			_marquee.Erase();
			_marquee.SetRect(rc);
			_marquee.Draw();
		}
		internal void HandleUpSizeField(MouseEventArgs e)
		{
			_marquee.Erase();
			_owner.SaveUndoState();
			// ResizeSelection applies the marquee to the primary field and carries the edge
			// changes over to the other selected fields.
			ResizeSelection();

			_owner.FireValuesChanged();
		}

		// sync array with primary selection (for changes in edges only)
		private void ResizeSelection()
		{
			// move primary selection
			Field fieldPrimary = _htDown.Field;

			// Bounds are taken in report units before and after the primary field changes, so the
			// other fields are compared with report values rather than pixels.
			RectangleF rcOld = GetFieldBounds(fieldPrimary);
			_owner.SetFieldRect(fieldPrimary, _marquee.Bounds); // this converts scales as needed
			RectangleF rcNew = GetFieldBounds(fieldPrimary);

			// now move all field in array
			_owner.InvalidateSelection();
			foreach (Field field in _owner._selection)
			{
				if (field == fieldPrimary) continue;

				// adjust for edges
				RectangleF rc = GetFieldBounds(field);
				// Floats are compared exactly, so only exactly aligned fields follow. A field
				// whose right edge meets the primary's old left changes its width by the primary's
				// left shift; for example, a left edge moving from 1000 to 1200 widens it by 200.
				if (rc.Left == rcOld.Left && rc.Width == rcOld.Width) // move whole thing
				{
					field.Left = rcNew.Left;
					field.Width = rcNew.Width;
				}
				else if (rc.Right == rcOld.Left) // only right edge adjusts
				{
					field.Width += rcNew.Left - rcOld.Left;
				}
				else if (rc.Left == rcOld.Right) // only left edge adjusts
				{
					double dx = rcNew.Right - rcOld.Right; // negative by definition
					field.Left += dx;
					field.Width -= dx;
				}
				// Same rules vertically: matching top and height copy the new extent, and a
				// touching field adjusts its height or top by the primary's edge shift.
				if (rc.Top == rcOld.Top && rc.Height == rcOld.Height) // move whole thing
				{
					field.Top = rcNew.Top;
					field.Height = rcNew.Height;
				}
				else if (rc.Bottom == rcOld.Top) // only bottom edge adjusts
				{
					field.Height += rcNew.Top - rcOld.Top;
				}
				else if (rc.Top == rcOld.Bottom) // only top edge adjusts
				{
					double dy = rcNew.Bottom - rcOld.Bottom; // negative by definition
					field.Top += dy;
					field.Height -= dy;
				}
			}
			// Invalidating both before and after repaints the old and the new areas.
			_owner.InvalidateSelection();
		}
		private RectangleF GetFieldBounds(Field f)
		{
			PointF location = new PointF((float)f.Left, (float)f.Top);
			SizeF size = new SizeF((float)f.Width, (float)f.Height);
			return new RectangleF(location, size);
		}

		// selection rectangle
		internal void HandleDownSection(HitTestInfo ht)
		{
			// Without Shift the selection is cleared. With Shift the rectangle adds to it, since
			// HandleUpSelect only selects.
			if ((Control.ModifierKeys & Keys.Shift) == 0)
			{
				_owner.ClearSelection();
			}
			// Snapping happens only when creating a field, so the new field's corner lands on the
			// grid.
			if (_owner._createFieldInfo != null)
			{
				_htDown.SnapToGrid();
			}
			_state = MouseStateEnum.Select;
			// Starts as a zero-size rectangle at the down point. Its width and height become
			// signed as the drag proceeds.
			Rectangle rc = new Rectangle(_htDown.X, _htDown.Y, 0, 0);
			_marquee.SetRect(rc);
		}

		internal void HandleDownSectionHdr(HitTestInfo ht)
		{
			_owner.ClearSelection();
		}

		internal void HandleMoveSelect(MouseEventArgs e)
		{
			HitTestInfo ht = new HitTestInfo(_owner, e.X, e.Y);
			if (_owner._createFieldInfo != null)
			{
				ht.SnapToGrid();
			}

			Rectangle rc = _marquee.Bounds;
			// Width or height goes negative when dragging left or up. HandleUpSelect uses the
			// normalized bounds.
			rc.Width = ht.X - rc.X;
			rc.Height = ht.Y - rc.Y;

			_marquee.Erase();
			_marquee.SetRect(rc);
			_marquee.Draw();
		}
		internal void HandleUpSelect(MouseEventArgs e)
		{
			_marquee.Erase();
			Rectangle rcNormal = _marquee.BoundsNormal;

			if (_owner._createFieldInfo != null)
			{
				// In field-creation mode, the rectangle is passed to FireCreateField instead of
				// selecting fields.
				_owner.FireCreateField(rcNormal);
			}
			else
			{
				foreach (Field field in _owner._report.Fields)
				{
					Rectangle rc = _owner.GetFieldRect(field, true);
					// Zero-width or zero-height fields are inflated by 1 pixel, giving them an
					// area the selection rectangle can intersect.
					if (rc.Width == 0 || rc.Height == 0)
					{
						rc.Inflate(1, 1);
					}
					if (rc.IntersectsWith(rcNormal))
					{
						_owner.SelectField(field, SelectCmd.Select);
					}
				}
				if (_owner._selection.IsDirty) _owner.FireSelectionChanged();
			}
		}

		internal void HandleDownRuler(HitTestInfo ht)
		{
			// When ruler selection is not allowed, it returns with the state unchanged, so no
			// gesture starts.
			if (!_owner.Ruler.AllowSelection) return;

			if ((Control.ModifierKeys & Keys.Shift) == 0)
			{
				_owner.ClearSelection();
			}

			_state = MouseStateEnum.SelectRuler;
            Rectangle rc = new Rectangle(_htDown.X, _htDown.Y, 0, 0);
			// The horizontal ruler starts a full-height column band at the cursor's X. The
			// vertical ruler starts a full-width row band.
			if (_htDown.Code == HitCodeEnum.RulerHorz)
			{
				rc.Y = 0;
				rc.Height = _owner.Height;
			}
			else
			{
				rc.X = 0;
				rc.Width = _owner.Width;
			}
			_marquee.SetRect(rc);
		}
		internal void HandleMoveSelectRuler(MouseEventArgs e)
		{
			HitTestInfo ht = new HitTestInfo(_owner, e.X, e.Y);

			Rectangle rc = _marquee.Bounds;
			Rectangle rcInvalidate = Rectangle.Empty;
			if (_htDown.Code == HitCodeEnum.RulerHorz)
			{
				rc.Width = ht.X - rc.X;
				// Only the ruler strip along the dragged axis is invalidated, in addition to the
				// marquee.
				rcInvalidate = new Rectangle(0, 0, _owner.Width, _owner._cyRuler);
			}
			else
			{
				rc.Height = ht.Y - rc.Y;
				rcInvalidate = new Rectangle(0, 0, _owner._cxRuler, _owner.Height);
			}

			_owner.Invalidate(rcInvalidate);
			_marquee.Erase();
			_marquee.SetRect(rc);
			_marquee.Draw();
		}
		internal void HandleUpSelectRuler(MouseEventArgs e)
		{
			// Switching to Select reuses rectangle selection, so every field intersecting the band
			// is selected.
			_state = MouseStateEnum.Select;
			HandleUpSelect(e);
		}

		internal void HandleDownEdgeBottom(HitTestInfo ht)
		{
			// A 2-pixel black bar spans from the ruler to the client's right edge. Moves slide it
			// vertically.
			_state = MouseStateEnum.SizeHeight;

			Rectangle rc = new Rectangle(0, 0, 0, 0);
			rc.Y = ht.Y;
			rc.X = _owner._cxRuler;
			rc.Width = _owner.ClientRectangle.Width - rc.X;
			rc.Height = 2;

			_marquee.SetRect(rc);
			_marquee.Draw(Brushes.Black);
		}
		internal void HandleMoveSizeWidth(MouseEventArgs e)
		{
			HitTestInfo ht = new HitTestInfo(_owner, e.X, e.Y);
			ht.SnapToGrid();

			int x = ht.X;
			// x is clamped between the ruler and the client's right edge. No redraw happens when
			// it is unchanged.
			int min = _owner._cxRuler;
			int max = _owner.ClientRectangle.Right;
			if (x < min) x = min;
			if (x > max) x = max;

			Rectangle rc = _marquee.Bounds;
			if (x == rc.X)
				return;

			_marquee.Erase();

			rc.X = x;
			_marquee.SetRect(rc);
			_marquee.Draw(Brushes.Black);
		}
		internal void HandleUpSizeWidth(MouseEventArgs e)
		{
			_marquee.Erase();

			Layout layout = _owner._report.Layout;

			// The bar's pixel shift from the down point is converted to twips. The new width is
			// floored at 0, and an unchanged width saves no undo state.
			double dw = _owner.ToTwipsX(_marquee.Bounds.X - _htDown.X);
			double wNew = layout.Width + dw;
			if (wNew < 0) wNew = 0;
			if (wNew == layout.Width)
				return;

			_owner.SaveUndoState();
			layout.Width = wNew;
			_owner.UpdateDimensions();
			_owner.ValidateReportDimensions();

			_owner.Invalidate();
			_owner.FireValuesChanged();
		}

		internal void HandleDownEdgeRight(HitTestInfo ht)
		{
			// A 2-pixel black bar runs below the ruler to the client's bottom. Moves slide it
			// horizontally.
			_state = MouseStateEnum.SizeWidth;

			Rectangle rc = new Rectangle(0, 0, 0, 0);
			rc.Y = _owner._cyRuler;
			rc.X = ht.X;
			rc.Width = 2;
			rc.Height = _owner.ClientRectangle.Height - rc.Y;

			_marquee.SetRect(rc);
			_marquee.Draw(Brushes.Black);
		}
		internal void HandleMoveSizeHeight(MouseEventArgs e)
		{
			HitTestInfo ht = new HitTestInfo(_owner, e.X, e.Y);
			ht.SnapToGrid();

			int y = ht.Y;
			// The minimum is the section's top in client coordinates, so a drag cannot make the
			// height negative.
			int min = _owner.SI(_htDown._sec)._rc.Y + _owner.ScrollPosition.Y;
			int max = _owner.ClientRectangle.Bottom;
			if (y < min) y = min;
			if (y > max) y = max;

			Rectangle rc = _marquee.Bounds;
			if (y == rc.Y)
				return;

			_marquee.Erase();

			rc.Y = y;
			_marquee.SetRect(rc);
			_marquee.Draw(Brushes.Black);
		}
		internal void HandleUpSizeHeight(MouseEventArgs e)
		{
			_marquee.Erase();

			// The section is found by the type recorded at mouse-down.
			Section section = _owner._report.Sections[_htDown.SectionType];

			double dh = _owner.ToTwipsX(_marquee.Bounds.Y - _htDown.Y);
			double hNew = section.Height + dh;
			if (hNew < 0) hNew = 0;
			if (hNew == section.Height)
				return;

			_owner.SaveUndoState();
			section.Height = hNew;
			_owner.UpdateDimensions();
			_owner.ValidateReportDimensions();

			_owner.Invalidate();
			_owner.FireValuesChanged();

			// With no fields selected, the resized section becomes the paste section and a
			// selection change is reported.
			if (_owner.SelectedFields.Length == 0)
			{
				_owner._selection.IsDirty = true;
				_owner._pasteSection = _htDown.SectionType;
				_owner.FireSelectionChanged();
			}
		}

		private void HandleAutoScroll()
		{
			// Each early exit zeroes _lastTime, which also lets the timer turn itself off on its
			// next tick.
			if (!_owner._autoScroll)
			{
				_lastTime = 0;
				return;
			}
			if ((Control.MouseButtons & MouseButtons.Left) == 0)
			{
				_lastTime = 0;
				return;
			}

			Point pt = _owner.PointToClient(Control.MousePosition);
			Point ptOffset = GetAutoScrollOffset(pt.X, pt.Y);
			if (ptOffset == Point.Empty)
			{
				_lastTime = 0;
				return; // no scrolling needed
			}

			long time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			// The first edge hit only arms the delay. For example, armed at t=1000, the first step
			// comes at or after 1500, then every 50 ms.
			if (_lastTime == 0)
			{
				_scrollCount = 0;
				_lastTime = time;
				_delay = _delayStart;
				return;
			}
			if (time - _lastTime < _delay)
				return;

			_lastTime = time;
			_delay = _delayScroll;
			AutoScroll(ptOffset);

			_scrollCount++;
			// The interval is fixed at creation, when _delay already holds _delayScroll. Ticks
			// call HandleAutoScroll even without mouse moves.
			if (_scrollTimer == null)
			{
				_scrollTimer = new Timer();
				_scrollTimer.Interval = _delay;
				_scrollTimer.Tick += new EventHandler(_timer_Tick);
			}
			_scrollTimer.Enabled = true;
		}
		void _timer_Tick(object sender, EventArgs e)
		{
			HandleAutoScroll();
			// The timer stops once no scroll is pending.
			if (_lastTime == 0)
				_scrollTimer.Enabled = false;
		}
		private Point GetAutoScrollOffset(int x, int y)
		{
			// Steps grow by one pixel per scroll: 5 on the first step, then 6, up to a cap of 10.
			int offset = Math.Min(10, 5 + _scrollCount);

			Point ptScroll = _owner.ScrollPosition;
			Size sizeScroll = _owner.ScrollSize;
			Rectangle rc = _owner.ClientRectangle;

			int dy = 0;
			// Scrolls toward the start only when within 5 pixels past the ruler and the scroll
			// position is negative. The bottom and right tests come second, so they win if both
			// match.
			if (y < _owner._cyRuler + 5 && ptScroll.Y < 0)
				dy = offset;
			if (rc.Height - y < 5 && ptScroll.Y < sizeScroll.Height)
				dy = -offset;

			int dx = 0;
			if (x < _owner._cxRuler + 5 && ptScroll.X < 0)
				dx = offset;
			if (rc.Width - x < 5 && ptScroll.X < sizeScroll.Width)
				dx = -offset;

			return new Point(dx, dy);
		}
		private void AutoScroll(Point pt)
		{
			// The marquee moves by the same offset as the view, so it stays on the same report
			// content.
			if (pt != Point.Empty)
			{
				// adjust selection
				_marquee.Offset(pt.X, pt.Y);

				// scroll
				Point ptScroll = _owner.ScrollPosition;
                ptScroll.Offset(pt.X, pt.Y);
				_owner.ScrollPosition = ptScroll;
			}
		}
	}
}
