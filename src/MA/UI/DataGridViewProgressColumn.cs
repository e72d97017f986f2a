using System;
using System.Drawing;
using System.Windows.Forms;

namespace MA.UI
{
    /// <summary>
    /// A log column that draws its float value as a progress bar: 0 to 1 is the share sent;
    /// ErrorColorCodes' negative values fill the cell in their error colour; Null draws nothing.
    /// </summary>
    class DataGridViewProgressColumn : DataGridViewColumn
    {
        public DataGridViewProgressColumn()
            : base(new DataGridViewProgressCell())
        {
        }
    }

    class DataGridViewProgressCell : DataGridViewTextBoxCell
    {
        public override Type ValueType
        {
            get { return typeof(float); }
        }

        private static Color GetErrorColor(float value)
        {
            if (value == ErrorColorCodes.Warning)
                return Color.Gold;
            if (value == ErrorColorCodes.ErrorNonFatal)
                return Color.Red;
            // Any other error code falls back to purple.
            return Color.Purple;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The base paints background, border and selection, but gets an empty formatted value
            // and no content foreground, so the float is never drawn as text.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, "", errorText, cellStyle, advancedBorderStyle,
                paintParts & ~DataGridViewPaintParts.ContentForeground);
            // Any value that is not a float, null or DBNull included, is treated as
            // ErrorColorCodes.Null and leaves the cell blank.
            float progress = value is float ? (float)value : ErrorColorCodes.Null;
            if (progress == ErrorColorCodes.Null)
                return;
            // Inset inside the cell; e.g. a 100x22 cell gives a bar of 95x15 at offset 2,3.
            Rectangle bar = new Rectangle(cellBounds.X + 2, cellBounds.Y + 3, cellBounds.Width - 5, cellBounds.Height - 7);
            // Every value under Undefined is an error code and fills the whole bar in its colour.
            if (progress < ErrorColorCodes.Undefined)
            {
                using (Brush brush = new SolidBrush(GetErrorColor(progress)))
                    graphics.FillRectangle(brush, bar);
                return;
            }
            graphics.DrawRectangle(Pens.Gray, bar);
            // Progress above 1 is capped to a full bar; e.g. 0.5 on a 95-wide bar fills (95-1)*0.5
            // = 47 pixels.
            graphics.FillRectangle(Brushes.LimeGreen, bar.X + 1, bar.Y + 1, (int)((bar.Width - 1) * Math.Min(progress, 1f)), bar.Height - 1);
        }
    }
}
