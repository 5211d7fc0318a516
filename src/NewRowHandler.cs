/*
 * Keeps a placeholder "new row" at the end of the grid and turns it into a real row when the user
 * moves onto it. SyncNewRow adds or removes the trailing row flagged RowColFlags.NewRow, depending
 * on CanAddNew, and records its position in NewRowIndex. CanMoveTo calls TryAddNewRow when the
 * target cell lands on that row. OnSelectionChanged and HandleEscape call TryCancelNewRow to drop
 * a just-added row that the user leaves or abandons. HandleKeyDown also deletes selected rows on
 * the Delete key. Most of this logic depends on the shared fields CurrentRow, NewRowIndex and the
 * pending/active flags.
 */
#pragma warning disable 1591

using System;
using System.Windows.Forms;

using C1.Win.FlexGrid;

internal class NewRowHandler
{
    internal GridModel Grid;
    internal bool AddEnabled;
    internal bool DeleteEnabled;
    internal bool NewRowPending;
    internal bool Updating;
    internal bool NewRowActive;
    internal bool Navigating;
    /// <summary>
    /// Index of the placeholder row in rows.Items, or -1 when there is none; the row added last
    /// sits at NewRowIndex - 1.
    /// </summary>
    internal int NewRowIndex = -1;
    internal int CurrentRow = -1;
    private int currentCol = -1;
    internal bool NewRowJustAdded;

    internal NewRowHandler(GridModel grid)
    {
        Grid = grid;
    }

    internal bool AllowAdding
    {
        get
        {
            return AddEnabled;
        }
        set
        {
            AddEnabled = value;
            SyncNewRow();
        }
    }

    internal bool AllowDeleting
    {
        get
        {
            return DeleteEnabled;
        }
        set
        {
            DeleteEnabled = value;
        }
    }

    /// <summary>
    /// For a bound grid, the data source list must exist and allow new items as well as AddEnabled
    /// being set.
    /// </summary>
    internal bool CanAddNew()
    {
        if (!AddEnabled)
            return false;
        if (Grid.IsBound())
        {
            var source = Grid.DataSource.List;
            if (source == null || !source.AllowNew)
                return false;
        }
        return true;
    }

