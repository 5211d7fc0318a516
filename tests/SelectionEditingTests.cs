/*
 * Checks how keys and clicks move the cursor and build the selection in the cell, row and ListBox
 * modes, and how the selection is painted. It also checks how typing, F2 and Escape drive an edit
 * through BeforeEdit, ValidateEdit and AfterEdit. Finally, it checks how Delete clears those
 * selected cells that may be edited.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    public class SelectionEditingTests
    {
        [Fact]
        public void KeysAndClicksMoveTheCursorAndExtendTheSelection()
        {
            var grid = new TestGrid();
            // A new test grid puts the cursor on (1, 1).
            Assert.Equal(new[] { 1, 1 }, new[] { grid.Row, grid.Col });

            grid.Press(Keys.Down);
            grid.Press(Keys.Right);
            grid.Press(Keys.Shift | Keys.Up);
            // From (2, 2) the first Shift+Up takes the selection end to row 1; the second would
            // reach fixed row 0 and leaves it at 1.
            grid.Press(Keys.Shift | Keys.Up);
            Assert.Equal(new[] { 2, 2, 1, 2 }, new[] { grid.Row, grid.Col, grid.RowSel, grid.ColSel });
            Assert.Equal(grid.GetCellRange(1, 2, 2, 2), grid.Selection);

            grid.ClickAt(4, 3);
            // The shift-click extends from the cursor, which stays on (4, 3), to (5, 1), giving
            // rows 4-5 by columns 1-3.
            grid.ClickCell(5, 1, Keys.Shift);
            Assert.Equal(new[] { 4, 3 }, new[] { grid.Row, grid.Col });
            Assert.Equal(grid.GetCellRange(4, 1, 5, 3), grid.Selection);
            Bitmap painted = grid.PaintToBitmap();
            Assert.Equal(SystemColors.Highlight.ToArgb(), TestGrid.Pixel(painted, 5, 2).ToArgb());
            // The cursor cell keeps its plain background; only its outline, 1 pixel in from the
            // left edge, shows the highlight color.
            Assert.Equal(SystemColors.Window.ToArgb(), TestGrid.Pixel(painted, 4, 3).ToArgb());
            Assert.Equal(SystemColors.Highlight.ToArgb(), TestGrid.Pixel(painted, 4, 3, 1, 10).ToArgb());

            grid.ClickAt(0, 2);
            // Select collapses the selection to the one cell.
            grid.Select(3, 2);
            Assert.Equal(grid.GetCellRange(3, 2), grid.Selection);
        }

        [Fact]
        public void RowModesSelectWholeRowsAndListBoxSelectsClickedRows()
        {
            var grid = new TestGrid { SelectionMode = SelectionModeEnum.RowRange };
            grid.Select(2, 2);
            grid.Press(Keys.Shift | Keys.Down);
            // RowRange widens the selection to columns 1 through 3, and switching to Row keeps
            // only the cursor's row.
            Assert.Equal(grid.GetCellRange(2, 1, 3, 3), grid.Selection);
            grid.SelectionMode = SelectionModeEnum.Row;
            Assert.Equal(grid.GetCellRange(2, 1, 2, 3), grid.Selection);

            grid.SelectionMode = SelectionModeEnum.ListBox;
            grid.ClickAt(1, 1);
            grid.ClickCell(3, 1, Keys.Control);
            grid.ClickCell(4, 1, Keys.Control);
            // Control-clicking row 3 a second time unselects it, leaving rows 1 and 4; a plain
            // click then selects only its own row.
            grid.ClickCell(3, 1, Keys.Control);
            Assert.Equal(new[] { 1, 4 }, grid.Rows.Selected.Select(row => row.Index));
            grid.ClickAt(2, 2);
            Assert.Equal(new[] { 2 }, grid.Rows.Selected.Select(row => row.Index));
        }

        [Fact]
        public void TypingEditsTheCursorCellThroughTheEditEvents()
        {
            var grid = new TestGrid();
            var events = new List<string>();
            grid.BeforeEdit += (s, e) => events.Add("before " + e.Row + "," + e.Col);
            grid.ValidateEdit += (s, e) => events.Add("validate");
            grid.AfterEdit += (s, e) => events.Add("after");
            grid.Select(2, 3);

            // Typing opens the editor on the cursor cell with the typed character as its text;
            // committing raises the three events in order.
            grid.Type('a');
            Assert.Equal("a", grid.Editor.Text);
            grid.Edit("abc");
            Assert.Equal("abc", grid.GetCellRange(2, 3).Data);
            Assert.Equal(new[] { "before 2,3", "validate", "after" }, events);

            // F2 opens the editor on the current value, and Escape drops the edit.
            grid.Press(Keys.F2);
            Assert.Equal("abc", grid.Editor.Text);
            grid.Edit("dropped", Keys.Escape);
            Assert.Equal("abc", grid.GetCellRange(2, 3).Data);
        }

        [Fact]
        public void CancelledOrRefusedEditsKeepTheValue()
        {
            var grid = new TestGrid();
            grid.SetData(1, 1, "old");
            int validated = 0;
            grid.ValidateEdit += (s, e) =>
            {
                validated++;
                e.Cancel = true;
            };

            // With ValidateEdit cancelled, the value stays "old".
            grid.Type('x');
            grid.Edit("new");
            Assert.Equal("old", grid.GetCellRange(1, 1).Data);
            Assert.Equal(1, validated);

            // An edit refused by BeforeEdit or blocked by AllowEditing never reaches ValidateEdit,
            // so the count stays at 1.
            grid.BeforeEdit += (s, e) => e.Cancel = e.Col == 2;
            grid.Select(1, 2);
            grid.Type('x');
            grid.Edit("new");
            grid.AllowEditing = false;
            grid.Select(1, 3);
            grid.Type('x');
            grid.Edit("new");
            Assert.Equal(1, validated);
        }

        [Fact]
        public void DeleteClearsTheSelectionsEditableCells()
        {
            var grid = new TestGrid();
            CellRange all = grid.GetCellRange(0, 0, 5, 3);
            // All 24 cells from (0, 0) to (5, 3) hold "x".
            all.Data = "x";
            var edited = new List<string>();
            grid.BeforeEdit += (s, e) => e.Cancel = e.Row == 2 && e.Col == 2;
            grid.AfterEdit += (s, e) => edited.Add(e.Row + "," + e.Col);

            // From the cursor at (1, 1), the shift-click selects rows 1-2 by columns 1-2.
            grid.ClickCell(2, 2, Keys.Shift);
            grid.Press(Keys.Delete);
            // Delete clears cell by cell in row order through the edit events and skips (2, 2),
            // which BeforeEdit refuses; (3, 1) lies outside the selection.
            Assert.Equal(new[] { "1,1", "1,2", "2,1" }, edited);
            Assert.Null(grid.GetCellRange(1, 1).Data);
            Assert.Equal("x", grid.GetCellRange(2, 2).Data);
            Assert.Equal("x", grid.GetCellRange(3, 1).Data);
            // ClearAll works with reversed corners and clears (4, 1) too.
            grid.GetCellRange(5, 2, 4, 1).ClearAll();
            Assert.Null(grid.GetCellRange(4, 1).Data);

            // With editing off, Delete leaves the cell's value alone.
            grid.AllowEditing = false;
            grid.Select(3, 1);
            grid.Press(Keys.Delete);
            Assert.Equal("x", grid.GetCellRange(3, 1).Data);
        }
    }
}
