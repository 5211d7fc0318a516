/*
 * Builds a grid with one fixed header row and column, fills it with fruit names and prices,
 * styles, checks, pictures and merges some cells, turns on editing, adding and deleting, and shows
 * it filling a form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.FlexGrid;

// The library's example: a grid with a fixed header row and column, a styled range, a check box,
// an image, a merged range, editing, the new-row template and Delete.
static class Program
{
    [STAThread]
    static void Main()
    {
        var grid = new C1FlexGrid { Dock = DockStyle.Fill };
        grid.Rows.Count = 6;
        grid.Cols.Count = 4;
        string[] headers = { "", "Fruit", "Price", "In stock" };
        // Column 0 is the fixed column, so captions start at column 1.
        for (int c = 1; c < grid.Cols.Count; c++)
            grid.SetData(0, c, headers[c]);
        string[,] data = { { "Apple", "1.20" }, { "Pear", "0.90" }, { "Plum", "2.10" }, { "Fig", "3.40" }, { "Lime", "0.50" } };
        // Data row r reads data[r - 1], so rows 1 to 5 take the five fruits.
        for (int r = 1; r < grid.Rows.Count; r++)
        {
            grid.SetData(r, 0, r);
            grid.SetData(r, 1, data[r - 1, 0]);
            grid.SetData(r, 2, data[r - 1, 1]);
        }

        // Rows 1-2 and columns 1-2 hold Apple and Pear with their prices.
        grid.GetCellRange(1, 1, 2, 2).StyleNew.BackColor = Color.Yellow;
        CellRange check = grid.GetCellRange(1, 3);
        check.Checkbox = CheckEnum.Checked;

        var image = new Bitmap(16, 16);
        using (var g = Graphics.FromImage(image))
            g.FillEllipse(Brushes.Green, 1, 1, 14, 14);
        CellRange picture = grid.GetCellRange(2, 3);
        picture.Image = image;

        grid.AllowMerging = AllowMergingEnum.Custom;
        // Rows 4-5 and columns 2-3 merge because AllowMerging is Custom; the next line replaces
        // Fig's price.
        grid.MergedRanges.Add(4, 2, 5, 3);
        grid.SetData(4, 2, "Merged");

        grid.AllowEditing = true;
        grid.AllowAddNew = true;
        grid.AllowDelete = true;

        var form = new Form { Text = "Grid example", ClientSize = new Size(360, 200) };
        form.Controls.Add(grid);
        Application.Run(form);
    }
}
