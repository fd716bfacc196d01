/*
 * Adds a leftmost image column to the AddSign results grid that marks each file as detached or
 * attached. LoadTask fills one row's cell from its task, and LoadTasks sets up the column before
 * handing over to the base loader. LoadTask finds the cell by the name "Column_Detached", so that
 * column must already be in the grid when rows are filled.
 */
using System;
using static DataGridViewsRoutines;
using System.Security.Cryptography.Pkcs;

namespace LordeNix.Wizard
{
    class AddSign_Results : Base_Results<FileData_AddSign>
    {
        private DataGridViewImageColumn_WithHeaderImage Column_Detached = new DataGridViewImageColumn_WithHeaderImage();

        /// <summary>
        /// The `as` cast gives null for any task that is not a FileData_AddSign, so a task of the
        /// wrong type throws the same ArgumentNullException as a null row.
        /// </summary>
        protected override void LoadTask(FileData Task, System.Windows.Forms.DataGridViewRow Row)
        {
            FileData_AddSign data = Task as FileData_AddSign;

            if ((data == null) ||
                (Row == null))
                throw new ArgumentNullException("task == null || Row == null");

            // A detached task shows the empty icon, and an attached task shows the paper clip that
            // also appears in the column header.
            if (data.Detached)
            {
                Row.Cells["Column_Detached"].Value = LordeNix.Properties.Resources.EmptyIcon;
                Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Detached_ToolTipText;
            }
            else
            {
                Row.Cells["Column_Detached"].Value = LordeNix.Properties.Resources.sc_PapaerClip;
                Row.Cells["Column_Detached"].ToolTipText = Properties.Resources.Verify_Files_Attached_ToolTipText;
            }
            // The Tag keeps the raw Detached flag, so the cell carries the state apart from
            // whichever image it shows.
            Row.Cells["Column_Detached"].Tag = data.Detached;
        }

        protected override void LoadTasks()
        {
            Column_Detached.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            Column_Detached.HeaderImage = global::LordeNix.Properties.Resources.sc_PapaerClip;
            Column_Detached.Image = global::LordeNix.Properties.Resources.EmptyIcon;
            Column_Detached.MinimumWidth = 25;
            Column_Detached.Name = "Column_Detached";
            Column_Detached.ReadOnly = true;
            Column_Detached.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Column_Detached.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            Column_Detached.ToolTipText = global::LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
            Column_Detached.Width = 25;
            // The column is inserted at index 0 so that it is leftmost. It is added before
            // base.LoadTasks so that rows loaded there can find the named cell.
            dataGridView.Columns.Insert(0, Column_Detached);

            base.LoadTasks();
        }
    }
}
