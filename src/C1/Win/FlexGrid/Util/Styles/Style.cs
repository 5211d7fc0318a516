using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid.Util.Styles
{
    /// <summary>
    /// The colours of a cell, a row or a named style; Color.Empty means "not set".
    /// </summary>
    public class Style
    {
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;

        /// <summary>
        /// The grid repainted when a colour changes; null for a style that is only read.
        /// </summary>
        internal Control Owner;

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                Changed();
            }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                Changed();
            }
        }

        /// <summary>
        /// Takes over every colour that the other style sets.
        /// </summary>
        internal void MergeFrom(Style other)
        {
            if (!other.BackColor.IsEmpty)
                backColor = other.BackColor;
            if (!other.ForeColor.IsEmpty)
                foreColor = other.ForeColor;
        }

        private void Changed()
        {
            if (Owner != null)
                Owner.Invalidate();
        }
    }
}
