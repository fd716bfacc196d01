/*
 * Shows each task's input file as a grid tree with its signatures, inner signatures and
 * timestamps, and lets the user find certificates, verify them and tick signatures. On leaving the
 * page it hands the ticked signatures to the tasks. LoadTasks appends rows depth-first, each
 * tagged with its task or its Signature, so a signature row's task is the nearest task row above
 * it. Per-signature results live in each task's SignaturesStatus dictionary. The Get methods
 * compute and store them, and the Set methods draw them into the grid and refresh the info box.
 * CanGoNextPage rebuilds every task's CheckedSignatures from the ticks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using SPS.Crypto;
using SPS.UI.WinForms.CertificateStore;
using Signature = SPS.Crypto.CMS.Signature;
using TimeStamp = SPS.Crypto.CMS.TimeStamp;

namespace LordeNix.Wizard
  {
    /// <summary>
    /// Wizard page that works on Context.Tasks, each cast to FileData_DeleteSign. The grid's row
    /// order is the only link between a signature row and the task it belongs to.
    /// </summary>
    public class DeleteSign_Signs : DeleteSignDesignerHelper
    {
      public DeleteSign_Signs()
      {
        InitializeComponent();

        // The tooltip explains the "always check certificates" option. It is created locally and
        // attached only to checkBox_Check.
        ToolTip ToolTip = new ToolTip();
        ToolTip.AutoPopDelay = 4000;
        ToolTip.InitialDelay = 1000;
        ToolTip.ReshowDelay = 500;
        ToolTip.ShowAlways = true;
        ToolTip.SetToolTip( checkBox_Check, Properties.Resources.Text_AlwaysCheckCertificatesToolTip );
        // The single-row check button is hidden here. The checkbox is widened from the designer's
        // 200 to 395, so starting at x = 5 it ends at 400, just short of button_CheckAll at x =
        // 405, and takes over the freed space.
        button_Check.Visible = false;
        checkBox_Check.Width = 395;
      }

      /// <summary>
      /// Back is disabled and both Next and Finish are enabled. The grid is then filled under a
      /// wait cursor, because LoadTasks may search certificate stores and verify signatures for
      /// every row.
      /// </summary>
      public override void Activate()
        {
        Context.Wizard.PrevButton.Enabled = false;
        Context.Wizard.NextButton.Enabled = true;
        Context.Wizard.FinishButton.Enabled = true;

        using( new MouseRoutines.WaitCursor() )
          {
          LoadTasks();
          }
        }


      /// <summary>
      /// Saves the certificate-check option, then rebuilds each task's CheckedSignatures from the
      /// tree checkboxes. It returns false, with an error box, when no signature is ticked.
      /// </summary>
      public override bool CanGoNextPage()
        {
        FileData_DeleteSign.CheckCertificates = checkBox_Check.Checked;

        // Every list is cleared first, so a signature unticked since an earlier visit does not
        // stay selected for deletion.
        foreach( FileData_DeleteSign Task in Context.Tasks )
          {
          Task.CheckedSignatures.Clear();
          }

        bool SignsChecked = false;

        foreach( DataGridViewRow Row in dataGridView.Rows )
          {
          Signature Signature = Row.Tag as Signature;
          if( Signature != null )
            {
            // Timestamp rows never show a checkbox (see SetColumn_FileSign), so they are never
            // collected, whatever their Checked value holds.
            if( Signature is TimeStamp )
              {
              continue;
              }

            DataGridViewsRoutines.DataGridViewTextBoxCell_Tree cell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
            if( cell.Checked )
              {
              // The ticked signature goes to the nearest task row above it, which relies on the
              // depth-first row order built by LoadTasks.
              FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
              Task.CheckedSignatures.Add( Signature );
              SignsChecked = true;
              }
            }
          }

        if( SignsChecked == false )
          {
          MessageBox.Show( string.Format( Properties.Resources.DeleteSign_Signs_NoSigns ), Properties.Resources.Text_Error, MessageBoxButtons.OK, MessageBoxIcon.Error );
          return false;
          }

        return true;
        }


      /// <summary>
      /// Keeps the option value but always refuses to go back. This matches the Previous button
      /// being disabled in Activate.
      /// </summary>
      public override bool CanGoPreviousPage()
        {
        FileData_DeleteSign.CheckCertificates = checkBox_Check.Checked;
        return false;
        }


      /// <summary>
      /// Appends one row per task, tagged with the task itself. For tasks whose Result is OK, it
      /// appends one row per signature under it, recursing into inner signatures through
      /// LoadSignature. Rows are only appended and the grid is not cleared here.
      /// </summary>
      private void LoadTasks()
      {
        // The static CheckCertificates value set on earlier page visits decides whether
        // certificates are validated while rows load.
        checkBox_Check.Checked = FileData_DeleteSign.CheckCertificates;
        // Enabled again only once a task in OK state has added its signature rows. If no task is
        // OK, the button stays disabled, since there is nothing to check.
        button_CheckAll.Enabled = false;

        dataGridView.SuspendLayout();
        foreach( FileData_DeleteSign Task in Context.Tasks )
          {
          int Index = dataGridView.Rows.Add();
          DataGridViewRow Row = dataGridView.Rows[ Index ];

          Row.Tag = Task;
          // Detached files get the empty icon and attached ones the paper clip, together with the
          // matching tooltip.
          Row.Cells[ "Column_Detached" ].Value = Task.Detached ? Properties.Resources.EmptyIcon : Properties.Resources.sc_PapaerClip;
          Row.Cells[ "Column_Detached" ].ToolTipText = Task.Detached ? Properties.Resources.Verify_Files_Detached_ToolTipText : Properties.Resources.Verify_Files_Attached_ToolTipText;
          Row.Cells[ "Column_CertificateStatus" ].Value = "";
          Row.Cells[ "Column_CertificateStatus" ].ToolTipText = "";

          DataGridViewsRoutines.DataGridViewLinkCell_ColorFix SignStatusCell = Row.Cells[ "Column_SignStatus" ] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
          // On a task row the sign-status cell is never a link. It reads "absent" only when the
          // file has no signatures, and is blank otherwise.
          SignStatusCell.LinkEnabled = false;
          if( Task.Signatures.Count == 0 )
            {
            SignStatusCell.Value = Properties.Resources.Text_Absent;
            SignStatusCell.ToolTipText = Properties.Resources.Text_NoSignsInFile;
            }
          else
            {
            SignStatusCell.Value = "";
            SignStatusCell.ToolTipText = "";
            }

          SetColumn_FileSign( Row );

          // Tasks in None, Abort or Error state show only their file row. Their reason is shown by
          // ShowInfo from Result.Message.
          switch ( Task.Result.State )
            {
            case ProceedState.None:
            case ProceedState.Abort:
            case ProceedState.Error:
              {
              break;
              }
            case ProceedState.OK:
              {
              DataGridViewsRoutines.DataGridViewTextBoxCell_Tree FileSignCell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
              // Each signature row is added and tagged before LoadSignature runs, because
              // LoadSignature locates the task by scanning upward from that row. LoadSignature
              // appends the inner-signature rows before the next sibling, which keeps the order
              // depth-first.
              foreach( Signature Signature in Task.Signatures )
                {
                int i = dataGridView.Rows.Add();
                DataGridViewRow r = dataGridView.Rows[ i ];

                r.Tag = Signature;

                LoadSignature( r );

                FileSignCell.AddChild( r );
                }
              button_CheckAll.Enabled = true;
              break;
              }
            default:
              {
              // Any other ProceedState value stops loading with NotSupportedException.
              throw new NotSupportedException( Properties.Resources.NotSupportedProceedState );
              }
            }
          }
        dataGridView.ResumeLayout();
        }


      /// <summary>
      /// Fills one signature row and then recursively appends rows for its inner signatures. It
      /// throws when the row's Tag is not a Signature, or when the task has no SignaturesStatus
      /// entry for it. A certificate already stored in the status is kept as it is; otherwise one
      /// is looked up and the certificate status is reset.
      /// </summary>
      private void LoadSignature( System.Windows.Forms.DataGridViewRow Row )
        {
        Signature Signature = Row.Tag as Signature;
        if( Signature == null )
          {
          throw new Exception(
            "LoadSignature(): signature == null" );
          }
        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
          {
          throw new Exception(
            "LoadSignature(): Can not find SignatureStatus for signature" );
          }

        TimeStamp TimeStamp = Signature as TimeStamp;

        if( SignatureStatus.Certificate == null )
          {
          if( TimeStamp == null )
            {
            // A plain signature or countersignature is matched by issuer and serial number against
            // the task's certificates, with the AddressBook and My stores also passed to the
            // search.
            SignatureStatus.Certificate = CryptoRoutines.FindCertificate( Signature.IssuerSerial, Task.Certificates,
              StoreName.AddressBook, StoreName.My );
            }
          else
            {
            if( TimeStamp.TSACertificate == null )
              {
              // A copy of the task's certificates is made, so adding the timestamp's own
              // certificates does not change Task.Certificates for later lookups.
              X509Certificate2Collection Certificates = new X509Certificate2Collection( Task.Certificates );
              if( TimeStamp.Certificates != null )
                {
                Certificates.AddRange( TimeStamp.Certificates );
                }
              SignatureStatus.Certificate = CryptoRoutines.FindCertificate( Signature.IssuerSerial, Certificates,
                StoreName.AddressBook, StoreName.My );
              }
            else
              {
              // A TSA certificate embedded in the timestamp is used directly, but only if its
              // issuer and serial match the timestamp's signer. A mismatch throws instead of
              // showing a wrong certificate.
              if( CryptoRoutines.CompareIssuerSerials( TimeStamp.TSACertificate, Signature.IssuerSerial ) == false )
                {
                throw new Exception(
                  "LoadSignature(): CompareIssuerSerials( timestamp.Certificate, signature.IssuerSerial ) == false" );
                }

              SignatureStatus.Certificate = TimeStamp.TSACertificate;
              }
            }

          // A freshly found certificate is not yet validated, so its status starts at None with an
          // empty message.
          SignatureStatus.CertificateStatus = CryptoRoutines.Status.None;
          SignatureStatus.CertificateErrorMessage = "";
          }

        // Signature rows never show the attachment icon; only task rows use that column.
        Row.Cells[ "Column_Detached" ].Value = Properties.Resources.EmptyIcon;
        Row.Cells[ "Column_Detached" ].ToolTipText = "";
        SetColumn_FileSign( Row );

        // With the option ticked the certificate is validated now. Otherwise only its current
        // status is drawn, leaving a "check" link for the user.
        if( checkBox_Check.Checked )
          {
          GetCertificateStatus( Row );
          }
        else
          {
          SetCertificateStatus( Row );
          }

        // The signature itself is verified at once whenever a certificate is known. Without one,
        // GetSignStatus only draws a dash.
        GetSignStatus( Row );

        DataGridViewsRoutines.DataGridViewTextBoxCell_Tree InnerFileSignCell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
        foreach( Signature InnerSignature in Signature.InnerSignatures )
          {
          int idx = dataGridView.Rows.Add();
          DataGridViewRow r = dataGridView.Rows[ idx ];

          r.Tag = InnerSignature;
          LoadSignature( r );
          InnerFileSignCell.AddChild( r );
          }
        }


      /// <summary>
      /// Sets the tree cell's text, icon, tooltip, link flag and checkbox for a task row or a
      /// signature row. It throws on a null row, a non-tree cell, an unknown Tag type, a missing
      /// status entry, or a Kind that disagrees with the object's type.
      /// </summary>
      private void SetColumn_FileSign( System.Windows.Forms.DataGridViewRow Row )
        {
        if( Row == null )
          {
          throw new ArgumentNullException(
            "SetColumn_FileSign(): Row == null" );
          }

        DataGridViewsRoutines.DataGridViewTextBoxCell_Tree Cell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
        if( Cell == null )
          {
          throw new Exception(
            "SetColumn_FileSign(): cell == null" );
          }

        // A Tag that is a task takes the else branch at the end. Any other Tag must be a
        // Signature.
        FileData_DeleteSign Task = Row.Tag as FileData_DeleteSign;
        if( Task == null )
          {
          Signature Signature = Row.Tag as Signature;
          if( Signature == null )
            {
            throw new Exception(
              "SetColumn_FileSign(): task == null && signature == null" );
            }

          Task = FindTaskForSignatureRow( Row );
          CryptoRoutines.SignatureStatus SignatureStatus;
          if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
            {
            throw new Exception(
              "SetColumn_FileSign(): Can not find SignatureStatus for signature" );
            }

          TimeStamp TimeStamp = Signature as TimeStamp;

          // A Kind with no bits above the lowest eight (for example 0x00000001) is taken as a
          // plain signature. Otherwise the TimeStamp flag is tested before CounterSignature, so a
          // Kind holding both is shown as a timestamp.
          if( ( Signature.Kind & 0xFFFFFF00 ) == 0 )
            {
            //  Signature
            if( TimeStamp != null )
              {
              throw new Exception(
                "SetColumn_FileSign(): signature.Kind is Signarure but timestamp != null" );
              }

            Cell.ShowCheckBox = true;
            // The tick comes from IsCheckedSignature, so signatures already in any task's
            // CheckedSignatures reappear ticked.
            Cell.Checked = IsCheckedSignature( Signature );
            // The name is a link only when a certificate is known, because the click handler needs
            // it to open the certificate details.
            Cell.Link = SignatureStatus.Certificate != null;
            Cell.ShowImage = true;
            Cell.Image = Properties.Resources.Signature;
            // With a certificate, the cell shows its subject CN; without one, it shows the quoted
            // issuer name followed by the serial number.
            Cell.Value = SignatureStatus.Certificate == null ? string.Format( "\"{0}\" - {1}", Signature.IssuerSerial.IssuerName, Signature.IssuerSerial.SerialNumber ) : Helper.GetNameComponent( SignatureStatus.Certificate.Subject, "CN" );
            Cell.ToolTipText = string.Format( Properties.Resources.Text_Sign2, Cell.Value );
            }
          else if( ( Signature.Kind & CMS.TypeSignatureKind.TimeStamp ) == CMS.TypeSignatureKind.TimeStamp )
            {
            //  TimeStamp
            if( TimeStamp == null )
              {
              throw new Exception(
                "SetColumn_FileSign(): signature.Kind is TimeStamp but timestamp == null" );
              }

            Cell.ShowCheckBox = false;
            // A timestamp is always a link, since a click opens the timestamp's own information
            // even when no certificate was found.
            Cell.Link = true;
            Cell.ShowImage = true;
            // The time is formatted as dd.MM.yyyy HH:mm:ss, followed by either the quoted issuer
            // and serial or the quoted subject CN.
            Cell.Value = SignatureStatus.Certificate == null ? string.Format( "{0} - \"{1}\" - {2}", TimeStamp.Time.ToString( "dd.MM.yyyy HH:mm:ss" ), Signature.IssuerSerial.IssuerName, Signature.IssuerSerial.SerialNumber ) : string.Format( "{0} - \"{1}\"", TimeStamp.Time.ToString( "dd.MM.yyyy HH:mm:ss" ), Helper.GetNameComponent( SignatureStatus.Certificate.Subject, "CN" ) );

            // The subtype is chosen by the first full flag match, tested as File, then Signature,
            // then CAdES. A timestamp matching none of them throws.
            if( ( Signature.Kind & ( CMS.TypeSignatureKind.File | CMS.TypeSignatureKind.TimeStamp ) ) == ( CMS.TypeSignatureKind.File | CMS.TypeSignatureKind.TimeStamp ) )
              {
              Cell.Image = Properties.Resources.MessageTimeStamp;
              Cell.ToolTipText = string.Format( Properties.Resources.Text_MessageTimeStamp, Cell.Value );
              }
            else if( ( Signature.Kind & ( CMS.TypeSignatureKind.Signature | CMS.TypeSignatureKind.TimeStamp ) ) == ( CMS.TypeSignatureKind.Signature | CMS.TypeSignatureKind.TimeStamp ) )
              {
              Cell.Image = Properties.Resources.SignatureTimeStamp;
              Cell.ToolTipText = string.Format( Properties.Resources.Text_SignatureTimeStamp, Cell.Value );
              }
            else if( ( Signature.Kind & ( CMS.TypeSignatureKind.CAdES | CMS.TypeSignatureKind.TimeStamp ) ) == ( CMS.TypeSignatureKind.CAdES | CMS.TypeSignatureKind.TimeStamp ) )
              {
              Cell.Image = Properties.Resources.CAdESTimeStamp;
              Cell.ToolTipText = string.Format( Properties.Resources.Text_CAdESTimeStamp, Cell.Value );
              }
            else
              {
              throw new NotSupportedException(
                "SetColumn_FileSign(): Not supported signature.Kind" );
              }
            }
          else if( ( Signature.Kind & CMS.TypeSignatureKind.CounterSignature ) == CMS.TypeSignatureKind.CounterSignature )
            {
            //  CounterSignature
            if( TimeStamp != null )
              {
              throw new Exception(
                "SetColumn_FileSign(): signature.Kind is CounterSignarure but timestamp != null" );
              }

            // Countersignatures are tickable like plain signatures and differ only in icon and
            // tooltip text.
            Cell.ShowCheckBox = true;
            Cell.Checked = IsCheckedSignature( Signature );
            Cell.Link = SignatureStatus.Certificate != null;
            Cell.ShowImage = true;
            Cell.Image = Properties.Resources.CounterSignature;
            Cell.Value = SignatureStatus.Certificate == null ? string.Format( "\"{0}\" - {1}", Signature.IssuerSerial.IssuerName, Signature.IssuerSerial.SerialNumber ) : Helper.GetNameComponent( SignatureStatus.Certificate.Subject, "CN" );
            Cell.ToolTipText = string.Format( Properties.Resources.Text_CounterSignature, Cell.Value );
            }
          else
            {
            throw new NotSupportedException(
              "SetColumn_FileSign(): Not supported signature.Kind" );
            }
          }
        else
          {
          //  Task
          Cell.ShowCheckBox = false;
          // Task rows have no checkbox; the input file path is both text and tooltip.
          Cell.Value = Task.InputFile;
          Cell.ToolTipText = Task.InputFile;
          }
        }


      /// <summary>
      /// Returns true when any task's CheckedSignatures holds a signature with the same ID.
      /// Matching is by ID rather than by reference, and the first hit ends the search.
      /// </summary>
      private bool IsCheckedSignature( Signature Signature )
        {
        foreach( FileData_DeleteSign Task in Context.Tasks )
          {
          foreach( Signature S in Task.CheckedSignatures )
            {
            if( S.ID == Signature.ID )
              {
              return true;
              }
            }
          }
        return false;
        }

      /// <summary>
      /// Walks upward from the row's own index and returns the first row tagged with a task.
      /// Passing a task row therefore returns that row's own task. It throws if no task row lies
      /// above, and it costs time in proportion to the rows above the start.
      /// </summary>
      private FileData_DeleteSign FindTaskForSignatureRow( DataGridViewRow Row )
      {
        for( int idx = Row.Index ; idx >= 0 ; idx-- )
        {
          var r = dataGridView.Rows[ idx ];
          FileData_DeleteSign task = r.Tag as FileData_DeleteSign;
          if( task != null )
          {
            return task;
          }
        }
        throw new Exception( "FindTaskForSignatureRow(): can not find task" );
      }


      /// <summary>
      /// Draws the certificate column from the stored status without computing anything. A missing
      /// certificate shows a "choose certificate" link, None shows a "check" link, Error shows red
      /// text and OK shows default colors. Any other status throws. The info box is then refreshed
      /// for this row.
      /// </summary>
      private void SetCertificateStatus( DataGridViewRow Row )
        {
        Signature Signature = Row.Tag as Signature;
        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
          {
          throw new Exception(
            "SetCertificateStatus(): Can not find SignatureStatus for signature" );
          }

        DataGridViewsRoutines.DataGridViewLinkCell_ColorFix CertificateStatusCell = Row.Cells[ "Column_CertificateStatus" ] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
        if( SignatureStatus.Certificate == null )
          {
          CertificateStatusCell.Value = Properties.Resources.Text_ChooseCertificate;
          CertificateStatusCell.ToolTipText = Properties.Resources.Text_ChooseCertificate;
          CertificateStatusCell.LinkEnabled = true;
          }
        else
          {
          switch( SignatureStatus.CertificateStatus )
            {
            case CryptoRoutines.Status.None:
              {
              CertificateStatusCell.Value = Properties.Resources.Text_Check;
              CertificateStatusCell.ToolTipText = Properties.Resources.Text_Check;
              CertificateStatusCell.LinkEnabled = true;
              break;
              }
            case CryptoRoutines.Status.Error:
              {
              CertificateStatusCell.Value = Properties.Resources.Text_Error;
              CertificateStatusCell.ToolTipText = Properties.Resources.Text_Error;
              CertificateStatusCell.LinkEnabled = false;
              CertificateStatusCell.Style.ForeColor = Color.Red;
              CertificateStatusCell.Style.SelectionForeColor = Color.Red;
              break;
              }
            case CryptoRoutines.Status.OK:
              {
              CertificateStatusCell.Value = Properties.Resources.Text_Valid;
              CertificateStatusCell.ToolTipText = Properties.Resources.Text_Valid;
              CertificateStatusCell.LinkEnabled = false;
              CertificateStatusCell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
              CertificateStatusCell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
              break;
              }
            default:
              throw new NotSupportedException();
            }
          }

        ShowInfo( Row );
        }


      /// <summary>
      /// Validates the stored certificate and records OK or Error before drawing. Task rows are
      /// ignored, so a caller may pass any selected row. Without a certificate, nothing is computed
      /// and the column only shows the "choose certificate" link.
      /// </summary>
      private void GetCertificateStatus( DataGridViewRow Row )
        {
        Signature Signature = Row.Tag as Signature;
        if( Signature == null )
          {
          return;
          }

        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
          {
          throw new Exception(
            "GetCertificateStatus(): Can not find SignatureStatus for signature" );
          }

        if( SignatureStatus.Certificate != null )
          {
          TimeStamp TimeStamp = Signature as TimeStamp;
          if( TimeStamp == null )
            {
            string Message;
            // Plain signatures and countersignatures are validated with the task's certificates
            // available to the chain check. A failure stores the message returned through out.
            if( CryptoRoutines.ValidateCertificate( SignatureStatus.Certificate, Task.Certificates, out Message ) )
              {
              SignatureStatus.CertificateStatus = CryptoRoutines.Status.OK;
              }
            else
              {
              SignatureStatus.CertificateStatus = CryptoRoutines.Status.Error;
              SignatureStatus.CertificateErrorMessage = Message;
              }
            }
          else
            {
            // For a timestamp, a null or empty message from the check means the certificate is
            // valid; any text is stored as the error.
            SignatureStatus.CertificateErrorMessage = CryptoRoutines.VerifyTimeStampCertificate( TimeStamp, SignatureStatus.Certificate );
            if( string.IsNullOrEmpty( SignatureStatus.CertificateErrorMessage ) )
              {
              SignatureStatus.CertificateStatus = CryptoRoutines.Status.OK;
              }
            else
              {
              SignatureStatus.CertificateStatus = CryptoRoutines.Status.Error;
              }
            }
          }

        SetCertificateStatus( Row );
        }


      /// <summary>
      /// Draws the signature column from the stored status. It shows a dash with no link when there
      /// is no certificate, a "check" link for None, red text for Error and the OK text for OK,
      /// then refreshes the info box. The row must be a signature row with a status entry, or it
      /// throws.
      /// </summary>
      private void SetSignStatus( DataGridViewRow Row )
        {
        Signature Signature = Row.Tag as Signature;
        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
          {
          throw new Exception(
            "SetSignStatus(): Can not find SignatureStatus for signature" );
          }

        DataGridViewsRoutines.DataGridViewLinkCell_ColorFix ValidColumnCell = Row.Cells[ "Column_SignStatus" ] as DataGridViewsRoutines.DataGridViewLinkCell_ColorFix;
        if( SignatureStatus.Certificate == null )
          {
          ValidColumnCell.Value = Properties.Resources.Dash;
          ValidColumnCell.ToolTipText = Properties.Resources.Dash;
          ValidColumnCell.LinkEnabled = false;
          ValidColumnCell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
          ValidColumnCell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
          }
        else
          {
          switch( SignatureStatus.Status )
            {
            case CryptoRoutines.Status.None:
              {
              ValidColumnCell.Value = Properties.Resources.Text_Check;
              ValidColumnCell.ToolTipText = Properties.Resources.Text_Check;
              ValidColumnCell.LinkEnabled = true;
              break;
              }
            case CryptoRoutines.Status.Error:
              {
              ValidColumnCell.Value = Properties.Resources.Text_Error;
              ValidColumnCell.ToolTipText = Properties.Resources.Text_Error;
              ValidColumnCell.LinkEnabled = false;
              ValidColumnCell.Style.ForeColor = Color.Red;
              ValidColumnCell.Style.SelectionForeColor = Color.Red;
              break;
              }
            case CryptoRoutines.Status.OK:
              {
              ValidColumnCell.Value = Properties.Resources.Text_SignOK;
              ValidColumnCell.ToolTipText = Properties.Resources.Text_SignOK;
              ValidColumnCell.LinkEnabled = false;
              ValidColumnCell.Style.ForeColor = dataGridView.RowsDefaultCellStyle.ForeColor;
              ValidColumnCell.Style.SelectionForeColor = dataGridView.RowsDefaultCellStyle.SelectionForeColor;
              break;
              }
            default:
              throw new NotSupportedException();
            }
          }

        ShowInfo( Row );
        }


      /// <summary>
      /// Verifies a signature or timestamp against the stored certificate and then draws the
      /// result. Without a certificate the stored Status is left untouched and only the dash is
      /// drawn.
      /// </summary>
      private void GetSignStatus( DataGridViewRow Row )
      {
        Signature Signature = Row.Tag as Signature;
        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
        {
          throw new Exception(
            "GetSignStatus(): Can not find SignatureStatus for signature" );
        }

        if( SignatureStatus.Certificate != null )
        {
          TimeStamp TimeStamp = Signature as TimeStamp;
          if( TimeStamp == null )
          {
            try
            {
              // Any exception from verification against the task's message handle becomes an Error
              // status carrying that exception's message, so a bad signature never escapes this
              // method.
              CMS.VerifySignature( Task.HCRYPTMSG, Signature, SignatureStatus.Certificate );
              SignatureStatus.Status = CryptoRoutines.Status.OK;
              SignatureStatus.ErrorMessage = "";
            }
            catch( Exception ex )
            {
              SignatureStatus.Status = CryptoRoutines.Status.Error;
              SignatureStatus.ErrorMessage = ex.Message;
            }
          }
          else
          {
            // Timestamp verification reports failure by returning an exception rather than
            // throwing one; null means OK.
            Exception ex = CryptoRoutines.VerifyTimeStamp( TimeStamp, SignatureStatus.Certificate );
            if( ex == null )
            {
              SignatureStatus.Status = CryptoRoutines.Status.OK;
              SignatureStatus.ErrorMessage = "";
            }
            else
            {
              SignatureStatus.Status = CryptoRoutines.Status.Error;
              SignatureStatus.ErrorMessage = ex.Message;
            }
          }
        }

        SetSignStatus( Row );
      }


      /// <summary>
      /// Fills the info box for one row; null clears it. For a task row, it shows the task's result
      /// message, or the no-signatures text for OK tasks. For a signature row, it joins the
      /// signature message and certificate message with no separator. A row where both are in Error
      /// therefore shows the two formatted texts back to back.
      /// </summary>
      private void ShowInfo( DataGridViewRow Row )
      {
        if( Row == null )
        {
          textBox_Info.Text = "";
          return;
        }

        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );

        Signature Signature = Row.Tag as Signature;
        if( Signature == null )
        {
          switch( Task.Result.State )
          {
            case ProceedState.None:
            case ProceedState.Abort:
            case ProceedState.Error:
              {
                textBox_Info.Text = Task.Result.Message;
                break;
              }
            case ProceedState.OK:
              {
                if( Task.Signatures.Count == 0 )
                {
                  textBox_Info.Text = Properties.Resources.Text_NoSignsInFile;
                }
                else
                {
                  textBox_Info.Text = "";
                }
                break;
              }
            default:
              {
                throw new NotSupportedException(
                  Properties.Resources.NotSupportedProceedState );
              }
          }

          return;
        }

        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
        {
          throw new Exception(
            "ShowInfo(): Can not find SignatureStatus for signature" );
        }

        string SignMessage;
        switch( SignatureStatus.Status )
        {
          case CryptoRoutines.Status.None:
            {
              SignMessage = "";
              break;
            }
          case CryptoRoutines.Status.Error:
            {
              TimeStamp TimeStamp = Signature as TimeStamp;
              if( TimeStamp == null )
              {
                SignMessage = string.Format( Properties.Resources.Text_SignatureVerifyError, SignatureStatus.ErrorMessage );
              }
              else
              {
                SignMessage = string.Format( Properties.Resources.Text_TimeStampCheckError, SignatureStatus.ErrorMessage );
              }
              break;
            }
          case CryptoRoutines.Status.OK:
            {
              SignMessage = "";
              break;
            }
          default:
            throw new NotSupportedException();
        }

        string CertificateMessage;
        if( SignatureStatus.Certificate == null )
        {
          // A missing certificate always gives the not-found text, whatever CertificateStatus
          // holds.
          CertificateMessage = string.Format( Properties.Resources.Text_CertificateNotFound );
        }
        else
        {
          switch( SignatureStatus.CertificateStatus )
          {
            case CryptoRoutines.Status.None:
              {
                CertificateMessage = "";
                break;
              }
            case CryptoRoutines.Status.Error:
              {
                CertificateMessage = string.Format( Properties.Resources.Text_CertificateCheck_Error, SignatureStatus.CertificateErrorMessage );
                break;
              }
            case CryptoRoutines.Status.OK:
              {
                CertificateMessage = "";
                break;
              }
            default:
              throw new NotSupportedException();
          }
        }

        textBox_Info.Text = string.Format( "{0}{1}", SignMessage, CertificateMessage );
      }


      /// <summary>
      /// Handles single and double clicks on cell content, as both grid events are wired here.
      /// Header clicks, rows of tasks not in OK state and task rows are ignored. The screen cursor
      /// position is captured first and is used to work out which part of a tree cell was hit.
      /// </summary>
      private void dataGridView_CellContentClick( object sender, DataGridViewCellEventArgs e )
        {
        if( e.RowIndex < 0 )
          {
          return;
          }

        Point MousePosition = Cursor.Position;
        DataGridViewRow Row = dataGridView.Rows[ e.RowIndex ];

        FileData_DeleteSign Task = FindTaskForSignatureRow( Row );
        if( Task.Result.State != ProceedState.OK )
          {
          return;
          }

        Signature Signature = Row.Tag as Signature;
        if( Signature == null )
          {
          return;
          }

        CryptoRoutines.SignatureStatus SignatureStatus;
        if( Task.SignaturesStatus.TryGetValue( Signature, out SignatureStatus ) == false )
          {
          throw new Exception(
            "dataGridView_CellContentClick(): Can not find SignatureStatus for signature" );
          }

        TimeStamp TimeStamp = Signature as TimeStamp;
        if( e.ColumnIndex == Column_FileSign.Index )
          {
          DataGridViewsRoutines.DataGridViewTextBoxCell_Tree Cell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
          Control ct = sender as Control;
          if( ct != null )
            {
            // A click on the text or image of a linked name opens details: the certificate for
            // signatures, or the timestamp information for timestamps.
            if( TimeStamp != null || SignatureStatus.Certificate != null )
              {
              if( Cell.GetCellContentPart( MousePosition ) == DataGridViewsRoutines.DataGridViewTextBoxCell_Tree.CellContentPart.Text ||
                  Cell.GetCellContentPart( MousePosition ) == DataGridViewsRoutines.DataGridViewTextBoxCell_Tree.CellContentPart.Image )
                {
                // Mouse capture is released before the modal window opens, so the grid does not
                // keep the mouse.
                ct.Capture = false;
                if( TimeStamp == null )
                  {
                  SPS.UI.WinForms.CertificateStore.CertificateDetails.DisplayCertificate( SignatureStatus.Certificate, Handle );
                  }
                else
                  {
                  CryptoRoutines.ShowTimeStampInfo( this, null, TimeStamp );
                  }
                return;
                }
              }
            }

          // Checkbox clicks are handled only for non-timestamp rows. Checked is read as the new
          // state: a tick spreads to all child rows.
          if( TimeStamp == null && Cell.GetCellContentPart( MousePosition ) == DataGridViewsRoutines.DataGridViewTextBoxCell_Tree.CellContentPart.CheckBox )
            {
            if( Cell.Checked )
              {
              Cell.CheckChildren();
              }
            else
              {
              // An untick is undone when the direct parent row is ticked, so a child cannot be
              // unticked under a ticked parent. A top-level signature has no matching parent row,
              // so its untick stands.
              bool Check = false;
              for( int Index = Row.Index ; Index >= 0 ; Index-- )
                {
                DataGridViewRow r = dataGridView.Rows[ Index ];
                Signature s = r.Tag as Signature;
                if( s != null && s == Signature.Parent )
                  {
                  DataGridViewsRoutines.DataGridViewTextBoxCell_Tree C = r.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
                  if( C.Checked )
                    {
                    Check = true;
                    break;
                    }
                  }
                }
              if( Check )
                {
                Cell.Checked = true;
                Cell.CheckChildren();
                }
              }
            }

          return;

          }

        if( e.ColumnIndex == Column_CertificateStatus.Index )
          {
          // The certificate column acts only while its status is None, which is when
          // SetCertificateStatus shows a link. If no certificate is known, the user picks one from
          // the AddressBook store, filtered to the signature's issuer and serial.
          if( SignatureStatus.CertificateStatus == CryptoRoutines.Status.None )
            {
            if( SignatureStatus.Certificate == null )
              {
              List<X509IssuerSerial> IssuerSerials = new List<X509IssuerSerial>( 1 );
              IssuerSerials.Add( Signature.IssuerSerial );

              X509Certificate2Collection SelectedCertificates = SignatureStatus.Certificate == null ? new X509Certificate2Collection() : new X509Certificate2Collection( SignatureStatus.Certificate );
              CertificateStore CertificateStore = new CertificateStore( CertificateStore.StoreType.AddressBook, false, true, IssuerSerials, SelectedCertificates );
              // Only a confirmed dialog with exactly one certificate is accepted. Cancel or any
              // other count leaves the status unchanged.
              if( CertificateStore.ShowDialog() == DialogResult.OK && CertificateStore.SelectedCertificates.Count == 1 )
                {
                SignatureStatus.Certificate = CertificateStore.SelectedCertificates[ 0 ];
                SignatureStatus.CertificateStatus = CryptoRoutines.Status.None;
                SignatureStatus.CertificateErrorMessage = "";

                // After a certificate is picked, it is validated or just drawn according to the
                // option. The name cell is redrawn to show the subject CN as a link, and the
                // signature status is reset and verified again with the new certificate.
                if( checkBox_Check.Checked )
                  {
                  GetCertificateStatus( Row );
                  }
                else
                  {
                  SetCertificateStatus( Row );
                  }

                SetColumn_FileSign( Row );
                SignatureStatus.Status = CryptoRoutines.Status.None;
                SignatureStatus.ErrorMessage = "";
                GetSignStatus(Row);
                }
              // The dialog is disposed on every path through this branch, including when the user
              // cancels.
              CertificateStore.Dispose();
              }
            else
              {
              // A known but unvalidated certificate is validated on request.
              GetCertificateStatus( Row );
              }
            }

          return;
          }

        // The signature column link starts verification only while a certificate exists and the
        // status is still None.
        if( e.ColumnIndex == Column_SignStatus.Index && SignatureStatus.Certificate != null && SignatureStatus.Status == CryptoRoutines.Status.None )
          {
          GetSignStatus( Row );
          return;
          }
        }


      /// <summary>
      /// The grid allows a single selection only, so the info box shows the selected row or is
      /// cleared when nothing is selected.
      /// </summary>
      private void dataGridView_SelectionChanged( object sender, EventArgs e )
        {
        if( dataGridView.SelectedRows.Count == 1 )
          {
          ShowInfo( dataGridView.SelectedRows[ 0 ] );
          return;
          }

        ShowInfo( null );
        }


      /// <summary>
      /// Validates the selected row's certificate. The button is hidden in the constructor, so this
      /// runs only if the button is made visible again.
      /// </summary>
      private void button_Check_Click( object sender, EventArgs e )
        {
        if( dataGridView.SelectedRows.Count == 1 )
          {
          GetCertificateStatus( dataGridView.SelectedRows[ 0 ] );
          }
        }


      /// <summary>
      /// Validates the certificate of every signature row, including rows whose status was already
      /// set.
      /// </summary>
      private void button_CheckAll_Click( object sender, EventArgs e )
        {
        foreach( DataGridViewRow Row in dataGridView.Rows )
          {
          if( Row.Tag is Signature )
            {
            GetCertificateStatus( Row );
            }
          }

        // Each check pointed the info box at the row just processed, so it is reset here to the
        // actual selection.
        dataGridView_SelectionChanged( sender, e );
        }


      private void checkBox_Check_Click( object sender, EventArgs e )
      {
        // Stores the option in the object returned by Settings.Load(). The static
        // FileData_DeleteSign.CheckCertificates is updated only when the page is left.
        Settings.Load().CheckCertificatesDeleteSign = checkBox_Check.Checked;
      }


      /// <summary>
      /// Ticks every non-timestamp signature row in all tasks directly, without going through
      /// CheckChildren.
      /// </summary>
      private void toolStripMenuItem_Check_Click( object sender, EventArgs e )
        {
        foreach( DataGridViewRow Row in dataGridView.Rows )
          {
          Signature Signature = Row.Tag as Signature;
          if( Signature != null )
            {
            if( Signature is TimeStamp )
              {
              continue;
              }

            DataGridViewsRoutines.DataGridViewTextBoxCell_Tree cell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
            cell.Checked = true;
            }
          }
        }


      /// <summary>
      /// Unticks every non-timestamp signature row, including children of ticked parents, which the
      /// click handler would otherwise keep ticked.
      /// </summary>
      private void toolStripMenuItem_Uncheck_Click( object sender, EventArgs e )
        {
        foreach( DataGridViewRow Row in dataGridView.Rows )
          {
          Signature Signature = Row.Tag as Signature;
          if( Signature != null )
            {
            if( Signature is TimeStamp )
              {
              continue;
              }

            DataGridViewsRoutines.DataGridViewTextBoxCell_Tree cell = Row.Cells[ "Column_FileSign" ] as DataGridViewsRoutines.DataGridViewTextBoxCell_Tree;
            cell.Checked = false;
            }
          }
        }


      /// <summary>
      /// Disposes the designer component container when it exists, then lets the base class release
      /// the controls.
      /// </summary>
      protected override void Dispose( bool disposing )
        {
        if( disposing && ( components != null ) )
          {
          components.Dispose();
          }
        base.Dispose( disposing );
        }


      #region Windows Forms Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
        {
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        this.dataGridView = new System.Windows.Forms.DataGridView();
        this.Column_Detached = new DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage();
        this.Column_FileSign = new DataGridViewsRoutines.DataGridViewTextBoxColumn_Tree();
        this.Column_CertificateStatus = new DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix();
        this.Column_SignStatus = new DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix();
        this.checkBox_Check = new System.Windows.Forms.CheckBox();
        this.groupBox_Info = new System.Windows.Forms.GroupBox();
        this.textBox_Info = new System.Windows.Forms.TextBox();
        this.button_CheckAll = new System.Windows.Forms.Button();
        this.button_Check = new System.Windows.Forms.Button();
        this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
        this.toolStripMenuItem_Check = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripMenuItem_Uncheck = new System.Windows.Forms.ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)( this.dataGridView ) ).BeginInit();
        this.groupBox_Info.SuspendLayout();
        this.contextMenuStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // contextMenuStrip
        // 
        this.contextMenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Check,
            this.toolStripMenuItem_Uncheck} );
        this.contextMenuStrip.Name = "contextMenuStrip";
        this.contextMenuStrip.Size = new System.Drawing.Size( 153, 70 );
        // 
        // toolStripMenuItem_Check
        // 
        this.toolStripMenuItem_Check.Name = "toolStripMenuItem_Check";
        this.toolStripMenuItem_Check.Size = new System.Drawing.Size( 152, 22 );
        this.toolStripMenuItem_Check.Text = LordeNix.Properties.Resources.Text_CheckAllSigns;
        this.toolStripMenuItem_Check.Click += new System.EventHandler( this.toolStripMenuItem_Check_Click );
        // 
        // toolStripMenuItem_Uncheck
        // 
        this.toolStripMenuItem_Uncheck.Name = "toolStripMenuItem_Uncheck";
        this.toolStripMenuItem_Uncheck.Size = new System.Drawing.Size( 152, 22 );
        this.toolStripMenuItem_Uncheck.Text = LordeNix.Properties.Resources.Text_UncheckAllSigns;
        this.toolStripMenuItem_Uncheck.Click += new System.EventHandler( this.toolStripMenuItem_Uncheck_Click );
        // 
        // dataGridView
        // 
        this.dataGridView.AllowUserToAddRows = false;
        this.dataGridView.AllowUserToDeleteRows = false;
        this.dataGridView.AllowUserToOrderColumns = true;
        this.dataGridView.AllowUserToResizeRows = false;
        this.dataGridView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
            | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right ) ) );
        this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
        this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridView.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Detached,
            this.Column_FileSign,
            this.Column_CertificateStatus,
            this.Column_SignStatus} );
        this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
        this.dataGridView.Location = new System.Drawing.Point( 5, 5 );
        this.dataGridView.MultiSelect = false;
        this.dataGridView.Name = "dataGridView";
        this.dataGridView.ReadOnly = true;
        this.dataGridView.RowHeadersVisible = false;
        dataGridViewCellStyle.SelectionBackColor = System.Drawing.Color.LightGray;
        dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        this.dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle;
        this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dataGridView.ShowCellErrors = false;
        this.dataGridView.ShowEditingIcon = false;
        this.dataGridView.ShowRowErrors = false;
        this.dataGridView.Size = new System.Drawing.Size( 590, 260 );
        this.dataGridView.TabIndex = 0;
        this.dataGridView.SelectionChanged += new System.EventHandler( this.dataGridView_SelectionChanged );
        this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler( this.dataGridView_CellContentClick );
        this.dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler( this.dataGridView_CellContentClick );
        // 
        // Column_Detached
        // 
        this.Column_Detached.DefaultHeaderCellType = typeof( DataGridViewsRoutines.DataGridViewColumnHeaderCell_WithImage );
        this.Column_Detached.HeaderImage = ( (System.Drawing.Image)( LordeNix.Properties.Resources.sc_PapaerClip ) );
        this.Column_Detached.HeaderText = "Column_Detached";
        this.Column_Detached.Image = ( (System.Drawing.Image)( LordeNix.Properties.Resources.EmptyIcon ) );
        this.Column_Detached.MinimumWidth = 25;
        this.Column_Detached.Name = "Column_Detached";
        this.Column_Detached.ReadOnly = true;
        this.Column_Detached.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.Column_Detached.ToolTipText = LordeNix.Properties.Resources.Verify_Files_Column_Detached_ToolTipText;
        this.Column_Detached.Width = 25;
        // 
        // Column_FileSign
        // 
        this.Column_FileSign.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Column_FileSign.HeaderText = LordeNix.Properties.Resources.Text_FilesAndSigns;
        this.Column_FileSign.Name = "Column_FileSign";
        this.Column_FileSign.ReadOnly = true;
        this.Column_FileSign.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
        this.Column_FileSign.ToolTipText = LordeNix.Properties.Resources.Text_FilesAndSigns2;
        // 
        // Column_CertificateStatus
        // 
        this.Column_CertificateStatus.ActiveLinkColor = System.Drawing.Color.Blue;
        this.Column_CertificateStatus.HeaderText = LordeNix.Properties.Resources.Text_Certificate;
        this.Column_CertificateStatus.Name = "Column_CertificateStatus";
        this.Column_CertificateStatus.ReadOnly = true;
        this.Column_CertificateStatus.ToolTipText = LordeNix.Properties.Resources.Text_CertificateStatus;
        this.Column_CertificateStatus.TrackVisitedState = false;
        this.Column_CertificateStatus.VisitedLinkColor = System.Drawing.Color.Blue;
        // 
        // Column_SignStatus
        // 
        this.Column_SignStatus.ActiveLinkColor = System.Drawing.Color.Blue;
        this.Column_SignStatus.HeaderText = LordeNix.Properties.Resources.Text_Sign;
        this.Column_SignStatus.Name = "Column_SignStatus";
        this.Column_SignStatus.ReadOnly = true;
        this.Column_SignStatus.ToolTipText = LordeNix.Properties.Resources.Text_SignStatus;
        this.Column_SignStatus.TrackVisitedState = false;
        this.Column_SignStatus.VisitedLinkColor = System.Drawing.Color.Blue;
        // 
        // checkBox_Check
        // 
        this.checkBox_Check.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
        this.checkBox_Check.Location = new System.Drawing.Point( 5, 370 );
        this.checkBox_Check.Name = "checkBox_Check";
        this.checkBox_Check.Size = new System.Drawing.Size( 200, 25 );
        this.checkBox_Check.TabIndex = 2;
        this.checkBox_Check.Text = LordeNix.Properties.Resources.Text_AlwaysCheckCertificates;
        this.checkBox_Check.UseVisualStyleBackColor = true;
        this.checkBox_Check.Click += new System.EventHandler( this.checkBox_Check_Click );
        // 
        // groupBox_Info
        // 
        this.groupBox_Info.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right ) ) );
        this.groupBox_Info.Controls.Add( this.textBox_Info );
        this.groupBox_Info.Location = new System.Drawing.Point( 5, 270 );
        this.groupBox_Info.Name = "groupBox_Info";
        this.groupBox_Info.Size = new System.Drawing.Size( 590, 90 );
        this.groupBox_Info.TabIndex = 1;
        this.groupBox_Info.TabStop = false;
        this.groupBox_Info.Text = LordeNix.Properties.Resources.Text_Information;
        // 
        // textBox_Info
        // 
        this.textBox_Info.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
            | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right ) ) );
        this.textBox_Info.Location = new System.Drawing.Point( 5, 20 );
        this.textBox_Info.Multiline = true;
        this.textBox_Info.Name = "textBox_Info";
        this.textBox_Info.ReadOnly = true;
        this.textBox_Info.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.textBox_Info.Size = new System.Drawing.Size( 580, 65 );
        this.textBox_Info.TabIndex = 0;
        // 
        // button_CheckAll
        // 
        this.button_CheckAll.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
        this.button_CheckAll.Location = new System.Drawing.Point( 405, 370 );
        this.button_CheckAll.Name = "button_CheckAll";
        this.button_CheckAll.Size = new System.Drawing.Size( 190, 23 );
        this.button_CheckAll.TabIndex = 4;
        this.button_CheckAll.Text = LordeNix.Properties.Resources.Text_CheckAllCertificates;
        this.button_CheckAll.UseVisualStyleBackColor = true;
        this.button_CheckAll.Click += new System.EventHandler( this.button_CheckAll_Click );
        // 
        // button_Check
        // 
        this.button_Check.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
        this.button_Check.Location = new System.Drawing.Point( 230, 370 );
        this.button_Check.Name = "button_Check";
        this.button_Check.Size = new System.Drawing.Size( 170, 23 );
        this.button_Check.TabIndex = 3;
        this.button_Check.Text = LordeNix.Properties.Resources.Text_CheckCertificate;
        this.button_Check.UseVisualStyleBackColor = true;
        this.button_Check.Click += new System.EventHandler( this.button_Check_Click );
        // 
        // DeleteSign_Signs
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add( this.button_Check );
        this.Controls.Add( this.button_CheckAll );
        this.Controls.Add( this.checkBox_Check );
        this.Controls.Add( this.groupBox_Info );
        this.Controls.Add( this.dataGridView );
        this.Name = "DeleteSign_Signs";
        this.Padding = new System.Windows.Forms.Padding( 5 );
        this.Size = new System.Drawing.Size( 600, 400 );
        ( (System.ComponentModel.ISupportInitialize)( this.dataGridView ) ).EndInit();
        this.groupBox_Info.ResumeLayout( false );
        this.groupBox_Info.PerformLayout();
        this.contextMenuStrip.ResumeLayout( false );
        this.ResumeLayout( false );

        }
      #endregion

      private System.ComponentModel.IContainer components;
      /// <summary>
      /// Holds task rows and their signature rows in depth-first order. FindTaskForSignatureRow
      /// depends on that order, so rows must not be sorted or inserted out of place.
      /// </summary>
      private System.Windows.Forms.DataGridView dataGridView;
      private System.Windows.Forms.GroupBox groupBox_Info;
      private System.Windows.Forms.TextBox textBox_Info;
      /// <summary>
      /// Its value decides whether certificates are validated automatically when rows are loaded or
      /// a certificate is chosen.
      /// </summary>
      private System.Windows.Forms.CheckBox checkBox_Check;
      private System.Windows.Forms.Button button_CheckAll;
      private DataGridViewsRoutines.DataGridViewImageColumn_WithHeaderImage Column_Detached;
      /// <summary>
      /// Tree column holding file names and signature names. Its cells carry the checkboxes read by
      /// CanGoNextPage and the link areas used by the click handler.
      /// </summary>
      private DataGridViewsRoutines.DataGridViewTextBoxColumn_Tree Column_FileSign;
      /// <summary>
      /// Link column for certificate status; its link state follows SetCertificateStatus.
      /// </summary>
      private DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix Column_CertificateStatus;
      /// <summary>
      /// Link column for signature status; its link state follows SetSignStatus.
      /// </summary>
      private DataGridViewsRoutines.DataGridViewLinkColumn_ColorFix Column_SignStatus;
      private System.Windows.Forms.Button button_Check;
      private ContextMenuStrip contextMenuStrip;
      private ToolStripMenuItem toolStripMenuItem_Check;
      private ToolStripMenuItem toolStripMenuItem_Uncheck;

    }
  }