    internal bool CanDeleteRows()
    {
        if (!DeleteEnabled)
            return false;
        if (Grid.IsBound())
        {
            var source = Grid.DataSource.List;
            if (source == null || !source.AllowRemove)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns whether adding is allowed. NewRowIndex is reset first, so every early return leaves
    /// it at -1; Updating prevents reentry while rows are inserted or removed.
    /// </summary>
    internal bool SyncNewRow()
    {
        NewRowIndex = -1;

        RowCollection rows = Grid.Rows;
        if (rows == null)
            return false;

        if (Grid.Owner.IsUpdating() || Grid.Owner.Rebuilding)
            return false;

        bool add = CanAddNew();
        if (Updating)
            return false;

        Updating = true;
        Row lastRow = rows.LastRow();
        bool isLastNewRow = lastRow != null ? lastRow.IsNew : false;
        // Example: with 5 rows and a last row that is not new, a placeholder is inserted at index
        // 5 with the NewRow style, and NewRowIndex becomes 5.
        if (add)
        {
            if (!isLastNewRow)
            {
                rows.InsertRow(rows.Count, false, RowColFlags.NewRow, 0).Style = Grid.Styles[CellStyleEnum.NewRow];
            }
            NewRowIndex = rows.Items.IndexOf(rows.LastRow());
        }
        // When adding is no longer allowed, the trailing placeholder is removed.
        if (isLastNewRow && !add)
        {
            rows.Remove(rows.Count - 1, false);
            NewRowIndex = -1;
        }

        Updating = false;
        return add;
    }

    internal bool HandleKeyDown(C1FlexGridBase g, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape && !e.Handled)
            return HandleEscape(g);

        if (e.KeyCode == Keys.Delete && CanDeleteRows() && !e.Handled)
        {
            var old = g.Rows.Count;
            try
            {
                g.BeginUpdate();
                // In ListBox mode, each selected row is offered to OnBeforeDeleteRow, and the
                // placeholder is skipped.
                if (g.SelectionMode == SelectionModeEnum.ListBox)
                {
                    foreach (Row row in g.Rows.Selected)
                    {
                        if (row.IsNewRow)
                            continue;
                        var er = new RowColEventArgs(row.Index, -1);
                        g.OnBeforeDeleteRow(er);
                        if (!er.Cancel)
                            g.Rows.Remove(er.Row);
                    }
                }
                else
                {
                    CellRange range = g.Selection;
                    // The selection counts as full rows when it runs from the first scrollable
                    // column to the last one, e.g. Cols.Fixed 1 and Count 5 with columns 1..4, or
                    // when the selection mode is Row or RowRange.
                    bool fullRows = range.StartCol == g.Cols.Fixed && range.EndCol == g.Cols.Count - 1 || g.SelectionMode == SelectionModeEnum.Row || g.SelectionMode == SelectionModeEnum.RowRange;
                    RowCollection rows = g.Rows;
                    if (range.StartRow >= rows.Fixed && fullRows)
                    {
                        // Rows are visited from bottom to top so that removing one does not shift
                        // the indexes still to be visited.
                        for (int i = range.EndRow; i >= range.StartRow; i--)
                        {
                            if (i < rows.Count && !rows[i].IsNewRow)
                            {
                                var erd = new RowColEventArgs(i, -1);
                                g.OnBeforeDeleteRow(erd);
                                if (!erd.Cancel)
                                    rows.Remove(erd.Row);
                            }
                        }
                    }
                }
            }
            finally
            {
                g.EndUpdate();
            }
            // OnAfterDeleteRow is raised once, with (-1,-1), and only if the row count changed;
            // the key still counts as handled when nothing was removed.
            if (g.Rows.Count != old)
            {
                g.OnAfterDeleteRow(new RowColEventArgs(-1, -1));
            }
            return true;
        }
        return false;
    }

    internal void SetCurrentCell(int r, int c)
    {
        CurrentRow = r;
        currentCol = c;
        NewRowActive = false;
        NewRowPending = false;
    }

    /// <summary>
    /// The target is stored first because TryAddNewRow reads CurrentRow and currentCol. It returns
    /// false only when the target is the placeholder and the add was refused.
    /// </summary>
    internal bool CanMoveTo(int r, int c)
    {
        bool refused = false;
        CurrentRow = r;
        currentCol = c;
        var mergedRow = GetTargetRow(r, c);
        if (!NewRowActive)
        {
            if (r == NewRowIndex || mergedRow == NewRowIndex)
            {
                Navigating = true;
                if (TryAddNewRow())
                {
                    NewRowActive = true;
                    C1FlexGridBase grid = Grid.Owner;
                    // The selection is only moved when neither the cursor nor the selection end is
                    // already at (r,c).
                    if ((grid.Row != r || grid.Col != c) && (grid.RowSel != r || grid.ColSel != c))
                        Grid.Owner.Select(r, c);
                }
                else
                {
                    refused = true;
                }
                Navigating = false;
            }
            else
                NewRowActive = false;
        }
        return !refused;
    }

    /// <summary>
    /// Uses the bottom row of the merged range, so a merged cell that reaches the placeholder
    /// counts as the placeholder.
    /// </summary>
    private int GetTargetRow(int r, int c)
    {
        int mergedRow = r;
        var flexGrid = Grid.Owner as C1FlexGrid;
        if (flexGrid != null)
            mergedRow = flexGrid.GetMergedRange(r, c).BottomRow;
        return mergedRow;
    }

    internal void ResetActive(bool v)
    {
        NewRowActive = false;
    }

    /// <summary>
    /// Leaving a pending added row, i.e. any row other than NewRowIndex - 1, tries to cancel it.
    /// After that, r is clamped to NewRowIndex before reselecting.
    /// </summary>
    internal void OnSelectionChanged(int r, int c)
    {
        if (r != NewRowIndex - 1 && NewRowPending)
        {
            Navigating = true;
            if (TryCancelNewRow())
            {
                NewRowActive = false;
                if (r >= NewRowIndex)
                    r = NewRowIndex;
                Grid.Owner.Select(r, c);
            }
            Navigating = false;
        }
        if (r != CurrentRow)
        {
            NewRowPending = false;
            NewRowJustAdded = false;
        }
    }

    internal bool TryAddNewRow()
    {
        var grid = Grid.Owner;
        if (!CanAddNew() || Updating)
            return false;

        var rows = grid.Rows;
        if (rows == null)
            return false;
        var row = GetTargetRow(CurrentRow, currentCol);
        int old = rows.GetCount();

        // Only the last row, which is the placeholder, can be converted, and never from a fixed
        // row.
        if (old <= 0 || CurrentRow < rows.Fixed || row != old - 1)
            return false;

        Row newRow = rows[row];
        if (!newRow.IsNew)
            return false;

        var e = new RowColEventArgs(CurrentRow, -1);
        grid.OnBeforeAddRow(e);
        if (e.Cancel)
            return false;

        // An unbound grid reuses the placeholder by clearing its flag and style, while a bound
        // grid asks Grid.Rows.Add for a new item.
        if (!Grid.IsBound())
        {
            newRow.Selected = false;
            newRow.Style = null;
            newRow.SetFlag(RowColFlags.NewRow, false);
            rows.NotifyChanged();
            rows.Update(rows.Count - 1);
            grid.Painter.Invalidate();
            if (newRow != null)
                newRow.Invalidate();
        }
        else
        {
            grid.Painter.Invalidate();
            var addedRow = Grid.Rows.Add();
            if (addedRow != null)
            {
                grid.Painter.InvalidateRows(addedRow.Index, grid.Row);
            }
        }

        // Check if we really added new row
        if (rows.Count == old)
        {
            grid.Select(grid.Row, grid.Col, true);
            grid.OnCancelAddRow(e);
        }
        else
        {
            grid.OnAfterAddRow(e);
            NewRowPending = true;
            NewRowJustAdded = true;
        }

        return true;
    }

    private bool HandleEscape(C1FlexGridBase grid)
    {
        return AddEnabled && CurrentRow == NewRowIndex - 1 && NewRowJustAdded && grid.Row == CurrentRow && grid.Row >= grid.Rows.Fixed && TryCancelNewRow();
    }

    internal bool TryCancelNewRow()
    {
        var grid = Grid.Owner;
        if (!CanAddNew() || Updating)
            return false;

        RowCollection rows = grid.Rows;
        if (rows == null)
            return false;

        int count = rows.Count;
        // Only the row just above the placeholder can be cancelled, and only once it no longer
        // carries the new flag.
        if (count <= 0 || CurrentRow != NewRowIndex - 1 || CurrentRow > rows.Count - 1 || CurrentRow < rows.Fixed)
            return false;

        if (rows[CurrentRow].IsNew)
            return false;

        // OnCancelAddRow is raised before the row is removed.
        grid.OnCancelAddRow(new RowColEventArgs(CurrentRow, -1));
        rows.Remove(CurrentRow, true);
        rows.Update(rows.Count - 1);

        if (rows.Count == count)
            grid.Select(grid.Row, grid.Col, true);

        NewRowJustAdded = false;
        return true;
    }

    internal void Reset()
    {
        // All indexes and flags are cleared before SyncNewRow, because SyncNewRow returns early
        // while Updating is set.
        NewRowIndex = CurrentRow = -1;
        Updating = NewRowActive = Navigating = NewRowJustAdded = false;
        SyncNewRow();
    }
}
