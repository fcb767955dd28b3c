using System;
using System.Collections;
using C1.Win.C1Report;

namespace C1.Win.ElteRo
{
	#region ** UndoStack

	/// <summary>
	/// The UndoStack maintains a list of states that represent the
	/// state of the report on the designer after each completed operation.
	/// Undo and Redo allow the user to navigate through the list of states.
	/// </summary>
	public class UndoStack
	{
		private const int MAX_STACK_SIZE = 12;	// enuf for most uses
		private ElteRo _owner;
		private ArrayList _undo;				// stack of states (reports)
		private int _ptr;						// ptr to current undo state
		private bool _redoing;					// true if redoing
		private bool _enabled;					// true if operational

		internal UndoStack(ElteRo owner)
		{
		    _owner = owner;
			_undo = new ArrayList();
			_ptr = -1;
			_redoing = false;
			_enabled = true;	// undo/redo is on by default
		}

		/// <summary>
		/// Determines whether the Undo action can be performed.
		/// Disables undo/redo if stack is empty or no report is displayed.
		/// </summary>
        public bool CanUndo
		{
			get
			{
				if (!_enabled)
					return false;
				if (_owner.Report == null || _undo.Count < 1)
					return false;
				return _ptr >= 0;
			}
		}

		/// <summary>
		/// Determines whether the Redo action can be performed.
		/// Disables undo/redo if stack is empty or no report is displayed.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				if (!_enabled)
					return false;
				if (_owner.Report == null || _undo.Count < 1)
					return false;
				return (_ptr < _undo.Count - 1);
			}
		}

		/// <summary>
		/// Enables or disables the undo/redo capabilities of this object.
		/// </summary>
		/// <remarks>
		/// Changing the value of this property will clear the stack of all
		/// saved states.
		/// </remarks>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (value != _enabled) 
				{ 
					_enabled = value;
					Clear();
				}
			}
		}

		/// <summary>
		/// Clears the undo/redo stack of all saved states.
		/// </summary>
		public void Clear()
		{
			_undo.Clear();	
			_ptr = -1;
			_redoing = false;
		}

		/// <summary>
		/// Backtracks to the previous state.
		/// </summary>
		/// <returns>
		/// If there was no previous state (the stack was empty to begin with),
		/// this method returns <b>false</b>.  
		/// Otherwise, it returns <b>true</b> when the state has been successfully 
		/// restored.
		/// </returns>
		public bool Undo()
		{
			// fail if disabled
			if (!_enabled)
				return false;

			// if we're starting an undo, save the current state first
			if (_ptr == _undo.Count - 1)
			{
				SaveState();
				_ptr--;		// decrement the state pointer past the one we just saved
			}

			// if we're already redoing, jump one extra state back
			if (_redoing)
				_ptr--;
			_redoing = false;

			// fail if at the beginning of the undo stack
			if (!CanUndo)
				return false;

			// restore the current state and move the pointer up one
			bool b = RestoreState(_ptr);
			_ptr--;

			return b;
		}

		/// <summary>
		/// Redoes the previously undone state.
		/// </summary>
		/// <returns>
		/// If there was no state to redo (either the stack was empty or 
		/// no undo was previously executed), this method returns <b>false</b>.  
		/// Otherwise, it returns <b>true</b> when the state has been successfully 
		/// restored.
		/// </returns>
		public bool Redo()
		{
			// fail if disabled
			if (!_enabled)
				return false;

			// else we're starting a redo, save the state pointer
			if (!_redoing)
				_ptr++;
			_redoing = true;

			// fail if at the end of the undo stack
			if (!CanRedo)
				return false;

			// restore state and move the pointer up
			bool b = RestoreState(_ptr + 1);
			_ptr++;

			return b;
		}

		/// <summary>
		/// Makes a deep copy of the currently loaded C1Report and saves it
		/// on the stack.
		/// </summary>
		/// <returns>
		/// Method returns <b>true</b> when state has been successfully saved.
		/// Otherwise, it returns false.
		/// </returns>
		public bool SaveState()
		{
			// fail if disabled or no report
			if (!_enabled)
				return false;
			if (_owner.Report == null)
				return false;

			// if starting a new command, clear out any undones
			// always make sure stack is within bounds
			int i = _undo.Count;
			// A new saved state discards every state that could still be redone.
			while (CanRedo)
			{
				i--;
				_undo.RemoveAt(i);
			}

			// just make sure we're within the limits
			while (i >= MAX_STACK_SIZE)
			{
				_undo.RemoveAt(0);
				i--;
				_ptr--;
			}

			// save the state
			C1.Win.C1Report.C1Report state = new C1.Win.C1Report.C1Report();
			state.CopyFrom(_owner.Report);
			_undo.Add(state);
			_ptr++;

			return true;
		}

		/// <summary>
		/// Sets the report as obtained with the SaveState function.
		/// </summary>
		/// <param name="index">The index of the saved state to restore.</param>
		/// <returns>
		/// Method returns <b>true</b> when state has been successfully restored.
		/// Otherwise, it returns false.
		/// </returns>
		private bool RestoreState(int index)
		{
			// make sure index is in bounds
			if (index < 0 || index >= _undo.Count)
				return false;
			if (_owner.Report == null)
				return false;

			// clear the selection
			_owner.ClearSelection();

			// get the saved state
			_owner.Report.CopyFrom((C1.Win.C1Report.C1Report)_undo[index]);
			_owner.UpdateDimensions();
			_owner.Invalidate();
			_owner.FireSelectionChanged();

			// done
			return true;
		}
	}

	#endregion
}
