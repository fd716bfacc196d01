// Stand-in for the maker's SPS.UI.WinForms.CertificateStore.CertificatesGrid (certificate list control).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SPS.UI.WinForms.CertificateStore
{
    /// <summary>
    /// A grid of certificates, one row each; the row's Tag holds the very certificate object that
    /// was added.
    /// </summary>
    public class CertificatesGrid : UserControl
    {
        public DataGridView dataGridView;
        private Func<X509Certificate2, bool> m_Filter;

        public CertificatesGrid()
        {
            dataGridView = new DataGridView();
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            AddColumn("Column_Subject", "Issued to", 35);
            AddColumn("Column_Issuer", "Issued by", 35);
            AddColumn("Column_ValidTo", "Valid to", 15).ValueType = typeof(DateTime);
            AddColumn("Column_SerialNumber", "Serial number", 25).Visible = false;
            AddColumn("Column_Thumbprint", "Thumbprint", 30).Visible = false;
            dataGridView.Columns["Column_ValidTo"].DefaultCellStyle.Format = "d";
            Controls.Add(dataGridView);
        }

        public X509Certificate2Collection Certificates
        {
            get
            {
                X509Certificate2Collection result = new X509Certificate2Collection();
                foreach (DataGridViewRow row in dataGridView.Rows)
                    result.Add((X509Certificate2)row.Tag);
                return result;
            }
            set
            {
                RemoveAllRows();
                if (value != null)
                    foreach (X509Certificate2 certificate in value)
                        AddCertificate(certificate);
            }
        }

        /// <summary>
        /// Rows whose certificate it rejects are hidden; null shows all.
        /// </summary>
        public Func<X509Certificate2, bool> Filter
        {
            get { return m_Filter; }
            set
            {
                m_Filter = value;
                foreach (DataGridViewRow row in dataGridView.Rows)
                    row.Visible = Accepts((X509Certificate2)row.Tag);
            }
        }

        public bool MultiSelect
        {
            get { return dataGridView.MultiSelect; }
            set { dataGridView.MultiSelect = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return dataGridView.ScrollBars; }
            set { dataGridView.ScrollBars = value; }
        }

        public bool ShowSerialNumber
        {
            get { return dataGridView.Columns["Column_SerialNumber"].Visible; }
            set { dataGridView.Columns["Column_SerialNumber"].Visible = value; }
        }

        public bool ShowThumbprint
        {
            get { return dataGridView.Columns["Column_Thumbprint"].Visible; }
            set { dataGridView.Columns["Column_Thumbprint"].Visible = value; }
        }

        public Color DataGridView_BackgroundColor
        {
            get { return dataGridView.BackgroundColor; }
            set { dataGridView.BackgroundColor = value; }
        }

        public Color DataGridView_DefaultCellStyle_BackColor
        {
            get { return dataGridView.DefaultCellStyle.BackColor; }
            set { dataGridView.DefaultCellStyle.BackColor = value; }
        }

        /// <summary>
        /// The selected rows in grid order.
        /// Setting it selects exactly the given rows.
        /// </summary>
        public List<DataGridViewRow> SelectedRows
        {
            get
            {
                List<DataGridViewRow> result = new List<DataGridViewRow>();
                foreach (DataGridViewRow row in dataGridView.Rows)
                    if (row.Selected)
                        result.Add(row);
                return result;
            }
            set
            {
                dataGridView.ClearSelection();
                foreach (DataGridViewRow row in value)
                    if (row != null)
                        row.Selected = true;
            }
        }

        /// <summary>
        /// Adds a row for the certificate and returns its index in dataGridView.Rows.
        /// </summary>
        public int AddCertificate(X509Certificate2 certificate)
        {
            // The Tag is set before the row is added: Mono selects the first row while adding it,
            // and SelectionChanged handlers read the certificates.
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(dataGridView,
                certificate.GetNameInfo(X509NameType.SimpleName, false),
                certificate.GetNameInfo(X509NameType.SimpleName, true),
                certificate.NotAfter,
                certificate.SerialNumber,
                certificate.Thumbprint);
            row.Tag = certificate;
            int index = dataGridView.Rows.Add(row);
            row = dataGridView.Rows[index];
            row.Cells["Column_Subject"].ToolTipText = certificate.Subject;
            row.Cells["Column_Issuer"].ToolTipText = certificate.Issuer;
            row.Visible = Accepts(certificate);
            return index;
        }

        /// <summary>
        /// The row showing the same certificate (equal thumbprint), or null.
        /// </summary>
        public DataGridViewRow GetRowByCertificate(X509Certificate2 certificate)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
                if (((X509Certificate2)row.Tag).Thumbprint == certificate.Thumbprint)
                    return row;
            return null;
        }

        public X509Certificate2 GetCertificate(DataGridViewRow row)
        {
            return (X509Certificate2)row.Tag;
        }

        public void SelectRow(int rowIndex)
        {
            SelectRow(dataGridView.Rows[rowIndex]);
        }

        /// <summary>
        /// Makes the row the only selected one and scrolls it into view.
        /// </summary>
        public void SelectRow(DataGridViewRow row)
        {
            dataGridView.CurrentCell = row.Cells["Column_Subject"];
            dataGridView.ClearSelection();
            row.Selected = true;
        }

        /// <summary>
        /// Sorts again by the current sort column, or by subject when there is none.
        /// </summary>
        public void Sort()
        {
            if (dataGridView.SortedColumn == null)
                Sort("Column_Subject", ListSortDirection.Ascending);
            else
                dataGridView.Sort(dataGridView.SortedColumn, dataGridView.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }

        public void Sort(string columnName, ListSortDirection direction)
        {
            dataGridView.Sort(dataGridView.Columns[columnName], direction);
        }

        public void RemoveSelectedRows()
        {
            foreach (DataGridViewRow row in SelectedRows)
                dataGridView.Rows.Remove(row);
        }

        public void RemoveAllRows()
        {
            dataGridView.Rows.Clear();
        }

        private DataGridViewColumn AddColumn(string name, string headerText, float fillWeight)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.Name = name;
            column.HeaderText = headerText;
            column.FillWeight = fillWeight;
            column.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridView.Columns.Add(column);
            return column;
        }

        private bool Accepts(X509Certificate2 certificate)
        {
            return m_Filter == null || m_Filter(certificate);
        }
    }
}
