#pragma warning disable 1591

using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

using System.Windows.Forms;
using System.Drawing;

using C1.Win.FlexGrid.Util.Styles;
using C1.Win.FlexGrid;

namespace C1.Win.FlexGrid
{

    /// <summary>
    /// The CellRange struct describes a rectangular area that represents  
    /// a group of adjacent cells from grid.
    /// </summary>
    public struct CellRange
    {
        internal GridModel Grid;
        internal CellRangeMarker EmptyMarker;

        internal CellRange(GridModel g, int r, int c)
        {
            this.Grid = g;
            this.StartRow = this.EndRow = r;
            this.StartCol = this.EndCol = c;
            this.EmptyMarker = CellRangeMarker.None;
        }

        internal CellRange(GridModel g, int row1, int col1, int row2, int col2)
        {
            this.Grid = g;
            this.StartRow = row1;
            this.StartCol = col1;
            // A negative row2 or col2 falls back to row1 or col1, so (g, 2, 3, -1, -1) is the
            // single cell (2,3).
            this.EndRow = row2 >= 0 ? row2 : row1;
            this.EndCol = col2 >= 0 ? col2 : col1;
            this.EmptyMarker = CellRangeMarker.None;
        }

        /// <summary>
        /// Gets or sets the value that identifies the first row of the range.
        /// </summary>
        public int StartRow { get; set; }

        /// <summary>
        /// Gets or sets the value that identifies the first column of the range.
        /// </summary>
        public int StartCol { get; set; }

        /// <summary>
        /// Gets or sets the value that identifies the last row of the range.
        /// </summary>
        public int EndRow	{ get; set; }

        /// <summary>
        /// Gets or sets the value that identifies the last column of the range.
        /// </summary>
        public int EndCol	{ get; set; }

        /// <summary>
        /// Determines whether a range represents a single cell (instead of a group of cells).
        /// </summary>
        public bool IsSingleCell
        {
            get { return this.StartRow == this.EndRow && this.StartCol == this.EndCol; }
        }

        /// <summary>
        /// Gets whether this range contains exactly one column.
        /// </summary>
        public bool IsSingleColumn
        {
            // Uses the ordered bounds, so this also holds for reversed ranges.
            get { return RightCol - LeftCol == 0;}
        }

        /// <summary>
        /// Gets whether this range contains exactly one row.
        /// </summary>
        public bool IsSingleRow
        {
            get { return BottomRow - TopRow == 0;}
        }

        /// <summary>
        /// Gets whether the range is valid.
        /// </summary>
        /// <returns>
        /// To be valid, none of the row/column indexes can be negative and be in bounds 
        /// of the grid's row/column collection.
        /// The method returns false for invalid ranges and true for valid ranges.
        /// </returns>
        public bool IsValid
        {
            get
            {
                // A range with no grid, such as Empty, is never valid.
                if (StartRow < 0 || EndRow < 0 || StartCol < 0 || EndCol < 0 || this.Grid == null)
                    return false;
                // Checking the two corners is enough, because every cell of the rectangle lies
                // between them.
                if (this.Grid.IsOutside(StartRow, StartCol) || this.Grid.IsOutside(EndRow, EndCol))
                    return false;
                
                return true;
            }
        }

        /// <summary>
		/// Gets a hash code identifying this structure.
        /// </summary>
        /// <returns>An integer value identifying the hash code.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Tests whether the CellRange has the same value as the CellRange given as 
        /// the parameter.
        /// </summary>
        /// <param name="obj">The CellRange to test.</param>
        /// <returns>
        /// Returns True if both cell ranges have the same value, otherwise False.
        /// </returns>
		public override bool Equals(object obj)
		{
			if (obj is CellRange)
			{
				CellRange cellRange = (CellRange)obj;
				// Compares only the four indexes, not Grid, and without normalizing, so
				// (2,3)-(5,6) does not equal (5,6)-(2,3).
				if (StartRow == cellRange.StartRow &&
                    EndRow == cellRange.EndRow &&
                    StartCol == cellRange.StartCol &&
                    EndCol == cellRange.EndCol)
				{
					return true;
				}
				return false;
			}
			// Any object that is not a CellRange, including null, compares unequal.
			return base.Equals(obj);
		}


