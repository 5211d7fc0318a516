using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using C1.Win.FlexGrid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// A grid driven through its own key and mouse handling.
    /// </summary>
    public class TestGrid : C1FlexGrid
    {
        public TestGrid(int rows = 6, int cols = 4)
        {
            Size = new Size(500, 300);
            Rows.Count = rows;
            Cols.Count = cols;
        }

        public void Press(Keys keys)
        {
            OnKeyDown(new KeyEventArgs(keys));
        }

        public void Type(char ch)
        {
            OnKeyPress(new KeyPressEventArgs(ch));
        }

        public void ClickAt(int row, int col)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, col * GridPainter.ColumnWidth + 5, row * GridPainter.RowHeight + 5, 0));
        }

        public TextBox Editor
        {
            get { return Controls.OfType<TextBox>().Single(); }
        }

        /// <summary>
        /// Types text into the open editor and presses Enter or Escape in it.
        /// </summary>
        public void Edit(string text, Keys key = Keys.Enter)
        {
            Editor.Text = text;
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Editor, new object[] { new KeyEventArgs(key) });
        }

        public Bitmap PaintToBitmap()
        {
            var bitmap = new Bitmap(Width, Height);
            DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
            return bitmap;
        }

        /// <summary>
        /// The colour painted a few pixels inside the cell's top-left corner.
        /// </summary>
        public static Color Pixel(Bitmap bitmap, int row, int col, int dx = 40, int dy = 10)
        {
            return bitmap.GetPixel(col * GridPainter.ColumnWidth + dx, row * GridPainter.RowHeight + dy);
        }
    }
}
