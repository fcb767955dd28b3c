using System;
using System.Windows.Forms;
using C1.Win.C1Report;
using System.Runtime.InteropServices;
using System.Security;

namespace C1.Win.ElteRo
{
    /// <summary>
    /// Defines the <see cref="HitHandleFlags"/> that represent
    /// the location of the sizing handles attached to a field or section.
    /// </summary>
    [Flags]
    public enum HitHandleFlags
    {
        /// <summary>No sizing handles are visible.</summary>
        None = 0x00,
        /// <summary>A handle appears on the left.</summary>
        Left = 0x01,
        /// <summary>A handle appears on the vertical center.</summary>
        Center = 0x02,
        /// <summary>A handle appears on the right.</summary>
        Right = 0x04,
        /// <summary>Handles appear on the left, center, and right.</summary>
        Horz = Left | Center | Right,
        /// <summary>A handle appears on the top.</summary>
        Top = 0x08,
        /// <summary>A handle appears on the horizontal center.</summary>
        CenterV = 0x10,
        /// <summary>A handle appears on the bottom.</summary>
        Bottom = 0x20,
        /// <summary>Handles appear on the top, horizontal center, and bottom.</summary>
        Vert = Top | CenterV | Bottom,
    }

    //----------------------------------------------------------------------------
    #region ** HitCodeEnum, MouseStateEnum, SelectCmd

    /// <summary>
    /// Hit test code.  Used by the designer to determine if a field will
    /// be selected on a left button click.
    /// </summary>
    public enum HitCodeEnum
    {
        /// <summary>Anywhere else.</summary>
        Nowhere,
        /// <summary>In the empty area beyond edge of page (when the section strip
        /// does not fill the view width).</summary>
        Empty,
        /// <summary>In the horizontal ruler at the top of the view.</summary>
        RulerHorz,
        /// <summary>In the vertical ruler at the left of the view.</summary>
        RulerVert,
        /// <summary>On the right edge of the page.</summary>
        EdgeRight,
        /// <summary>On the bottom edge of the page.</summary>
        EdgeBottom,
        /// <summary>In the blue bar across the top of a section.</summary>
        SectionHdr,
        /// <summary>In the box where all the sections join on the left.</summary>
        SectionBox,
        /// <summary>In the sort box.</summary>
        SortBox,
        /// <summary>In a section box below the blue bar.</summary>
        Section,
        /// <summary>Over a field (bound or not).</summary>
        Field
    }

    /// <summary>
    /// This is the current state of the designer's internal state machine.
    /// New states are caused by a left button down on a resize handle, etc.
    /// The next mouse move causes an action to occur and a return to state None.
    /// </summary>
    internal enum MouseStateEnum
    {
        /// <summary>The left button is up or no left button.</summary>
        None,
        /// <summary>Left button down on field's right handle.</summary>
        SizeWidth,
        /// <summary>Left button down on field's lower handle.</summary>
        SizeHeight,
        /// <summary>Left button down on field's corner handle.</summary>
        SizeField,
        /// <summary>Left button down anywhere on a field.</summary>
        PreMoveField,
        /// <summary>Left button down and movement has begun.</summary>
        MoveField,
        /// <summary>Left button down in empty space.</summary>
        Select,                 // left button down in blank space: start rubber band
        /// <summary>Left button down on ruler ticks</summary>
        SelectRuler,
    }

    /// <summary>
    /// Specifies how a selection command affects the selected state of a field.
    /// </summary>
    internal enum SelectCmd
    {
        /// <summary>Add to the selection.</summary>
        Select,
        /// <summary>Remove from the selection.</summary>
        Deselect,
        /// <summary>Invert the selected state.</summary>
        Toggle,
    }


    #endregion

    //----------------------------------------------------------------------------
    #region ** Event handlers

    /// <summary>
    /// Represents the method that handles the <see cref="C1.Win.ElteRo.ElteRo.MoveCopyFields"/> event.
    /// </summary>
    public delegate void MoveCopyFieldsEventHandler(object sender, MoveCopyFieldsEventArgs e);

    /// <summary>
    /// Represents the event handler for the <see cref="C1.Win.ElteRo.ElteRo.ResizeFieldSection"/> event.
    /// </summary>
    public delegate void ResizeFieldSectionEventHandler(object sender, ResizeFieldSectionEventArgs e);

    /// <summary>
    /// Represents the event handler for the <see cref="C1.Win.ElteRo.ElteRo.DeleteField"/> event.
    /// </summary>
    public delegate void DeleteFieldEventHandler(object sender, DeleteFieldEventArgs e);

    /// <summary>
    /// Represents the event handler for the <see cref="C1.Win.ElteRo.ElteRo.CreateField"/> event.
    /// </summary>
    public delegate void CreateFieldEventHandler(object sender, CreateFieldEventArgs e);

    /// <summary>
    /// Represents the event handler for the <see cref="C1.Win.ElteRo.ElteRo.RenderField"/> event.
    /// </summary>
    public delegate void RenderFieldEventHandler(object sender, RenderFieldEventArgs e);

    /// <summary>
    /// Represents the event handler for the <see cref="C1.Win.ElteRo.ElteRo.RenderSectionHeader"/> event.
    /// </summary>
    public delegate void RenderSectionHeaderEventHandler(object sender, RenderSectionHeaderEventArgs e);
    #endregion

    //----------------------------------------------------------------------------
    #region ** GridUnitsEnum

    // type of units shown on the ruler and status bar
    public enum GridUnitsEnum
    {
        Auto,
        Metric,
        English
    }
    #endregion

    //----------------------------------------------------------------------------
}