        /// <summary>
        /// Tests whether 2 CellRange values are the same.
        /// </summary>
        /// <param name="lcr">A CellRange structure to the left of the equality operator.</param>
        /// <param name="rcr">A CellRange structure to the right of the equality operator.</param>
        /// <returns>True if lcr and rcr are the same; otherwise, False.</returns>
		public static bool operator ==(CellRange lcr, CellRange rcr)
		{
			return lcr.Equals(rcr);
		}

		/// <summary>
		/// Tests whether 2 CellRange values are different.
		/// </summary>
        /// <param name="lcr">A CellRange structure to the left of the inequality operator.</param>
        /// <param name="rcr">A CellRange structure to the right of the inequality operator.</param>
        /// <returns>True if lcr and rcr are different; otherwise, False.</returns>		
		public static bool operator !=(CellRange lcr, CellRange rcr)
		{
			return !(lcr == rcr);
		}

        /// <summary>
        /// Determines whether this range intersects with the specified row.
        /// </summary>
        /// <returns>Returns true when this range intersects with the specified row.</returns>
        public bool ContainsRow(int row)
        {
            // A negative index makes the range contain nothing; Empty and the (-3,-3) intersection
            // result rely on this.
            if (StartRow < 0 || EndRow < 0)
                return false;

            // Accepts either orientation. Example: StartRow 5 and EndRow 2 contain row 3.
            return row >= StartRow && row <= EndRow || row >= EndRow && row <= StartRow;
        }

        /// <summary>
        /// Determines whether this range intersects with the specified column.
        /// </summary>
        /// <returns>Returns true when this range intersects with the specified column.</returns>
        public bool ContainsCol(int col)
        {
            if (StartCol < 0 || EndCol < 0)
                return false;

            return col >= StartCol && col <= EndCol || col >= EndCol && col <= StartCol;
        }

        /// <summary>
        /// Determines whether this range intersects with the specified cell.
        /// </summary>
        /// <returns>Returns true when this range intersects with the specified cell.</returns>
        public bool Contains(int row, int col)
        {
            return ContainsRow(row) && ContainsCol(col);
        }

        /// <summary>
        /// Gets the lesser between the first and last rows.
        /// </summary>
        public int TopRow { get { return StartRow > EndRow ? EndRow : StartRow; } }

        /// <summary>
        /// Gets the larger between first and last rows.
        /// </summary>
        public int BottomRow { get { return EndRow < StartRow ? StartRow : EndRow; } }

        /// <summary>
        /// Gets the lesser between the first and last columns.
        /// </summary>
        public int LeftCol { get { return StartCol > EndCol ? EndCol : StartCol; } }

        /// <summary>
        /// Gets the larger between the first and last columns.
        /// </summary>
        public int RightCol { get { return EndCol < StartCol ? StartCol : EndCol; } }

        /// <summary>
        /// Normalizes this range so that the first row and column are not greater than the last ones.
        /// </summary>
        public void Normalize()
        {
            if (StartRow > EndRow)
            {
                int temp = StartRow; StartRow = EndRow; EndRow = temp;
            }
			
            if (StartCol > EndCol)
            {
                int temp = StartCol; StartCol = EndCol; EndCol = temp;
            }
        }

        /// <summary>
        /// Gets or sets the data in this range.
        /// </summary>
        /// <remarks>
        /// The getter returns the data of the first cell of the range; the setter assigns 
        /// the same value to every cell in the range.
        /// </remarks>
        public object Data
        {
            get
            {
                this.ValidateRange();
                // The first cell is StartRow/StartCol, which is not the top-left cell when the
                // range is reversed.
                return this.Grid.GetData(StartRow, StartCol);
            }

            set
            {
                this.ValidateRange();
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                        Grid.SetData(r, c, value);
            }
        }

        /// <summary>
        /// Gets the display data in this range.
        /// </summary>
        public string DataDisplay
        {
            get
            {
                this.ValidateRange();
                return this.Grid.GetDataDisplay(StartRow, StartCol);
            }
        }

