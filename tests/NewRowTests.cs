/*
 * Checks the new-row template that AllowAddNew puts after the last row, starting with its style.
 * It checks that moving onto the template adds a row through BeforeAddRow and AfterAddRow, and
 * that leaving it unedited takes the row away through CancelAddRow. It also checks how Delete
 * removes selected rows through BeforeDeleteRow and AfterDeleteRow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    public class NewRowTests
    {
        [Fact]
        public void AllowAddNewShowsATemplateRowLastInTheNewRowStyle()
        {
            var grid = new TestGrid(5, 3) { AllowAddNew = true };

            // Five rows plus the template at index 5.
            Assert.Equal(6, grid.Rows.Count);
            Assert.True(grid.Rows[5].IsNew);
            // The template is painted with the NewRow style's back color.
            Assert.Equal(grid.Model.Styles[CellStyleEnum.NewRow].BackColor.ToArgb(), TestGrid.Pixel(grid.PaintToBitmap(), 5, 1).ToArgb());
            grid.AllowAddNew = false;
            Assert.Equal(5, grid.Rows.Count);
            Assert.False(grid.Rows[4].IsNew);
        }

        [Fact]
        public void MovingOntoTheTemplateAddsARowUnlessBeforeAddRowCancels()
        {
            var grid = new TestGrid(5, 3) { AllowAddNew = true };
            var events = new List<string>();
            grid.BeforeAddRow += (s, e) => events.Add("before");
            grid.AfterAddRow += (s, e) => events.Add("after");
            grid.Select(4, 1);

            // From row 4, Down moves onto the template at 5, which turns into a real row with a
            // new template at 6.
            grid.Press(Keys.Down);
            Assert.Equal(new[] { "before", "after" }, events);
            Assert.Equal(5, grid.Row);
            Assert.False(grid.Rows[5].IsNew);
            Assert.True(grid.Rows[6].IsNew);

            var refusing = new TestGrid(5, 3) { AllowAddNew = true };
            refusing.BeforeAddRow += (s, e) => e.Cancel = true;
            // With BeforeAddRow cancelled, clicking the template leaves the cursor on its starting
            // cell (1, 1) and the row count at six.
            refusing.ClickAt(5, 2);
            Assert.Equal(new[] { 1, 1 }, new[] { refusing.Row, refusing.Col });
            Assert.Equal(6, refusing.Rows.Count);
        }

        [Fact]
        public void AnUneditedNewRowIsRemovedOnLeavingOrEscapeAndAnEditedOneStays()
        {
            var grid = new TestGrid(5, 3) { AllowAddNew = true };
            int cancelled = 0;
            grid.CancelAddRow += (s, e) => cancelled++;

            // Selecting the template turns it into a row. Up leaves it unedited, so it is removed,
            // CancelAddRow runs once and the cursor lands on row 4.
            grid.Select(5, 1);
            grid.Press(Keys.Up);
            Assert.Equal(1, cancelled);
            Assert.Equal(6, grid.Rows.Count);
            Assert.Equal(4, grid.Row);

            grid.Press(Keys.Down);
            grid.Press(Keys.Escape);
            Assert.Equal(2, cancelled);
            Assert.Equal(6, grid.Rows.Count);

            // After an edit, leaving keeps row 5, and a new template follows at 6.
            grid.Press(Keys.Up);
            grid.Press(Keys.Down);
            grid.Type('k');
            grid.Edit("kept");
            grid.Press(Keys.Up);
            Assert.Equal(2, cancelled);
            Assert.Equal("kept", grid.GetCellRange(5, 1).Data);
            Assert.True(grid.Rows[6].IsNew);
        }

        [Fact]
        public void DeleteRemovesTheSelectedRowsThatBeforeDeleteRowAllows()
        {
            var grid = new TestGrid(5, 3) { AllowAddNew = true, AllowDelete = true, SelectionMode = SelectionModeEnum.RowRange };
            for (int r = 1; r < 5; r++)
                grid.SetData(r, 1, "r" + r);
            var events = new List<string>();
            grid.BeforeDeleteRow += (s, e) =>
            {
                events.Add("before " + e.Row);
                e.Cancel = e.Row == 3;
            };
            grid.AfterDeleteRow += (s, e) => events.Add("after");

            grid.Select(2, 1);
            // Two Shift+Down presses extend the selection over rows 2-4.
            grid.Press(Keys.Shift | Keys.Down);
            grid.Press(Keys.Shift | Keys.Down);
            grid.Press(Keys.Delete);
            // BeforeDeleteRow runs from the bottom row up, 4, 3, 2, so removing a lower row does
            // not shift the ones still to be asked. Row 3 is refused, and AfterDeleteRow runs
            // once.
            Assert.Equal(new[] { "before 4", "before 3", "before 2", "after" }, events);
            // Rows 2 and 4 are gone, leaving r1, then r3, then the template at row 3.
            Assert.Equal(new object[] { "r1", "r3", null }, Enumerable.Range(1, 3).Select(r => grid.GetCellRange(r, 1).Data));
            Assert.True(grid.Rows[3].IsNew);
        }

        [Fact]
        public void DeleteRemovesRowsOnlyWhenWholeRowsAreSelectedAndDeletingIsAllowed()
        {
            var grid = new TestGrid(5, 3) { AllowAddNew = true };
            // Shift+Right from (1, 1) covers columns 1-2, up to this grid's last column; with
            // AllowDelete off, Delete removes nothing.
            grid.Press(Keys.Shift | Keys.Right);
            grid.Press(Keys.Delete);
            Assert.Equal(6, grid.Rows.Count);

            grid.AllowDelete = true;
            grid.Press(Keys.Delete);
            Assert.Equal(5, grid.Rows.Count);
            grid.Select(2, 1);
            // A single cell is not a whole row, so nothing is removed.
            grid.Press(Keys.Delete);
            Assert.Equal(5, grid.Rows.Count);

            grid.SelectionMode = SelectionModeEnum.ListBox;
            grid.ClickAt(1, 1);
            grid.ClickCell(3, 1, Keys.Control);
            // Rows 1 and 3 and the template at 4 are selected, but only rows 1 and 3 go, leaving
            // the header, old row 2 and the template at index 2.
            grid.Rows[4].Selected = true;
            grid.Press(Keys.Delete);
            Assert.Equal(3, grid.Rows.Count);
            Assert.True(grid.Rows[2].IsNew);
        }
    }
}
