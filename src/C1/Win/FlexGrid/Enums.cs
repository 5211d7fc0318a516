using System;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The check box shown in a cell.
    /// </summary>
    public enum CheckEnum
    {
        None,
        Checked,
        Unchecked
    }

    /// <summary>
    /// What <see cref="CellRange.Clear"/> removes from the cells.
    /// </summary>
    [Flags]
    public enum ClearFlags
    {
        /// <summary>The data, image and check box.</summary>
        Content = 1,
        Style = 2,
        UserData = 4,
        All = Content | Style | UserData
    }

    /// <summary>
    /// What a range's text holds.
    /// </summary>
    public enum ClipboardCopyModeEnum
    {
        DataOnly
    }

    /// <summary>
    /// How the grid merges cells.
    /// </summary>
    public enum AllowMergingEnum
    {
        None,
        /// <summary>The ranges in <see cref="C1FlexGrid.MergedRanges"/> are merged.</summary>
        Custom
    }

    /// <summary>
    /// How the cursor and the mouse select cells.
    /// </summary>
    public enum SelectionModeEnum
    {
        /// <summary>A block of cells.</summary>
        Default,
        /// <summary>The cursor's whole row.</summary>
        Row,
        /// <summary>A block of whole rows.</summary>
        RowRange,
        /// <summary>The rows whose Selected is set: a click selects a row, Ctrl+click adds or removes one.</summary>
        ListBox
    }

    /// <summary>
    /// The grid's named styles.
    /// </summary>
    public enum CellStyleEnum
    {
        Normal,
        Fixed,
        /// <summary>The style of the new-row template.</summary>
        NewRow
    }
}