        /// <summary>
        /// Gets or sets CellStyle of this range.
        /// </summary>
        /// <remarks>
        /// Getting the style returns the style of the first cell of the range and applies it 
        /// to the other cells of the range. Setting it assigns the style to every cell in the range.
        /// </remarks>
        public CellStyle Style
        {
            get
            {
                this.ValidateRange();
                C1.Win.FlexGrid.Util.Styles.Style cs = this.Grid.GetStyle(StartRow, StartCol);
                // When the first cell has no style, this loop assigns null to every other cell
                // before null is returned.
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                {
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                    {
                        if (r == StartRow && c == StartCol)
                            continue;
                        
                        Grid.SetStyle(r, c, cs);
                    }
                }
                if (cs == null)
                    return null;
                return new CellStyle(cs);
            }

            set
            {
                // Setting null clears the style of every cell in the range.
                C1.Win.FlexGrid.Util.Styles.Style cs = value != null ? value.Style : null;
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                        Grid.SetStyle(r, c, cs);
            }
        }

        /// <summary>
        /// Gets the cell style of this range, creating and assigning a new one if the range has none.
        /// </summary>
        public CellStyle StyleNew
        {
            get
            {
                this.ValidateRange();

                CellStyle cs = Style;

                if (cs != null)
                    return cs;

                // Reached only when the first cell has no style; the new style from Grid.Styles.NewStyle() is
                // then written to every cell of the range.
                cs = new CellStyle(this.Grid.Styles.NewStyle());
                Style = cs;

                return cs;
            }
        }

        /// <summary>
        /// Gets the style used to display the first cell of the range.
        /// </summary>
        public CellStyle StyleDisplay
        {
            get
            {
                this.ValidateRange();
                return new CellStyle(this.Grid.GetStyleDisplay(StartRow, StartCol));
            }
        }
        /// <summary>
        /// Gets or sets whether cells in the range displays a check box.
        /// </summary>
        [DefaultValue(CheckEnum.None)]
        public CheckEnum Checkbox
        {
            get
            {
                this.ValidateRange();
                return this.Grid.GetCheckbox(StartRow, StartCol);
            }

            set
            {
                this.ValidateRange();
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                        Grid.SetCheckbox(r, c, value);
            }
        }

        /// <summary>
        /// Gets or sets the image displayed in the cells of this range.
        /// </summary>
        public Image Image
        {
            get
            {
                this.ValidateRange();
                return this.Grid.GetImage(StartRow, StartCol);
            }

            set
            {
                this.ValidateRange();
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                        Grid.SetImage(r, c, value);
            }
        }

        /// <summary>
        /// Gets or sets the user data on this range.
        /// </summary>
        /// <remarks>
        /// Use this property when you want to keep your data attached to the
        /// range.
		/// Set this property to null to cease storage.
        /// <para>The same value is assigned to every cell in the range.</para>
        /// </remarks>
        public object UserData
        {
            get
            {
                this.ValidateRange();
                return this.Grid.GetUserData(StartRow, StartCol);
            }

            set
            {
                this.ValidateRange();
                for (int r = this.TopRow; r <= this.BottomRow; r++)
                    for (int c = this.LeftCol; c <= this.RightCol; c++)
                        Grid.SetUserData(r, c, value);
            }
        }

        /// <summary>
        /// Get or set clipboard data from/to grid in specified mode
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Clip
        {
            get
            {
                this.ValidateRange();
                return Grid.GetClip(this, ClipboardCopyModeEnum.DataOnly, false, true);
			}
			set
            {
                this.ValidateRange();
                Grid.SetClip(null, this, value, false, true, true, true);
			}
        }

        /// <summary>
        /// Clears range.
        /// </summary>
        /// <param name="clearFlags">Flags specifying what to clear.</param>
        public void Clear(ClearFlags clearFlags)
        {
            this.ValidateRange();
            for (int r = this.TopRow; r <= this.BottomRow; r++)
                for (int c = this.LeftCol; c <= this.RightCol; c++)
                    Grid.Clear(r, c, clearFlags);
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the instance.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the instance.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "CellRange: ({0},{1})-({2},{3})", StartRow, StartCol, EndRow, EndCol);
        }

        /// <summary>
        /// Clears the values of the editable cells of this range, raising the edit events for each cell.
        /// </summary>
        /// <param name="s">Range that should not be cleared.</param>
        internal void ClearOutside(CellRange s)
        {
            C1FlexGridBase g = this.Grid.Owner;
            // Nothing is cleared when the grid has no control or editing is off.
            if (g == null || !g.AllowEditing)
                return;

            for (int r = this.TopRow; r <= this.BottomRow; r++)
            {
                for (int c = this.LeftCol; c <= this.RightCol; c++)
                {
                    // Cells inside s and cells for which g.CanEditCell returns false are left alone.
                    if (s.Contains(r, c) || !g.CanEditCell(r, c))
                        continue;

                    RowColEventArgs e = new RowColEventArgs(r, c);
                    // Each cell gets its own BeforeEdit; a cancel skips only that cell.
                    g.OnBeforeEdit(e);
                    if (e.Cancel == true)
                        continue;

                    // g.OnValidateEdit can still cancel with the same arguments before the value is cleared.
                    g.OnValidateEdit(e);
                    if (e.Cancel == true)
                        continue;

                    g.SetData(r, c, null);
                    g.OnAfterEdit(e);
                }
            }
        }

