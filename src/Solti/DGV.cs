using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solti
{
    public static class DGV
    {
        /// <summary>
        /// Colours the alternate rows; Color.Empty keeps the designer's colour.
        /// </summary>
        public static void ChangeColor(DataGridView grid, Color color)
        {
            if (!color.IsEmpty)
                grid.AlternatingRowsDefaultCellStyle.BackColor = color;
        }

        /// <summary>
        /// The value in that column of the selected row; null when no row is selected or when it
        /// is the grid's empty new row.
        /// </summary>
        public static object DGV_GetSelectedObject(DataGridView grid, int column)
        {
            if (grid.SelectedRows.Count == 0 || grid.SelectedRows[0].IsNewRow)
                return null;
            object value = grid.SelectedRows[0].Cells[column].Value;
            return value is DBNull ? null : value;
        }
    }
}
