/*
 * Paints the grid model onto a fixed layout of 20-pixel rows and 80-pixel columns, and maps points
 * back to cells. Paint walks every cell and asks GetRange for the merged range holding it. It
 * draws only at that range's top-left, so a merged range gets one background, one pair of grid
 * lines and its top-left cell's content. The cursor's range is kept out of the selection highlight
 * and is outlined last, after all cells, so no cell background covers the outline.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util.Styles;

/// <summary>
/// The grid's painter: draws the cells and finds the cell under a point. Every row has the same
/// height and every column the same width; the grid does not scroll.
/// </summary>
internal class GridPainter
{
    /// <summary>
    /// Cell (r, c) starts at x = c * ColumnWidth, y = r * RowHeight; for example cell (2, 3) starts
    /// at (240, 40).
    /// </summary>
    internal const int RowHeight = 20;
    internal const int ColumnWidth = 80;
    private const int CheckBoxSize = 13;
    private readonly C1FlexGridBase grid;

    internal GridPainter(C1FlexGridBase grid)
    {
        this.grid = grid;
    }

    /// <summary>
    /// Repaints the grid after the rows changed.
    /// </summary>
    internal void Invalidate()
    {
        grid.Invalidate();
    }

    /// <summary>
    /// Repaints the rows between two indexes.
    /// </summary>
    internal void InvalidateRows(int row1, int row2)
    {
        // Either index may be the larger: rows 5 and 2 give top 2 and a strip 4 rows high, y 40 to
        // 120, across the whole control width.
        int top = Math.Min(row1, row2);
        grid.Invalidate(new Rectangle(0, top * RowHeight, grid.Width, (Math.Abs(row2 - row1) + 1) * RowHeight));
    }

    internal Rectangle GetBounds(CellRange range)
    {
        // Rows 1-2 by columns 1-3 give x 80, y 20, width 240 and height 40.
        return new Rectangle(range.LeftCol * ColumnWidth, range.TopRow * RowHeight,
            (range.RightCol - range.LeftCol + 1) * ColumnWidth, (range.BottomRow - range.TopRow + 1) * RowHeight);
    }

    internal bool HitTest(Point point, out int row, out int col)
    {
        // Integer division truncates toward zero, so x = -5 still gives column 0; the sign checks
        // in the return reject such points. Row and col are set even when the result is false.
        row = point.Y / RowHeight;
        col = point.X / ColumnWidth;
        return point.X >= 0 && point.Y >= 0 && row < grid.Rows.Count && col < grid.Cols.Count;
    }

    /// <summary>
    /// The merged range that holds the cell, or the cell itself.
    /// </summary>
    internal CellRange GetRange(int row, int col)
    {
        C1FlexGrid flexGrid = grid as C1FlexGrid;
        // A grid that is not a C1FlexGrid never merges: each cell is its own range.
        return flexGrid != null ? flexGrid.GetMergedRange(row, col) : new CellRange(grid.Model, row, col);
    }

    internal void Paint(Graphics g)
    {
        GridModel model = grid.Model;
        CellRange selection = grid.Selection;
        // The cursor is the whole merged range around the current cell; it is empty when Row or
        // Col is negative, and then no outline is drawn.
        CellRange cursor = grid.Row >= 0 && grid.Col >= 0 ? GetRange(grid.Row, grid.Col) : CellRange.Empty;
        for (int r = 0; r < grid.Rows.Count; r++)
        {
            for (int c = 0; c < grid.Cols.Count; c++)
            {
                CellRange range = GetRange(r, c);
                // A merged range is drawn once, as one cell with its top-left cell's content.
                if (range.TopRow != r || range.LeftCol != c)
                    continue;
                Rectangle bounds = GetBounds(range);
                // Fixed rows and columns and the cursor's range are never highlighted. In ListBox
                // mode a cell is highlighted by its row's Selected flag, otherwise by overlapping
                // the selection.
                bool selected = r >= grid.Rows.Fixed && c >= grid.Cols.Fixed && range != cursor &&
                    (grid.SelectionMode == SelectionModeEnum.ListBox ? grid.Rows[r].Selected : selection.Intersects(range));
                Style style = model.GetStyleDisplay(r, c);
                using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : style.BackColor))
                    g.FillRectangle(back, bounds);
                // Only the right and bottom edges are drawn, one pixel inside the bounds; a cell's
                // left and top lines come from its neighbours.
                g.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                g.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);

                int x = bounds.X + 2;
                CheckEnum check = model.GetCheckbox(r, c);
                if (check != CheckEnum.None)
                {
                    // (20 - 13) / 2 = 3, so the box sits 3 pixels below the cell's top; content
                    // after it starts 15 pixels further right.
                    ControlPaint.DrawCheckBox(g, x, bounds.Y + (bounds.Height - CheckBoxSize) / 2, CheckBoxSize, CheckBoxSize,
                        check == CheckEnum.Checked ? ButtonState.Checked : ButtonState.Normal);
                    x += CheckBoxSize + 2;
                }
                Image image = model.GetImage(r, c);
                if (image != null)
                {
                    // The image is squared to 16 pixels and centred 2 pixels from the top; after a
                    // check box it starts at x + 17.
                    int size = RowHeight - 4;
                    g.DrawImage(image, x, bounds.Y + (bounds.Height - size) / 2, size, size);
                    x += size + 2;
                }
                // The text gets what is left of the cell to the right of the check box and image,
                // cut with an ellipsis when too long.
                TextRenderer.DrawText(g, model.GetDataDisplay(r, c), grid.Font, new Rectangle(x, bounds.Y, bounds.Right - x, bounds.Height),
                    selected ? SystemColors.HighlightText : style.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
        if (cursor.IsValid)
        {
            Rectangle bounds = GetBounds(cursor);
            // A 2-pixel pen inset by 1 keeps the outline within the cursor range's bounds.
            using (Pen pen = new Pen(SystemColors.Highlight, 2))
                g.DrawRectangle(pen, bounds.X + 1, bounds.Y + 1, bounds.Width - 3, bounds.Height - 3);
        }
    }
}