        internal void ClearAll()
        {
            // Empty contains no cell, so nothing is excluded.
            this.ClearOutside(CellRange.Empty);
        }

        internal void ValidateRange()
        {
            if (!this.IsValid)
                throw new ArgumentException(RuntimeStrings.Errors.InvalidCellRange);
        }

        internal CellRange Union(CellRange cr)
        {
            // cr is passed by value and reused as the result, so it keeps cr's Grid. Example:
            // (1,1)-(2,2) with (4,0)-(5,1) gives (1,0)-(5,2), always normalized.
            cr.StartRow = Math.Min(this.TopRow, cr.TopRow);
            cr.EndRow = Math.Max(this.BottomRow, cr.BottomRow);
            cr.StartCol = Math.Min(this.LeftCol, cr.LeftCol);
            cr.EndCol = Math.Max(this.RightCol, cr.RightCol);
            return cr;
        }

        internal bool Intersects(CellRange cr)
        {
            // Bounds are inclusive and ordered, so ranges that share only an edge row or column
            // still intersect, and reversed ranges work too.
            if (this.BottomRow < cr.TopRow)
                return false;
            if (this.TopRow > cr.BottomRow)
                return false;
            if (this.RightCol < cr.LeftCol)
                return false;
            if (this.LeftCol > cr.RightCol)
                return false;
            return true;
        }

        internal CellRange Intersection(CellRange cr)
        {
            // Disjoint ranges yield a range at (-3,-3) on this grid, which fails IsValid and
            // contains no cell.
            if (!this.Intersects(cr)) 
                return new CellRange(this.Grid, -3, -3);
            
            // Example: (1,1)-(4,4) with (3,2)-(6,8) gives (3,2)-(4,4).
            cr.StartRow = Math.Max(this.TopRow, cr.TopRow);
            cr.EndRow = Math.Min(this.BottomRow, cr.BottomRow);
            cr.StartCol = Math.Max(this.LeftCol, cr.LeftCol);
            cr.EndCol = Math.Min(this.RightCol, cr.RightCol);

            return cr;
        }

        internal CellRange Subtract(CellRange cr)
        {
            // cr is a copy, so normalizing and rewriting it leaves the caller's range untouched;
            // the result keeps cr's Grid.
            cr.Normalize();
            // Handles only a cr that spans this range's full width and shares its top or bottom
            // edge, or spans its full height and shares its left or right edge.
            if (cr.StartCol == this.LeftCol && cr.EndCol == this.RightCol)
            {
                if (cr.StartRow == this.TopRow)
                {
                    // Example: this (0,0)-(9,3) and cr (0,0)-(4,3) give (4,0)-(9,3); the row at
                    // cr.EndRow stays in the result.
                    cr.StartRow = Math.Min(cr.EndRow, this.BottomRow);
                    cr.EndRow = Math.Max(cr.EndRow, this.BottomRow);
                    return cr;
                }
                if (cr.EndRow == this.BottomRow)
                {
                    // Example: this (0,0)-(9,3) and cr (6,0)-(9,3) give (0,0)-(6,3).
                    cr.EndRow = Math.Max(cr.StartRow, this.TopRow);
                    cr.StartRow = Math.Min(cr.StartRow, this.TopRow);
                    return cr;
                }
            }
            if (cr.StartRow == this.TopRow && cr.EndRow == this.BottomRow)
            {
                if (cr.StartCol == this.LeftCol)
                {
                    cr.StartCol = Math.Min(cr.EndCol, this.RightCol);
                    cr.EndCol = Math.Max(cr.EndCol, this.RightCol);
                    return cr;
                }
                if (cr.EndCol == this.RightCol)
                {
                    cr.EndCol = Math.Max(cr.StartCol, this.LeftCol);
                    cr.StartCol = Math.Min(cr.StartCol, this.LeftCol);
                    return cr;
                }
            }
            // Any other shape is reported as a range with all four indexes at -1, which contains
            // no cell.
            cr.StartRow = cr.EndRow = cr.StartCol = cr.EndCol = -1;
            return cr;
        }

