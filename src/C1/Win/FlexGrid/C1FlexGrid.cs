#pragma warning disable 1591

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The grid control, with cell ranges and merged cells.
    /// </summary>
    public class C1FlexGrid : C1FlexGridBase
    {
        private readonly CellRangeCollection mergedRanges;

        public C1FlexGrid()
        {
            mergedRanges = new CellRangeCollection(this);
        }

        /// <summary>
        /// Gets the ranges merged when <see cref="C1FlexGridBase.AllowMerging"/> is Custom.
        /// </summary>
        public CellRangeCollection MergedRanges
        {
            get { return mergedRanges; }
        }

        public CellRange GetCellRange(int row, int col)
        {
            return new CellRange(Model, row, col);
        }

        public CellRange GetCellRange(int row1, int col1, int row2, int col2)
        {
            return new CellRange(Model, row1, col1, row2, col2);
        }

        /// <summary>
        /// Gets the merged range that holds the cell, or the cell alone.
        /// </summary>
        public CellRange GetMergedRange(int row, int col)
        {
            if (AllowMerging == AllowMergingEnum.Custom)
            {
                CellRange? range = mergedRanges.FindRange(row, col);
                if (range.HasValue)
                    return range.Value;
            }
            return GetCellRange(row, col);
        }
    }
}
