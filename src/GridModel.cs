#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;

using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util.Styles;

internal enum CellRangeMarker
{
    None
}

/// <summary>
/// Flags of a row.
/// </summary>
[Flags]
internal enum RowColFlags
{
    /// <summary>The new-row template.</summary>
    NewRow = 1
}

/// <summary>
/// The grid's model, one per grid: its rows, columns, styles, data source and the contents of the cells.
/// </summary>
internal class GridModel
{
    internal C1FlexGridBase Owner;
    internal RowCollection Rows;
    internal ColumnCollection Columns;
    internal CellStyleCollection Styles;
    internal DataSourceHolder DataSource;

    /// <summary>
    /// The contents of one cell; a bound cell's data stays in the list item.
    /// </summary>
    internal class Cell
    {
        internal object Data;
        internal Style Style;
        internal CheckEnum Check;
        internal Image Image;
        internal object UserData;
    }

    internal GridModel(C1FlexGridBase grid)
    {
        Owner = grid;
        Rows = new RowCollection(this);
        Columns = new ColumnCollection(this);
        Styles = new CellStyleCollection(grid);
        DataSource = new DataSourceHolder(this);
    }

    /// <summary>
    /// True while a data source is bound.
    /// </summary>
    internal bool IsBound()
    {
        return DataSource.List != null;
    }

    /// <summary>
    /// True when the cell lies outside the grid.
    /// </summary>
    internal bool IsOutside(int r, int c)
    {
        return r >= Rows.Count || c >= Columns.Count;
    }

    internal object GetData(int r, int c)
    {
        PropertyDescriptor property = DataSource.GetProperty(r, c);
        if (property != null)
            return property.GetValue(DataSource.List[r - Rows.Fixed]);
        Cell cell = GetCell(r, c, false);
        return cell != null ? cell.Data : null;
    }

    internal void SetData(int r, int c, object v)
    {
        PropertyDescriptor property = DataSource.GetProperty(r, c);
        if (property != null)
            DataSourceHolder.SetValue(DataSource.List[r - Rows.Fixed], property, v);
        else
            GetCell(r, c, true).Data = v;
        Owner.Invalidate();
    }

    /// <summary>
    /// The display text of the cell's data, "" for null.
    /// </summary>
    internal string GetDataDisplay(int r, int c)
    {
        return Convert.ToString(GetData(r, c), CultureInfo.CurrentCulture) ?? "";
    }

    internal Style GetStyle(int r, int c)
    {
        Cell cell = GetCell(r, c, false);
        return cell != null ? cell.Style : null;
    }

    internal void SetStyle(int r, int c, Style style)
    {
        GetCell(r, c, true).Style = style;
        Owner.Invalidate();
    }

    /// <summary>
    /// The style the cell is painted with: the Normal or Fixed style, over it the row's, over it the cell's own.
    /// </summary>
    internal Style GetStyleDisplay(int r, int c)
    {
        Style style = new Style();
        style.MergeFrom(Styles[r < Rows.Fixed || c < Columns.Fixed ? CellStyleEnum.Fixed : CellStyleEnum.Normal].Style);
        CellStyle rowStyle = Rows[r].Style;
        if (rowStyle != null)
            style.MergeFrom(rowStyle.Style);
        Style own = GetStyle(r, c);
        if (own != null)
            style.MergeFrom(own);
        return style;
    }

    internal CheckEnum GetCheckbox(int r, int c)
    {
        Cell cell = GetCell(r, c, false);
        return cell != null ? cell.Check : CheckEnum.None;
    }

    internal void SetCheckbox(int r, int c, CheckEnum check)
    {
        GetCell(r, c, true).Check = check;
        Owner.Invalidate();
    }

    internal Image GetImage(int r, int c)
    {
        Cell cell = GetCell(r, c, false);
        return cell != null ? cell.Image : null;
    }

    internal void SetImage(int r, int c, Image image)
    {
        GetCell(r, c, true).Image = image;
        Owner.Invalidate();
    }

    internal object GetUserData(int r, int c)
    {
        Cell cell = GetCell(r, c, false);
        return cell != null ? cell.UserData : null;
    }

    internal void SetUserData(int r, int c, object userData)
    {
        GetCell(r, c, true).UserData = userData;
    }

    /// <summary>
    /// The display text of the range: cells joined by tab within a row, rows by "\r\n".
    /// Only the data is written, so the mode and the two options are not used.
    /// </summary>
    internal string GetClip(CellRange range, ClipboardCopyModeEnum mode, bool option1, bool option2)
    {
        StringBuilder text = new StringBuilder();
        for (int r = range.TopRow; r <= range.BottomRow; r++)
        {
            if (r > range.TopRow)
                text.Append("\r\n");
            for (int c = range.LeftCol; c <= range.RightCol; c++)
            {
                if (c > range.LeftCol)
                    text.Append('\t');
                text.Append(GetDataDisplay(r, c));
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Parses text as <see cref="GetClip"/> writes it (rows split by "\n" or "\r\n") into the range's cells
    /// from its top-left, never past the range. The source and the four options are not used.
    /// </summary>
    internal void SetClip(object source, CellRange range, string text, bool option1, bool option2, bool option3, bool option4)
    {
        string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < lines.Length && range.TopRow + i <= range.BottomRow; i++)
        {
            string[] cells = lines[i].Split('\t');
            for (int j = 0; j < cells.Length && range.LeftCol + j <= range.RightCol; j++)
                SetData(range.TopRow + i, range.LeftCol + j, cells[j]);
        }
    }

    /// <summary>
    /// Clears the cell: Content is the data with the image and check box.
    /// </summary>
    internal void Clear(int r, int c, ClearFlags flags)
    {
        if ((flags & ClearFlags.Content) != 0)
        {
            SetData(r, c, null);
            SetImage(r, c, null);
            SetCheckbox(r, c, CheckEnum.None);
        }
        if ((flags & ClearFlags.Style) != 0)
            SetStyle(r, c, null);
        if ((flags & ClearFlags.UserData) != 0)
            SetUserData(r, c, null);
    }

    private Cell GetCell(int r, int c, bool create)
    {
        Row row = Rows[r];
        Column col = (Column)Columns.Items[c];
        Cell cell;
        if (!row.Cells.TryGetValue(col, out cell) && create)
            row.Cells[col] = cell = new Cell();
        return cell;
    }
}