        internal CellRange Normalized()
        {
            // CellRange is a struct, so this copy is normalized and returned while the original
            // stays as it is.
            CellRange range = this;
            range.Normalize();
            return range;
        }

        internal void Expand(int rows, int cols)
        {
            // A range without a grid has no bounds to clamp to and stays unchanged.
            if (this.Grid == null) return;
            CellRange range = this.Normalized();
            // Grows by rows and cols on each side, clamped to the grid. Example: (2,2)-(3,3) with
            // Expand(1,1) becomes (1,1)-(4,4); at row 0 StartRow stays 0.
            range.StartRow = Math.Max(0, range.StartRow - rows);
            range.EndRow = Math.Min(Grid.Owner.Rows.Count - 1, range.EndRow + rows);
            range.StartCol = Math.Max(0, range.StartCol - cols);
            range.EndCol = Math.Min(Grid.Owner.Cols.Count - 1, range.EndCol + cols);

            // Assigning to this replaces the whole struct, so calling Expand on a copy, such as a
            // value returned by a property, changes only that copy.
            this = range;
        }

        /// <summary>
        /// A null grid and -1 indexes make this fail IsValid and contain no cell.
        /// </summary>
        static internal readonly CellRange Empty = new CellRange(null, -1, -1);
    }

	/// <summary>
    /// Represents a collection of CellRange objects.
    /// </summary>
    public class CellRangeCollection : IEnumerable
    {
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.ranges.GetEnumerator();
        }

        /// <summary>
        /// ranges keeps insertion order and backs the indexer, Count and IndexOf; sortedRanges
        /// holds the same items and is sorted lazily for FindRange.
        /// </summary>
        private ArrayList ranges; // list of CellRanges
        private ArrayList sortedRanges; // sorted list of CellRanges
        private C1FlexGrid grid;
        /// <summary>
        /// Cleared on every add or insert, so the next FindRange sorts again.
        /// </summary>
        private bool isSorted = true; // list is sorted

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRangeCollection"/> class.
        /// </summary>
        /// <param name="flexGrid">The owner of the collection.</param>
        public CellRangeCollection(C1FlexGrid flexGrid)
        {
            this.grid = flexGrid;
            this.ranges = new ArrayList();
            this.sortedRanges = new ArrayList();
        }

        /// <summary>
        /// Gets the <see cref="CellRange"/> at the specified index.  
        /// </summary>
        public CellRange this[int index]
        {
            get { return (CellRange)ranges[index]; }
        }

        /// <summary>
        /// Gets the number of <see cref="CellRange"/> objects in the collection.
        /// </summary>
        public int Count
        {
            get { return ranges.Count; }
        }

        /// <summary>
        /// Adds a CellRange to the end of the CellRangeCollection.
        /// </summary>
        /// <param name="topRow">The value that identifies the first row of the range.</param>
        /// <param name="leftCol">The value that identifies the first column of the range.</param>
        /// <param name="bottomRow">The value that identifies the last row of the range.</param>
        /// <param name="rightCol">The value that identifies the last column of the range.</param>
        /// <returns>The position into which the new element was inserted.</returns>		
        public int Add(int topRow, int leftCol, int bottomRow, int rightCol)
        {
            return Add(grid.GetCellRange(topRow, leftCol, bottomRow, rightCol));
        }

        /// <summary>
        /// Adds a CellRange to the end of the CellRangeCollection.
        /// </summary>
        /// <param name="value">The <see cref="CellRange"/> to add to the collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        /// <remarks>
        /// <para>If <see cref="C1FlexGridBase.AllowMerging"/> is set to AllowMergingEnum.Custom then each time you add 
        /// a new range C1FlexGrid will calculate merged ranges in many internal procedures and it
        /// may cause performance issues. To avoid this you can add ranges using <see cref="C1FlexGridBase.BeginUpdate()"/>
        /// and <see cref="C1FlexGridBase.EndUpdate()"/> methods.</para>
        /// </remarks>
        public int Add(CellRange value)
        {
            return this.Add(value, false);
        }


        /// <summary>
        /// Adds a CellRange to the end of the CellRangeCollection and optionally removes
        /// existing CellRanges that intersect with the added CellRange.
        /// </summary>
        /// <param name="topRow">The value that identifies the first row of the range.</param>
        /// <param name="leftCol">The value that identifies the first column of the range.</param>
        /// <param name="bottomRow">The value that identifies the last row of the range.</param>
        /// <param name="rightCol">The value that identifies the last column of the range.</param>
        /// <param name="clearOverlappingRanges">
        /// If True, this method will delete the existing CellRanges that intersect with value,
        /// otherwise the existing CellRanges will not be deleted.
        /// </param>
        /// <returns>The position into which the new element was inserted.</returns>		
        public int Add(int topRow, int leftCol, int bottomRow, int rightCol, bool clearOverlappingRanges)
        {
            return this.Add(this.grid.GetCellRange(topRow, leftCol, bottomRow, rightCol), 
                 clearOverlappingRanges);
        }

        /// <summary>
        /// Adds a CellRange to the end of the CellRangeCollection and optionally removes
        /// existing CellRanges that intersect with the added CellRange.
        /// </summary>
        /// <param name="value">The <see cref="CellRange"/> to add to the collection.</param>
        /// <param name="clearOverlappingRanges">
        /// If True, this method will delete the existing CellRanges that intersect with value,
        /// otherwise the existing CellRanges will not be deleted.
        /// </param>
        /// <returns>The position into which the new element was inserted.</returns>
        /// <remarks>
        /// <para>If <see cref="C1FlexGridBase.AllowMerging"/> is set to AllowMergingEnum.Custom then each time you add 
        /// a new range C1FlexGrid will calculate merged ranges in many internal procedures and it
        /// may cause performance issues. To avoid this you can add ranges using <see cref="C1FlexGridBase.BeginUpdate()"/>
        /// and <see cref="C1FlexGridBase.EndUpdate()"/> methods.</para>
        /// </remarks>
        public int Add(CellRange value, bool clearOverlappingRanges)
        {
            if (clearOverlappingRanges)
            {
                for (int cri = 0; cri < this.Count; cri++)
                {				
                    if (value.Intersects(this[cri]))
                    {
                        this.RemoveAt(cri);
                        // Steps back so the item that slid into this slot after RemoveAt is tested
                        // too.
                        cri--;
                    }
                }
            }
            // Stored normalized; Contains and IndexOf compare raw indexes, so a reversed query
            // range does not match its stored form.
            value.Normalize();
            int index = ranges.Add(value);
            sortedRanges.Add(value);
            isSorted = false;
            this.RefreshMerging();            
            return index;
        }

        /// <summary>
        /// Removes all ranges in the collection.
        /// </summary>
        public void Clear()
        {
            ranges.Clear();
            sortedRanges.Clear();
            this.RefreshMerging();
        }

        /// <summary>
        /// Determines whether a <see cref="CellRange"/> belongs to this collection.
        /// </summary>
        /// <param name="item">The <see cref="CellRange"/> to locate in the <see cref="CellRangeCollection"/>.</param>
		/// <returns>True if the item belongs to this collection, otherwise False.</returns>
        public bool Contains(CellRange item)
        {
            return this.ranges.Contains(item);
        }

        /// <summary>
        /// Returns the index of a <see cref="CellRange"/> belongs to this collection.
        /// </summary>
        /// <param name="item">The <see cref="CellRange"/> to locate in the <see cref="CellRangeCollection"/>.</param>
		/// <returns>The index of CellRange in the collection when found, otherwise -1.</returns>
        public int IndexOf(CellRange item)
        {
            return ranges.IndexOf(item);
        }

        /// <summary>
        /// Gets the index of the range in the collection containing the given cell.
        /// </summary>
		/// <param name="row">The value that identifies the row index of the range.</param>
        /// <param name="col">The value that identifies the column index of the range.</param>
        /// <returns>Index of the range or -1.</returns>		
        public int IndexOf(int row, int col)
        {	
            // Linear scan in insertion order that returns the first range holding the cell, while
            // FindRange searches the sorted list.
            for (int r = 0; r < this.Count; r++)
            {
                if (this[r].Contains(row, col))
                    return r;
		    }
            return -1;
        }

        /// <summary>
        /// Gets the range in the collection containing the given cell.
        /// </summary>
        /// <param name="row">The value that identifies the row index of the range.</param>
        /// <param name="col">The value that identifies the column index of the range.</param>
        /// <returns>The range containing the cell, or null.</returns>		
        internal CellRange? FindRange(int row, int col) 
        {
            this.EnsureSorted();
            // The query is a single cell, and RangeSearchComparer reports a match when a stored
            // range contains it. ArrayList.BinarySearch returns a negative value when nothing
            // matches.
            int index = this.sortedRanges.BinarySearch(this.grid.GetCellRange(row, col), new RangeSearchComparer());
            if (index > -1)
                return (CellRange)this.sortedRanges[index];
            return null;
        }

        /// <summary>
        /// Adds a <see cref="CellRange"/> item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index where the item is inserted. </param>
        /// <param name="value">The item to be inserted. </param>
        public void Insert(int index, CellRange value)
        {
            value.Normalize();
            ranges.Insert(index, value);
            // Position in sortedRanges does not matter here, because isSorted is cleared and the
            // list is sorted before the next search.
            sortedRanges.Add(value);
            isSorted = false;
            this.RefreshMerging();
        }

        /// <summary>
        /// Removes the first occurrence of a CellRange from the collection.
        /// </summary>
        /// <param name="obj">The CellRange to remove. </param>
        public void Remove(CellRange obj)
        {
            ranges.Remove(obj);
            this.RemoveSorted(obj);
            this.RefreshMerging();
        }

        /// <summary>
        /// Removes the CellRange at the specified index. 
        /// </summary>
        /// <param name="index">The index of the CellRange to remove.</param>
        public void RemoveAt(int index)
        {
            // Keeps the item before removal so the same item can also be taken out of
            // sortedRanges.
            object cr = ranges[index];
            ranges.RemoveAt(index);
            this.RemoveSorted(cr);
            this.RefreshMerging();
        }

        private void RemoveSorted(object range)
        {
            // Once sorted, the item is found by binary search with the containment comparer;
            // otherwise a linear Remove matches it with Equals.
            if (this.isSorted)
            {
                int index = this.sortedRanges.BinarySearch(range, new RangeSearchComparer());
                if (index < 0)
                    return;
                this.sortedRanges.RemoveAt(index);
            }
            else
            {
                this.sortedRanges.Remove(range);
            }            
        }

        private void RefreshMerging()
        {
            if (this.grid.AllowMerging == AllowMergingEnum.Custom)
            {
                // Toggling from None back to Custom makes the grid rebuild merged cells; nothing
                // happens under other merge modes.
                this.grid.AllowMerging = AllowMergingEnum.None;
                this.grid.AllowMerging = AllowMergingEnum.Custom;
            }
        }

        private void EnsureSorted()
        {
            if (this.isSorted)
                return;
            this.sortedRanges.Sort(new RangeSortComparer());
            this.isSorted = true;
        }




        private class RangeSortComparer : IComparer
        {
            public int Compare(object a, object b)
            {
                // Orders by left column, then top row, then bottom row; RightCol is ignored, so
                // ranges that differ only there compare equal.
                int x = ((CellRange) a).LeftCol.CompareTo(((CellRange) b).LeftCol);
                if (x != 0)
                    return x;
                x = ((CellRange) a).TopRow.CompareTo(((CellRange) b).TopRow);
                if (x != 0)
                    return x;
                return ((CellRange) a).BottomRow.CompareTo(((CellRange) b).BottomRow);
            }
        }


        private class RangeSearchComparer : IComparer
        {
            public int Compare(object a, object b)
            {
                // When the first argument is a single cell, the arguments swap so the containment
                // test asks whether the other range holds that cell.
                if (((CellRange) a).StartRow == ((CellRange) a).EndRow &&
                    ((CellRange) a).StartCol == ((CellRange) a).EndCol)
                {
                    object x = a;
                    a = b;
                    b = x;
                }
                // Containing the other range's start cell counts as equal, which lets a binary
                // search for a cell stop on the range that covers it.
                if (((CellRange) a).Contains(((CellRange) b).StartRow, ((CellRange) b).StartCol))
                    return 0;

                int c = ((CellRange)a).LeftCol.CompareTo(((CellRange)b).LeftCol);
                if (c != 0)
                    return c;
                c = ((CellRange)a).TopRow.CompareTo(((CellRange)b).TopRow);
                if (c != 0)
                    return c;
                return ((CellRange)a).BottomRow.CompareTo(((CellRange)b).BottomRow);
            }
        }
    }
}
