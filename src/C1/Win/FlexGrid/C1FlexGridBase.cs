#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The grid control: rows and columns of cells, a cursor and selection moved by keys and mouse,
    /// an editor, the new-row template, Delete, and binding to a data source.
    /// </summary>
    public class C1FlexGridBase : Control
    {
        internal readonly GridModel Model;
        internal readonly GridPainter Painter;
        internal readonly NewRowHandler NewRowHandler;

        /// <summary>
        /// True while the rows are rebuilt from the data source.
        /// </summary>
        internal bool Rebuilding;

        private int updateCount;
        private int row = -1;
        private int col = -1;
        private int rowSel = -1;
        private int colSel = -1;
        private SelectionModeEnum selectionMode;
        private AllowMergingEnum allowMerging;
        private object dataSource;
        private readonly TextBox editor = new TextBox();
        private bool editing;
        private int editRow;
        private int editCol;

        public C1FlexGridBase()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint |
                ControlStyles.Selectable, true);
            Model = new GridModel(this);
            Painter = new GridPainter(this);
            NewRowHandler = new NewRowHandler(Model);
            Rows.Count = 1;
            Cols.Count = 1;
            editor.Visible = false;
            editor.KeyDown += EditorKeyDown;
            // Leaving the editor commits it.
            editor.LostFocus += (sender, e) => FinishEditing(true);
            Controls.Add(editor);
        }

        public event RowColEventHandler BeforeEdit;
        public event RowColEventHandler ValidateEdit;
        public event RowColEventHandler AfterEdit;
        public event RowColEventHandler BeforeAddRow;
        public event RowColEventHandler AfterAddRow;
        public event RowColEventHandler CancelAddRow;
        public event RowColEventHandler BeforeDeleteRow;
        public event RowColEventHandler AfterDeleteRow;

        public RowCollection Rows
        {
            get { return Model.Rows; }
        }

        public ColumnCollection Cols
        {
            get { return Model.Columns; }
        }

        [DefaultValue(true)]
        public bool AllowEditing { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the grid shows a new-row template last, which becomes a row when the cursor reaches it.
        /// </summary>
        public bool AllowAddNew
        {
            get { return NewRowHandler.AllowAdding; }
            set { NewRowHandler.AllowAdding = value; }
        }

        /// <summary>
        /// Gets or sets whether the Delete key removes the selected rows.
        /// </summary>
        public bool AllowDelete
        {
            get { return NewRowHandler.AllowDeleting; }
            set { NewRowHandler.AllowDeleting = value; }
        }

        public SelectionModeEnum SelectionMode
        {
            get { return selectionMode; }
            set
            {
                selectionMode = value;
                Invalidate();
            }
        }

        public AllowMergingEnum AllowMerging
        {
            get { return allowMerging; }
            set
            {
                allowMerging = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the cursor's row.
        /// </summary>
        public int Row
        {
            get { return row; }
            set { MoveCursor(value, col, false); }
        }

        /// <summary>
        /// Gets or sets the cursor's column.
        /// </summary>
        public int Col
        {
            get { return col; }
            set { MoveCursor(row, value, false); }
        }

        /// <summary>
        /// Gets the row at the other end of the selection from the cursor.
        /// </summary>
        public int RowSel
        {
            get { return rowSel; }
        }

        /// <summary>
        /// Gets the column at the other end of the selection from the cursor.
        /// </summary>
        public int ColSel
        {
            get { return colSel; }
        }

        /// <summary>
        /// Gets the selection, normalized; whole rows in the Row and RowRange modes.
        /// </summary>
        public CellRange Selection
        {
            get
            {
                CellRange range = new CellRange(Model, row, col, rowSel, colSel);
                range.Normalize();
                if (selectionMode == SelectionModeEnum.Row || selectionMode == SelectionModeEnum.RowRange)
                {
                    if (selectionMode == SelectionModeEnum.Row)
                        range.StartRow = range.EndRow = row;
                    range.StartCol = Cols.Fixed;
                    range.EndCol = Cols.Count - 1;
                }
                return range;
            }
        }

        /// <summary>
        /// Gets or sets the data source, an IBindingList or an IListSource such as a DataTable.
        /// </summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                IListSource source = value as IListSource;
                Model.DataSource.Bind((source != null ? source.GetList() : value) as IBindingList);
                NewRowHandler.Reset();
            }
        }

        /// <summary>
        /// Moves the cursor to the cell and selects it alone.
        /// </summary>
        public void Select(int row, int col)
        {
            Select(row, col, true);
        }

        /// <summary>
        /// Moves the cursor to the cell and selects it alone; the grid does not scroll, so every cell is already shown.
        /// </summary>
        public void Select(int row, int col, bool show)
        {
            MoveCursor(row, col, false);
        }

        public void SetData(int row, int col, object value)
        {
            Model.SetData(row, col, value);
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            updateCount--;
            NewRowHandler.SyncNewRow();
            Invalidate();
        }

        /// <summary>
        /// True between BeginUpdate and EndUpdate.
        /// </summary>
        internal bool IsUpdating()
        {
            return updateCount > 0;
        }

        /// <summary>
        /// True when the cell can be edited: editing is on and the cell is scrollable and inside the grid.
        /// </summary>
        internal bool CanEditCell(int r, int c)
        {
            return AllowEditing && r >= Rows.Fixed && c >= Cols.Fixed && !Model.IsOutside(r, c);
        }

        protected internal virtual void OnBeforeEdit(RowColEventArgs e)
        {
            BeforeEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Raises ValidateEdit.
        /// </summary>
        internal void OnValidateEdit(RowColEventArgs e)
        {
            ValidateEdit?.Invoke(this, e);
        }

        protected internal virtual void OnAfterEdit(RowColEventArgs e)
        {
            AfterEdit?.Invoke(this, e);
        }

        protected internal virtual void OnBeforeAddRow(RowColEventArgs e)
        {
            BeforeAddRow?.Invoke(this, e);
        }

        protected internal virtual void OnAfterAddRow(RowColEventArgs e)
        {
            AfterAddRow?.Invoke(this, e);
        }

        protected internal virtual void OnCancelAddRow(RowColEventArgs e)
        {
            CancelAddRow?.Invoke(this, e);
        }

        protected internal virtual void OnBeforeDeleteRow(RowColEventArgs e)
        {
            BeforeDeleteRow?.Invoke(this, e);
        }

        protected internal virtual void OnAfterDeleteRow(RowColEventArgs e)
        {
            AfterDeleteRow?.Invoke(this, e);
        }

        /// <summary>
        /// Keeps the cursor inside the grid and repaints after the rows or columns changed.
        /// </summary>
        internal void LayoutChanged()
        {
            row = Clamp(row, Rows);
            col = Clamp(col, Cols);
            rowSel = Clamp(rowSel, Rows);
            colSel = Clamp(colSel, Cols);
            Invalidate();
        }

        /// <summary>
        /// Moves the cursor, or with extend the other end of the selection, through the new-row handler.
        /// </summary>
        internal void MoveCursor(int r, int c, bool extend)
        {
            bool navigating = NewRowHandler.Navigating;
            if (!navigating)
            {
                NewRowHandler.OnSelectionChanged(r, c);
                if (!NewRowHandler.CanMoveTo(r, c))
                    return;
            }
            r = Clamp(r, Rows);
            c = Clamp(c, Cols);
            if (!extend)
            {
                row = r;
                col = c;
            }
            rowSel = r;
            colSel = c;
            if (!navigating && row != NewRowHandler.NewRowIndex && !NewRowHandler.NewRowPending)
                NewRowHandler.ResetActive(false);
            Invalidate();
        }

        /// <summary>
        /// A click on a cell: Shift extends the selection; in ListBox mode the row is selected, Ctrl adds or removes it.
        /// </summary>
        internal void ClickCell(int r, int c, Keys modifiers)
        {
            MoveCursor(r, c, (modifiers & Keys.Shift) != 0);
            if (selectionMode != SelectionModeEnum.ListBox || row != r)
                return;
            if ((modifiers & Keys.Control) != 0)
                Rows[r].Selected = !Rows[r].Selected;
            else
            {
                foreach (Row selected in Rows.Selected)
                    selected.Selected = false;
                Rows[r].Selected = true;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Painter.Paint(e.Graphics);
            base.OnPaint(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys move the cursor, not the focus.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (NewRowHandler.HandleKeyDown(this, e))
            {
                e.Handled = true;
                return;
            }
            if (e.Handled)
                return;
            int r = e.Shift ? rowSel : row;
            int c = e.Shift ? colSel : col;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    MoveCursor(r - 1, c, e.Shift);
                    break;
                case Keys.Down:
                    MoveCursor(r + 1, c, e.Shift);
                    break;
                case Keys.Left:
                    MoveCursor(r, c - 1, e.Shift);
                    break;
                case Keys.Right:
                    MoveCursor(r, c + 1, e.Shift);
                    break;
                case Keys.F2:
                    StartEditing(null);
                    break;
                case Keys.Delete:
                    Selection.ClearAll();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar))
                return;
            StartEditing(e.KeyChar.ToString());
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            FinishEditing(true);
            Focus();
            int r, c;
            if (e.Button == MouseButtons.Left && Painter.HitTest(e.Location, out r, out c) && r >= Rows.Fixed && c >= Cols.Fixed)
                ClickCell(r, c, ModifierKeys);
        }

        /// <summary>
        /// Opens the editor over the cursor cell with the given text, or the cell's own when null, unless BeforeEdit cancels.
        /// </summary>
        private void StartEditing(string text)
        {
            if (!CanEditCell(row, col))
                return;
            RowColEventArgs e = new RowColEventArgs(row, col);
            OnBeforeEdit(e);
            if (e.Cancel)
                return;
            editRow = row;
            editCol = col;
            editing = true;
            editor.Bounds = Painter.GetBounds(Painter.GetRange(row, col));
            editor.Text = text ?? Model.GetDataDisplay(row, col);
            editor.Visible = true;
            editor.Focus();
            editor.SelectionStart = editor.Text.Length;
        }

        /// <summary>
        /// Closes the editor; commit stores its text unless ValidateEdit cancels.
        /// </summary>
        private void FinishEditing(bool commit)
        {
            if (!editing)
                return;
            // Cleared first, so the LostFocus that hiding the editor raises finds nothing to finish.
            editing = false;
            editor.Visible = false;
            Focus();
            if (!commit)
                return;
            RowColEventArgs e = new RowColEventArgs(editRow, editCol);
            OnValidateEdit(e);
            if (e.Cancel)
                return;
            try
            {
                SetData(editRow, editCol, editor.Text);
            }
            catch (Exception)
            {
                // Text that the bound property's type cannot take is refused, as a cancelled ValidateEdit is.
                return;
            }
            OnAfterEdit(e);
            NewRowHandler.SetCurrentCell(row, col);
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)
                return;
            FinishEditing(e.KeyCode == Keys.Enter);
            e.Handled = e.SuppressKeyPress = true;
        }

        private static int Clamp(int index, RowColCollection items)
        {
            // -1 when there is no scrollable row or column.
            if (items.Count <= items.Fixed)
                return -1;
            return Math.Max(items.Fixed, Math.Min(index, items.Count - 1));
        }
    }
}
