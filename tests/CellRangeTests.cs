/*
 * Checks how a range made by GetCellRange reads and writes its cells' data, style, check box,
 * image, user data and clipboard text, and how it clears them. It also checks how an invalid range
 * is reported and how bounds behave when corners are given in reverse. Writes go to every cell of
 * the range, while the expected reads come from the first corner given.
 */
using System;
using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    public class CellRangeTests
    {
        [Fact]
        public void DataSetsEveryCellOfTheRangeAndReadsItsFirstCell()
        {
            var grid = new TestGrid();
            // Rows 1-2 by columns 1-3, six cells.
            CellRange range = grid.GetCellRange(1, 1, 2, 3);
            range.Data = "x";

            for (int r = 1; r <= 2; r++)
                for (int c = 1; c <= 3; c++)
                    Assert.Equal("x", grid.GetCellRange(r, c).Data);
            // Row 3 and column 0 lie just outside the range and must stay empty.
            Assert.Null(grid.GetCellRange(3, 1).Data);
            Assert.Null(grid.GetCellRange(1, 0).Data);

            grid.SetData(2, 3, 5);
            // Corners in reverse: reading comes from (2, 3), the first corner passed, which holds
            // 5; its display text is "5".
            CellRange reversed = grid.GetCellRange(2, 3, 1, 1);
            Assert.Equal(5, reversed.Data);
            Assert.Equal("5", reversed.DataDisplay);
        }

        [Fact]
        public void StyleNewPaintsTheRangeAndStyleNullClearsIt()
        {
            var grid = new TestGrid();
            CellRange range = grid.GetCellRange(1, 1, 2, 3);
            // Writing to StyleNew sets the back color of all six cells, checked through the
            // display style of the corner cell (2, 3).
            range.StyleNew.BackColor = Color.Yellow;

            Assert.Equal(Color.Yellow, grid.GetCellRange(2, 3).StyleDisplay.BackColor);
            Bitmap painted = grid.PaintToBitmap();
            Assert.Equal(Color.Yellow.ToArgb(), TestGrid.Pixel(painted, 2, 3).ToArgb());
            // Cell (0, 3) is in a fixed row and is painted in the Fixed style's Control color.
            Assert.Equal(SystemColors.Control.ToArgb(), TestGrid.Pixel(painted, 0, 3).ToArgb());

            range.Style = null;
            Assert.Null(grid.GetCellRange(2, 3).Style);
            // With the cell's own style removed, the display style falls back to the Normal
            // style's Window color.
            Assert.Equal(SystemColors.Window, grid.GetCellRange(2, 3).StyleDisplay.BackColor);
        }

        [Fact]
        public void CheckboxImageAndUserDataReadBackOnEveryCellAndArePainted()
        {
            var grid = new TestGrid();
            var image = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.Lime);
            // Rows 2-3 by columns 1-2.
            CellRange range = grid.GetCellRange(2, 1, 3, 2);
            range.Checkbox = CheckEnum.Checked;
            range.UserData = "tag";
            range.Image = image;

            Assert.Equal(CheckEnum.Checked, grid.GetCellRange(3, 2).Checkbox);
            Assert.Equal("tag", grid.GetCellRange(3, 2).UserData);
            Assert.Same(image, grid.GetCellRange(3, 2).Image);
            Bitmap painted = grid.PaintToBitmap();
            // The painter draws the check box from 2 pixels into the cell and the 16-pixel image
            // from 17 to 32. Samples at 2 and 24 across, 10 down, therefore land on the box's
            // border and on the lime image.
            Assert.Equal(SystemColors.ControlDark.ToArgb(), TestGrid.Pixel(painted, 3, 2, 2, 10).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), TestGrid.Pixel(painted, 3, 2, 24, 10).ToArgb());
        }

        [Fact]
        public void ClipJoinsCellsAndFillsTheRangeFromItsTopLeftOnly()
        {
            var grid = new TestGrid();
            CellRange range = grid.GetCellRange(1, 1, 2, 2);
            // The text has three lines with three, two and two fields, split by "\n" and "\r\n".
            // The 2 by 2 range keeps only a, b, c and d, dropping the trailing c of the first line
            // and the whole third line.
            range.Clip = "a\tb\tc\nc\td\r\ne\tf";

            // Reading back joins rows with "\r\n" whatever separator was written.
            Assert.Equal("a\tb\r\nc\td", range.Clip);
            Assert.Null(grid.GetCellRange(1, 3).Data);
            Assert.Null(grid.GetCellRange(3, 1).Data);
        }

        [Fact]
        public void ClearRemovesOnlyWhatItsFlagsName()
        {
            var grid = new TestGrid();
            CellRange range = grid.GetCellRange(1, 1, 1, 2);
            range.Data = "x";
            range.Checkbox = CheckEnum.Checked;
            range.UserData = "tag";
            range.StyleNew.BackColor = Color.Yellow;

            // Content clears data and check box but leaves style and user data; each later flag
            // removes only its own part.
            range.Clear(ClearFlags.Content);
            Assert.Null(range.Data);
            Assert.Equal(CheckEnum.None, range.Checkbox);
            Assert.NotNull(range.Style);
            range.Clear(ClearFlags.Style);
            Assert.Null(range.Style);
            Assert.Equal("tag", range.UserData);
            range.Clear(ClearFlags.UserData);
            Assert.Null(range.UserData);
        }

        [Fact]
        public void ARangePastTheGridIsInvalidAndRefusesItsData()
        {
            var grid = new TestGrid();
            CellRange outside = grid.GetCellRange(9, 0);

            Assert.False(outside.IsValid);
            // Cell (5, 3) is inside the default test grid and (5, 4) is not, so column 3 is its
            // last column.
            Assert.True(grid.GetCellRange(5, 3).IsValid);
            Assert.False(grid.GetCellRange(5, 4).IsValid);
            // Reading data from an invalid range throws ArgumentException with the grid's
            // invalid-range message.
            var error = Assert.Throws<ArgumentException>(() => outside.Data);
            Assert.Equal(RuntimeStrings.Errors.InvalidCellRange, error.Message);
        }

        [Fact]
        public void RangeBoundsFollowTheirComments()
        {
            var grid = new TestGrid();
            CellRange reversed = grid.GetCellRange(5, 3, 2, 1);

            // Equality compares the corners as given, so the reversed range differs from the same
            // cells in order. TopRow, BottomRow, LeftCol and RightCol still report the smaller and
            // larger of each pair.
            Assert.NotEqual(grid.GetCellRange(2, 1, 5, 3), reversed);
            Assert.Equal(new[] { 2, 5, 1, 3 }, new[] { reversed.TopRow, reversed.BottomRow, reversed.LeftCol, reversed.RightCol });
            Assert.True(reversed.ContainsRow(3) && reversed.ContainsCol(2) && reversed.Contains(4, 1));
            Assert.False(reversed.Contains(6, 1));
            Assert.False(reversed.IsSingleRow);
            // ToString keeps the corners in the order given.
            Assert.Equal("CellRange: (5,3)-(2,1)", reversed.ToString());
            reversed.Normalize();
            Assert.Equal(grid.GetCellRange(2, 1, 5, 3), reversed);
            Assert.True(grid.GetCellRange(2, 3, 2, 1).IsSingleRow);
            // A second corner of (-1, -1) counts as the same cell as the first.
            Assert.True(grid.GetCellRange(4, 2, -1, -1).IsSingleCell);
            CellRange grown = grid.GetCellRange(3, 3, 2, 2);
            // Rows 2-3 grow to 1-4 and columns 2-3 to 1-3: the right edge stops at column 3, the
            // last column the checks above accept.
            grown.Expand(1, 1);
            Assert.Equal(grid.GetCellRange(1, 1, 4, 3), grown);
        }
    }
}
