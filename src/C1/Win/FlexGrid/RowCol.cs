using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// A row or a column of the grid.
    /// </summary>
    public abstract class RowCol
    {
        internal RowColFlags Flags;

        /// <summary>
        /// True for the new-row template.
        /// </summary>
        internal bool IsNewRow
        {
            get { return (Flags & RowColFlags.NewRow) != 0; }
        }

        /// <summary>
        /// Sets or clears a flag.
        /// </summary>
        internal void SetFlag(RowColFlags flag, bool value)
        {
            if (value)
                Flags |= flag;
            else
                Flags &= ~flag;
        }
    }

    /// <summary>
    /// A row of the grid, which holds the contents of its cells.
    /// </summary>
    public class Row : RowCol
    {
        private readonly RowCollection rows;
        private CellStyle style;
        private bool selected;

        /// <summary>
        /// The contents of this row's cells, by column.
        /// </summary>
        internal readonly Dictionary<Column, GridModel.Cell> Cells = new Dictionary<Column, GridModel.Cell>();

        internal Row(RowCollection rows)
        {
            this.rows = rows;
        }

        /// <summary>
        /// Gets whether this row is the new-row template.
        /// </summary>
        public bool IsNew
        {
            get { return IsNewRow; }
        }

        /// <summary>
        /// Gets or sets the style of this row's cells; null when the row has none.
        /// </summary>
        public CellStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the place of this row in the grid now.
        /// </summary>
        public int Index
        {
            get { return rows.Items.IndexOf(this); }
        }

        /// <summary>
        /// Gets or sets whether this row is selected, as a ListBox selection sets it.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Repaints this row.
        /// </summary>
        public void Invalidate()
        {
            rows.Grid.Owner.Painter.InvalidateRows(Index, Index);
        }
    }

    /// <summary>
    /// A column of the grid.
    /// </summary>
    public class Column : RowCol
    {
    }

    /// <summary>
    /// The rows or the columns of the grid; the first <see cref="Fixed"/> ones are fixed.
    /// </summary>
    public abstract class RowColCollection
    {
        internal List<RowCol> Items = new List<RowCol>();
        internal GridModel Grid;
        private int fixedCount = 1;

        internal RowColCollection(GridModel grid)
        {
            Grid = grid;
        }

        public int Count
        {
            get { return Items.Count; }
            set { Resize(value); }
        }

        public int Fixed
        {
            get { return fixedCount; }
            set
            {
                fixedCount = value;
                Grid.Owner.LayoutChanged();
            }
        }

        internal abstract RowCol CreateItem();

        /// <summary>
        /// Adds items at the end, or removes the last ones, until the collection holds count items.
        /// </summary>
        internal virtual void Resize(int count)
        {
            while (Items.Count > count)
                Items.RemoveAt(Items.Count - 1);
            while (Items.Count < count)
                Items.Add(CreateItem());
            Resized();
        }

        /// <summary>
        /// Tells the grid that the collection was resized.
        /// </summary>
        internal virtual void Resized()
        {
            Grid.Owner.LayoutChanged();
        }
    }

    /// <summary>
    /// The grid's rows. With adding allowed, the last one is the new-row template.
    /// </summary>
    public class RowCollection : RowColCollection
    {
        internal RowCollection(GridModel grid) : base(grid)
        {
        }

        public Row this[int index]
        {
            get { return (Row)Items[index]; }
        }

        /// <summary>
        /// Gets a copy of the selected rows, which can be removed while looping over it.
        /// </summary>
        public List<Row> Selected
        {
            get
            {
                List<Row> selected = new List<Row>();
                foreach (Row row in Items)
                    if (row.Selected)
                        selected.Add(row);
                return selected;
            }
        }

        /// <summary>
        /// Adds a row before the template row, or last; on a bound grid, adds an item to the list.
        /// </summary>
        /// <returns>The new row, or null when the list did not take the item.</returns>
        public Row Add()
        {
            if (Grid.IsBound())
            {
                // The list's ListChanged inserts the row; the item tells which one it is.
                IBindingList list = Grid.DataSource.List;
                int item = list.IndexOf(list.AddNew());
                return item < 0 ? null : this[Fixed + item];
            }
            Row last = LastRow();
            return InsertRow(last != null && last.IsNewRow ? Count - 1 : Count, true, 0, 0);
        }

        /// <summary>
        /// Removes a row, and on a bound grid its item from the list.
        /// </summary>
        public void Remove(int index)
        {
            Remove(index, true);
        }

        internal override RowCol CreateItem()
        {
            return new Row(this);
        }

        /// <summary>
        /// Keeps one template row last: it leaves before the resize and SyncNewRow, through Resized, puts it back.
        /// </summary>
        internal override void Resize(int count)
        {
            Row last = LastRow();
            if (last != null && last.IsNewRow)
                Items.RemoveAt(Items.Count - 1);
            base.Resize(count);
        }

        internal override void Resized()
        {
            NotifyChanged();
        }

        /// <summary>
        /// Returns the last row, or null.
        /// </summary>
        internal Row LastRow()
        {
            return Count > 0 ? this[Count - 1] : null;
        }

        /// <summary>
        /// Returns the number of rows.
        /// </summary>
        internal int GetCount()
        {
            return Count;
        }

        /// <summary>
        /// Inserts a row with the given flags at index.
        /// </summary>
        internal Row InsertRow(int index, bool notify, RowColFlags flags, int reserved)
        {
            Row row = new Row(this);
            row.Flags = flags;
            Items.Insert(index, row);
            Changed(notify);
            return row;
        }

        /// <summary>
        /// Removes a row; a row that holds a list item leaves through the list's ListChanged.
        /// </summary>
        internal void Remove(int index, bool notify)
        {
            if (Grid.DataSource.HoldsItem(index))
                Grid.DataSource.List.RemoveAt(index - Fixed);
            else
            {
                Items.RemoveAt(index);
                Changed(notify);
            }
        }

        /// <summary>
        /// Removes a row and nothing else.
        /// </summary>
        internal void RemoveRow(int index)
        {
            Items.RemoveAt(index);
            NotifyChanged();
        }

        /// <summary>
        /// Tells the grid that the rows changed.
        /// </summary>
        internal void NotifyChanged()
        {
            Grid.Owner.NewRowHandler.SyncNewRow();
            Grid.Owner.LayoutChanged();
        }

        /// <summary>
        /// Repaints from the given row down.
        /// </summary>
        internal void Update(int row)
        {
            Grid.Owner.Painter.InvalidateRows(row, Count - 1);
        }

        private void Changed(bool notify)
        {
            if (notify)
                NotifyChanged();
            else
                Grid.Owner.LayoutChanged();
        }
    }

    /// <summary>
    /// The grid's columns.
    /// </summary>
    public class ColumnCollection : RowColCollection
    {
        internal ColumnCollection(GridModel grid) : base(grid)
        {
        }

        internal override RowCol CreateItem()
        {
            return new Column();
        }
    }
}
