/*
 * Gives the grid its named styles, built from system colours when the collection is created:
 * Normal, Fixed and NewRow. Each CellStyle forwards its colours to a Style whose Owner is the grid
 * control, so setting a colour through it repaints the grid.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The colours of a cell, a row or a named style.
    /// </summary>
    public class CellStyle
    {
        /// <summary>
        /// CellStyle keeps no colours of its own; reads and writes go straight to this Style.
        /// </summary>
        internal Style Style;

        internal CellStyle(Style style)
        {
            Style = style;
        }

        public Color BackColor
        {
            get { return Style.BackColor; }
            set { Style.BackColor = value; }
        }

        public Color ForeColor
        {
            get { return Style.ForeColor; }
            set { Style.ForeColor = value; }
        }
    }

    /// <summary>
    /// The grid's named styles.
    /// </summary>
    public class CellStyleCollection
    {
        private readonly Control owner;
        private readonly Dictionary<CellStyleEnum, CellStyle> styles = new Dictionary<CellStyleEnum, CellStyle>();

        internal CellStyleCollection(Control owner)
        {
            this.owner = owner;
            // Owner is set in NewStyle before Create assigns the colours, so each assignment here
            // already calls Invalidate on the owner.
            styles[CellStyleEnum.Normal] = Create(SystemColors.Window, SystemColors.WindowText);
            styles[CellStyleEnum.Fixed] = Create(SystemColors.Control, SystemColors.ControlText);
            styles[CellStyleEnum.NewRow] = Create(SystemColors.Info, SystemColors.GrayText);
        }

        public CellStyle this[CellStyleEnum style]
        {
            // Every CellStyleEnum value gets an entry in the constructor, so this lookup finds
            // each of them.
            get { return styles[style]; }
        }

        /// <summary>
        /// Returns a new style with no colour set, which repaints the grid when it changes.
        /// </summary>
        internal Style NewStyle()
        {
            Style style = new Style();
            style.Owner = owner;
            return style;
        }

        private CellStyle Create(Color backColor, Color foreColor)
        {
            Style style = NewStyle();
            style.BackColor = backColor;
            style.ForeColor = foreColor;
            return new CellStyle(style);
        }
    }
}
