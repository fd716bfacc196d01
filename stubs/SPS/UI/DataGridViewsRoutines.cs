// Stand-in for the maker's global DataGridViewsRoutines: shared grid colours and the custom column/cell types.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Static colour and sort helpers, plus DataGridView column and cell subclasses that paint their
/// own content. Each custom cell first lets the base paint everything except ContentForeground,
/// then draws its text or image through the shared DrawText, HorizontalFlags, TextColor and
/// Centered helpers. Each column installs its cell type as CellTemplate. The tree cell uses one
/// Layout for both painting and hit-testing (PartAt), so clicks land on what is drawn. Its Level is
/// derived from the chain of parent cells that AddChild sets. Clone copies the extra settings of
/// each cell, but the tree cell's clone keeps neither parent nor children.
/// </summary>
public static class DataGridViewsRoutines
{
    public static Color ErrorForeColor { get; } = Color.Red;

    public static Color ErrorSelectionForeColor { get; } = Color.LightPink;

    /// <summary>
    /// A new style on every call, with explicit normal colours.
    /// </summary>
    public static DataGridViewCellStyle RowsDefaultCellStyle
    {
        get
        {
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.ForeColor = SystemColors.ControlText;
            style.SelectionForeColor = SystemColors.HighlightText;
            return style;
        }
    }

    public static ListSortDirection ListSortDirectionFromSortOrder(SortOrder sortOrder)
    {
        return sortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
    }

    /// <summary>
    /// SortCompare handler: orders "Column_Detached" by the cells' bool Tag. (Mono never raises
    /// SortCompare.)
    /// </summary>
    public static void Column_Detached_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
    {
        if (e.Column.Name != "Column_Detached")
            return;
        DataGridView grid = (DataGridView)sender;
        bool detached1 = grid.Rows[e.RowIndex1].Cells[e.Column.Index].Tag as bool? ?? false;
        bool detached2 = grid.Rows[e.RowIndex2].Cells[e.Column.Index].Tag as bool? ?? false;
        e.SortResult = detached1.CompareTo(detached2);
        e.Handled = true;
    }

