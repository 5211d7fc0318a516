/*
 * Checks custom merged ranges: GetMergedRange returns the stored range holding a cell, and the
 * painter draws it as one cell. It also checks that the MergedRanges collection adds, inserts,
 * finds and removes ranges. Turning AllowMerging off makes every cell its own range again.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    public class MergedRangeTests
    {
        [Fact]
        public void CustomMergingShowsTheRangeAsOneCell()
        {
            var grid = new TestGrid { AllowMerging = AllowMergingEnum.Custom };
            grid.MergedRanges.Add(1, 1, 2, 3);
            // Moves the cursor and selection away from the merged range so it paints with its
            // plain background.
            grid.Select(4, 1);
            // x = 200 is mid-column 2 and y = 39 is the last pixel row of row 1, where unmerged
            // cells draw their bottom grid line.
            Point betweenMergedRows = new Point(2 * GridPainter.ColumnWidth + 40, 2 * GridPainter.RowHeight - 1);

            Assert.Equal(grid.GetCellRange(1, 1, 2, 3), grid.GetMergedRange(2, 2));
            Assert.Equal(grid.GetCellRange(3, 2), grid.GetMergedRange(3, 2));
            // Merged, the range is filled across the row boundary, so the pixel shows the Window
            // background.
            Assert.Equal(SystemColors.Window.ToArgb(), grid.PaintToBitmap().GetPixel(betweenMergedRows.X, betweenMergedRows.Y).ToArgb());

            grid.AllowMerging = AllowMergingEnum.None;
            Assert.Equal(grid.GetCellRange(2, 2), grid.GetMergedRange(2, 2));
            Assert.Equal(SystemColors.ControlDark.ToArgb(), grid.PaintToBitmap().GetPixel(betweenMergedRows.X, betweenMergedRows.Y).ToArgb());
        }

        [Fact]
        public void MergedRangesAddInsertFindAndRemoveRanges()
        {
            var grid = new TestGrid(8, 6) { AllowMerging = AllowMergingEnum.Custom };
            CellRangeCollection ranges = grid.MergedRanges;
            ranges.Add(1, 1, 2, 2);
            // The range is added with its corners reversed and is later found by its ordered form
            // (3, 3, 4, 4).
            ranges.Add(grid.GetCellRange(4, 4, 3, 3));
            ranges.Insert(0, grid.GetCellRange(6, 1, 6, 5));

            Assert.Equal(3, ranges.Count);
            Assert.Equal(grid.GetCellRange(6, 1, 6, 5), ranges[0]);
            Assert.Equal(2, ranges.IndexOf(grid.GetCellRange(3, 3, 4, 4)));
            // IndexOf with a cell finds the range holding it: (2, 2) lies in (1, 1, 2, 2) at index
            // 1.
            Assert.Equal(1, ranges.IndexOf(2, 2));
            Assert.Equal(-1, ranges.IndexOf(5, 5));
            Assert.True(ranges.Contains(grid.GetCellRange(1, 1, 2, 2)));

            // The true flag drops the ranges the new one overlaps, (1, 1, 2, 2) and (3, 3, 4, 4),
            // and keeps (6, 1, 6, 5).
            ranges.Add(2, 2, 3, 3, true);
            Assert.Equal(new[] { grid.GetCellRange(6, 1, 6, 5), grid.GetCellRange(2, 2, 3, 3) }, ranges.Cast<CellRange>());
            Assert.Equal(grid.GetCellRange(2, 2, 3, 3), grid.GetMergedRange(3, 3));

            // Removing a range that is not stored leaves the count unchanged.
            ranges.Remove(grid.GetCellRange(7, 5, 7, 5));
            ranges.RemoveAt(0);
            ranges.Remove(grid.GetCellRange(2, 2, 3, 3));
            Assert.Equal(0, ranges.Count);
            // With no range stored, the cell is its own range.
            Assert.Equal(grid.GetCellRange(3, 3), grid.GetMergedRange(3, 3));

            ranges.Add(1, 1, 1, 2);
            ranges.Clear();
            Assert.Equal(grid.GetCellRange(1, 1), grid.GetMergedRange(1, 1));
        }
    }
}