    private static void DrawText(Graphics graphics, string text, Font font, Rectangle bounds, Color color, TextFormatFlags flags)
    {
        TextRenderer.DrawText(graphics, text, font, bounds, color, flags | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
    }

    private static TextFormatFlags HorizontalFlags(DataGridViewContentAlignment alignment)
    {
        switch (alignment)
        {
            case DataGridViewContentAlignment.TopRight:
            case DataGridViewContentAlignment.MiddleRight:
            case DataGridViewContentAlignment.BottomRight:
                return TextFormatFlags.Right;
            case DataGridViewContentAlignment.TopCenter:
            case DataGridViewContentAlignment.MiddleCenter:
            case DataGridViewContentAlignment.BottomCenter:
                return TextFormatFlags.HorizontalCenter;
            default:
                return TextFormatFlags.Left;
        }
    }

    private static Color TextColor(DataGridViewElementStates cellState, DataGridViewCellStyle cellStyle)
    {
        return (cellState & DataGridViewElementStates.Selected) != 0 ? cellStyle.SelectionForeColor : cellStyle.ForeColor;
    }

    private static Rectangle Centered(Image image, Rectangle bounds)
    {
        return new Rectangle(bounds.X + (bounds.Width - image.Width) / 2, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
    }

    /// <summary>
    /// An image column whose header shows HeaderImage instead of text.
    /// </summary>
    public class DataGridViewImageColumn_WithHeaderImage : DataGridViewImageColumn
    {
        public DataGridViewImageColumn_WithHeaderImage()
        {
            HeaderCell = new DataGridViewColumnHeaderCell_WithImage();
        }

        public Image HeaderImage { get; set; }
    }

    /// <summary>
    /// A column header cell that paints its column's HeaderImage, centred.
    /// </summary>
    public class DataGridViewColumnHeaderCell_WithImage : DataGridViewColumnHeaderCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            DataGridViewImageColumn_WithHeaderImage column = OwningColumn as DataGridViewImageColumn_WithHeaderImage;
            if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0 && column != null && column.HeaderImage != null)
                graphics.DrawImage(column.HeaderImage, Centered(column.HeaderImage, cellBounds));
        }
    }

    /// <summary>
    /// A link column whose cells are DataGridViewLinkCell_ColorFix.
    /// </summary>
    public class DataGridViewLinkColumn_ColorFix : DataGridViewLinkColumn
    {
        public DataGridViewLinkColumn_ColorFix()
        {
            CellTemplate = new DataGridViewLinkCell_ColorFix();
        }
    }

    /// <summary>
    /// A link cell that stays readable when selected (drawn in the selection colour, underlined)
    /// and that can be turned into plain text: with LinkEnabled false it shows Style.ForeColor and
    /// raises no content click.
    /// </summary>
    public class DataGridViewLinkCell_ColorFix : DataGridViewLinkCell
    {
        private bool m_LinkEnabled = true;

        public bool LinkEnabled
        {
            get { return m_LinkEnabled; }
            set
            {
                m_LinkEnabled = value;
                if (DataGridView != null && RowIndex >= 0)
                    DataGridView.InvalidateCell(this);
            }
        }

        public override object Clone()
        {
            DataGridViewLinkCell_ColorFix clone = (DataGridViewLinkCell_ColorFix)base.Clone();
            clone.m_LinkEnabled = m_LinkEnabled;
            return clone;
        }

        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            return m_LinkEnabled ? base.GetContentBounds(graphics, cellStyle, rowIndex) : Rectangle.Empty;
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            // The base shows the hand cursor.
            if (m_LinkEnabled)
                base.OnMouseMove(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if ((paintParts & DataGridViewPaintParts.ContentForeground) == 0 || formattedValue == null)
                return;
            Rectangle bounds = new Rectangle(cellBounds.X + 2, cellBounds.Y, cellBounds.Width - 4, cellBounds.Height);
            TextFormatFlags flags = HorizontalFlags(cellStyle.Alignment) | TextFormatFlags.EndEllipsis;
            if (!m_LinkEnabled)
            {
                DrawText(graphics, formattedValue.ToString(), cellStyle.Font, bounds, TextColor(cellState, cellStyle), flags);
                return;
            }
            Color color = (cellState & DataGridViewElementStates.Selected) != 0 ? cellStyle.SelectionForeColor : LinkVisited && TrackVisitedState ? VisitedLinkColor : LinkColor;
            using (Font font = new Font(cellStyle.Font, cellStyle.Font.Style | FontStyle.Underline))
                DrawText(graphics, formattedValue.ToString(), font, bounds, color, flags);
        }
    }

    /// <summary>
    /// A text column whose cells are DataGridViewTextBoxCell_Tree.
    /// </summary>
    public class DataGridViewTextBoxColumn_Tree : DataGridViewTextBoxColumn
    {
        public DataGridViewTextBoxColumn_Tree()
        {
            CellTemplate = new DataGridViewTextBoxCell_Tree();
        }
    }

    /// <summary>
    /// A tree node cell: indented by its depth, with an optional check box and image before the
    /// text. Child rows are linked with AddChild and sit below their parent row. A click on the
    /// check box toggles Checked before the grid raises CellContentClick.
    /// </summary>
    public class DataGridViewTextBoxCell_Tree : DataGridViewTextBoxCell
    {
        public enum CellContentPart
        {
            None,
            Expander,
            CheckBox,
            Image,
            Text
        }

        private const int IndentWidth = 16;
        private const int CheckBoxSize = 13;
        private const int ImageSize = 16;
        private const int Gap = 3;

        private DataGridViewTextBoxCell_Tree m_Parent;
        private readonly List<DataGridViewRow> m_Children = new List<DataGridViewRow>();
        private bool m_ShowCheckBox;
        private bool m_Checked;
        private bool m_ShowImage;
        private Image m_Image;
        private bool m_Link;

        public bool ShowCheckBox
        {
            get { return m_ShowCheckBox; }
            set { m_ShowCheckBox = value; Invalidate(); }
        }

        public bool Checked
        {
            get { return m_Checked; }
            set { m_Checked = value; Invalidate(); }
        }

        public bool ShowImage
        {
            get { return m_ShowImage; }
            set { m_ShowImage = value; Invalidate(); }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the text as a link.
        /// </summary>
        public bool Link
        {
            get { return m_Link; }
            set { m_Link = value; Invalidate(); }
        }

        private int Level
        {
            get { return m_Parent == null ? 0 : m_Parent.Level + 1; }
        }

        /// <summary>
        /// Makes the row's cell in this column a child of this cell (indented one level deeper).
        /// </summary>
        public void AddChild(DataGridViewRow row)
        {
            DataGridViewTextBoxCell_Tree child = (DataGridViewTextBoxCell_Tree)row.Cells[ColumnIndex];
            child.m_Parent = this;
            m_Children.Add(row);
            if (DataGridView != null)
                DataGridView.InvalidateColumn(ColumnIndex);
        }

        /// <summary>
        /// Gives all descendants this cell's Checked value.
        /// </summary>
        public void CheckChildren()
        {
            foreach (DataGridViewRow row in m_Children)
            {
                DataGridViewTextBoxCell_Tree child = (DataGridViewTextBoxCell_Tree)row.Cells[ColumnIndex];
                child.Checked = m_Checked;
                child.CheckChildren();
            }
        }

        /// <summary>
        /// The part of this cell under a point in screen coordinates.
        /// </summary>
        public CellContentPart GetCellContentPart(Point screenPoint)
        {
            if (DataGridView == null || RowIndex < 0)
                return CellContentPart.None;
            Point point = DataGridView.PointToClient(screenPoint);
            Rectangle display = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
            if (!display.Contains(point))
                return CellContentPart.None;
            return PartAt(new Point(point.X - display.X, point.Y - display.Y), display.Size);
        }

        public override object Clone()
        {
            DataGridViewTextBoxCell_Tree clone = (DataGridViewTextBoxCell_Tree)base.Clone();
            clone.m_ShowCheckBox = m_ShowCheckBox;
            clone.m_Checked = m_Checked;
            clone.m_ShowImage = m_ShowImage;
            clone.m_Image = m_Image;
            clone.m_Link = m_Link;
            return clone;
        }

        /// <summary>
        /// The whole cell is content, so every click raises CellContentClick.
        /// </summary>
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            if (DataGridView == null || rowIndex < 0 || ColumnIndex < 0)
                return Rectangle.Empty;
            return new Rectangle(0, 0, DataGridView.Columns[ColumnIndex].Width, DataGridView.Rows[rowIndex].Height);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0
                && PartAt(e.Location, DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Size) == CellContentPart.CheckBox)
                Checked = !Checked;
            base.OnMouseClick(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if ((paintParts & DataGridViewPaintParts.ContentForeground) == 0)
                return;
            Rectangle checkBox, image, text;
            Layout(cellBounds.Size, cellStyle.Font, out checkBox, out image, out text);
            checkBox.Offset(cellBounds.Location);
            image.Offset(cellBounds.Location);
            text.Offset(cellBounds.Location);
            if (m_ShowCheckBox)
                ControlPaint.DrawCheckBox(graphics, checkBox, ButtonState.Flat | (m_Checked ? ButtonState.Checked : ButtonState.Normal));
            if (m_ShowImage && m_Image != null)
                graphics.DrawImage(m_Image, image);
            if (formattedValue == null)
                return;
            text.Width = cellBounds.Right - text.X;
            Color color = (cellState & DataGridViewElementStates.Selected) != 0 ? cellStyle.SelectionForeColor : m_Link ? Color.Blue : cellStyle.ForeColor;
            using (Font font = new Font(cellStyle.Font, m_Link ? cellStyle.Font.Style | FontStyle.Underline : cellStyle.Font.Style))
                DrawText(graphics, formattedValue.ToString(), font, text, color, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        private CellContentPart PartAt(Point point, Size cellSize)
        {
            Rectangle checkBox, image, text;
            Layout(cellSize, InheritedStyle.Font, out checkBox, out image, out text);
            if (m_ShowCheckBox && checkBox.Contains(point))
                return CellContentPart.CheckBox;
            if (m_ShowImage && image.Contains(point))
                return CellContentPart.Image;
            if (text.Contains(point))
                return CellContentPart.Text;
            return CellContentPart.None;
        }

        /// <summary>
        /// Positions of the parts inside a cell of the given size: indent, check box, image, text.
        /// The text rectangle is as wide as the text.
        /// </summary>
        private void Layout(Size cellSize, Font font, out Rectangle checkBox, out Rectangle image, out Rectangle text)
        {
            int x = 2 + Level * IndentWidth;
            checkBox = new Rectangle(x, (cellSize.Height - CheckBoxSize) / 2, CheckBoxSize, CheckBoxSize);
            if (m_ShowCheckBox)
                x += CheckBoxSize + Gap;
            image = new Rectangle(x, (cellSize.Height - ImageSize) / 2, ImageSize, ImageSize);
            if (m_ShowImage)
                x += ImageSize + Gap;
            object value = Value;
            int width = value == null ? 0 : TextRenderer.MeasureText(value.ToString(), font, Size.Empty, TextFormatFlags.NoPrefix).Width;
            text = new Rectangle(x, 0, width, cellSize.Height);
        }

        private void Invalidate()
        {
            if (DataGridView != null && RowIndex >= 0)
                DataGridView.InvalidateCell(this);
        }
    }

    /// <summary>
    /// A button column whose buttons show the column's Image when UseColumnImageForCells is set.
    /// </summary>
    public class DataGridViewButtonColumn_WithImage : DataGridViewButtonColumn
    {
        public DataGridViewButtonColumn_WithImage()
        {
            CellTemplate = new DataGridViewButtonCell_WithImage();
        }

        public Image Image { get; set; }

        public bool UseColumnImageForCells { get; set; }
    }

    public class DataGridViewButtonCell_WithImage : DataGridViewButtonCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            DataGridViewButtonColumn_WithImage column = OwningColumn as DataGridViewButtonColumn_WithImage;
            if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0 && column != null && column.UseColumnImageForCells && column.Image != null)
                graphics.DrawImage(column.Image, Centered(column.Image, cellBounds));
        }
    }

    /// <summary>
    /// A text column that shortens long paths in the middle ("/home/…/file.txt").
    /// </summary>
    public class DataGridViewTextBoxColumn_FileEllipsis : DataGridViewTextBoxColumn
    {
        public DataGridViewTextBoxColumn_FileEllipsis()
        {
            CellTemplate = new DataGridViewTextBoxCell_FileEllipsis();
        }
    }

    public class DataGridViewTextBoxCell_FileEllipsis : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0 && formattedValue != null && !IsInEditMode)
                DrawText(graphics, formattedValue.ToString(), cellStyle.Font, new Rectangle(cellBounds.X + 2, cellBounds.Y, cellBounds.Width - 4, cellBounds.Height), TextColor(cellState, cellStyle), HorizontalFlags(cellStyle.Alignment) | TextFormatFlags.PathEllipsis);
        }
    }

    /// <summary>
    /// A text column holding byte counts: it shows them readably ("12.3 KB") and keeps the raw
    /// value for sorting; a negative count (-1 = unknown) shows as nothing, other text as it is.
    /// </summary>
    public class DataGridViewTextBoxColumn_FileSize : DataGridViewTextBoxColumn
    {
        public DataGridViewTextBoxColumn_FileSize()
        {
            CellTemplate = new DataGridViewTextBoxCell_FileSize();
        }
    }

    public class DataGridViewTextBoxCell_FileSize : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            if ((paintParts & DataGridViewPaintParts.ContentForeground) == 0 || value == null)
                return;
            long bytes;
            string text = value.ToString();
            if (long.TryParse(text, out bytes))
                text = bytes >= 0 ? ByteConverter.Convert((ulong)bytes, ByteConverter.Target.Shlwapi) : "";
            DrawText(graphics, text, cellStyle.Font, new Rectangle(cellBounds.X + 2, cellBounds.Y, cellBounds.Width - 4, cellBounds.Height), TextColor(cellState, cellStyle), HorizontalFlags(cellStyle.Alignment) | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// A plain editable text column for output file names.
    /// </summary>
    public class DataGridViewTextBoxColumn_FileNameEdit : DataGridViewTextBoxColumn
    {
    }
}
