/*
 * A panel that inserts, edits and deletes fields in the document behind an IReportingSystem, with
 * a DocumentMapViewer tree listing the fields already present. Wp must be set before any button is
 * used, since every action goes through _Wp. The combo boxes work as a cascade: a field type fills
 * the containers, a container fills the data sources, and a data source fills the name and display
 * text. Every edit passes through FieldValueChanged, which enables Update only when the tree's
 * selected field is the one under the cursor. m_bUserInitiated suppresses that while
 * PopulateFieldDetails fills the editor from code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinTree;
using Velneto.RISr2.DataWindow;
using Velneto.RISr2.DataWindow.FormDesigner.Forms;
using Velneto.RISr2.DataWindow.FormDesigner.ContentArea.ReportManagers;
using Velneto.RISr2.Logging;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Utils;
using WordProxyInf;
using r2Common.Fields;
using r2ReportingController;

namespace Velneto.RISr2.ReportingController.Controls
{
  /// <summary>
  /// Implements IComponents by exposing its designer container through Components.
  /// </summary>
  public class JumpPointControl : UserControl, IComponents
  {
    public List<Field> _Fields;

    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
    private System.Windows.Forms.Button btnRemove;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
    private System.Windows.Forms.Label lblDisplayText;
    private System.Windows.Forms.MaskedTextBox txtDisplay;
    private System.Windows.Forms.MaskedTextBox txtName;
    private System.Windows.Forms.Button btnInsert;
    private System.Windows.Forms.Label lblName;
    private System.Windows.Forms.CheckBox chkVoiceEnabled;
    private System.Windows.Forms.ComboBox cmbFieldType;
    private System.Windows.Forms.Label lblFieldType;
    private System.Windows.Forms.ComboBox cmbDataSource;
    private System.Windows.Forms.Label lblDataSource;
    private System.Windows.Forms.Button btnUpdate;
    private System.Windows.Forms.ComboBox cmbContainer;
    private System.Windows.Forms.Label lblContainer;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox3;
    private System.Windows.Forms.ImageList imglFieldTree;
    private r2ReportingController.Controls.DocumentMapViewer documentMapViewer1;
    private System.Windows.Forms.CheckBox cbxAllowUserUpdates;
    private System.Windows.Forms.ToolTip ttPleaseUpdate;

    /// <summary>
    /// Write-only; the viewer receives the value only at run time, so the designer never hands it a
    /// reporting system.
    /// </summary>
    public IReportingSystem Wp
    {
      set
      {
        _Wp = value;
        if ( !DesignTime.Check )
        {
          documentMapViewer1.Wp = _Wp;
        }
      }
    }

    private IReportingSystem _Wp = null;
    /// <summary>
    /// True except while PopulateFieldDetails is writing to the controls, so those writes do not
    /// count as user edits in FieldValueChanged.
    /// </summary>
    private bool m_bUserInitiated = true;
    private System.ComponentModel.IContainer components = null;

    public JumpPointControl()
    {
      InitializeComponent();

      // Subscribed after InitializeComponent because documentMapViewer1 is created there; Dispose
      // removes the same handler.
      documentMapViewer1.FieldSelected += new r2ReportingController.Controls.DocumentMapViewer.FieldEventHandler( documentMapViewer1_FieldSelected );
    }

    private void documentMapViewer1_FieldSelected( object sender, Field field )
    {
      PopulateFieldDetails( field );
      // Picking a field only loads its values; Update becomes available once the user edits
      // something and FieldValueChanged approves.
      btnUpdate.Enabled = false;
    }

    #region Button Events
    /// <summary>
    /// handles the insertion of the field types
    /// </summary>
    private void btnInsert_Click( object sender, EventArgs e )
    {
      //if nothing selected in dropdown, get outta dodge
      if ( cmbFieldType.SelectedItem == null ) return;

      // Null when the cursor is outside every field; the messages in the catch below rely on that
      // meaning.
      Field wCrumb; //field for where cursor is currently.

      wCrumb = _Wp.GetCurrentField(); //get the current field

      //get the type of field he's requesting	
      string sInsertFieldType = cmbFieldType.SelectedItem.ToString();

      // if we're inside an autotext editor, treat the cursor as being inside user input
      if ( ( ( this.ParentForm is PropertiesForm ) && ( (PropertiesForm)this.ParentForm ).IsAutotextEditor ) ||
        ( ( this.ParentForm.Owner is MainShell ) && ( (MainShell)this.ParentForm.Owner ).curContext.Name == "DocumentEditors" && ( (DocumentEditors)( (MainShell)this.ParentForm.Owner ).curContext ).IsAutotext ) )
      {
        // In an autotext editor a null cursor field is replaced by a dummy UserInputField, so only
        // the nesting rule for user input applies; just its type name is read afterwards.
        if ( wCrumb == null ) wCrumb = new UserInputField();
      }

      // Placement rules, compared by exact type name. Outside any field, a JumpPointField is
      // refused, and inside a header or footer only DataField and InternalField pass. Inside
      // UserInputField or InternalField, neither of those two may be nested. Inside DataField or
      // JumpPointField nothing may be inserted. Example: cursor in a DataField, JumpPointField
      // chosen, giving "Cannot insert JumpPointField inside a DataField".
      try
      {
        if ( wCrumb == null )
        {
          if ( sInsertFieldType == typeof( JumpPointField ).Name )
            throw new Exception( "Cannot insert in parent" );

          if ( _Wp.IsInsideHeaderFooter() && sInsertFieldType != typeof( DataField ).Name && sInsertFieldType != typeof( InternalField ).Name )
            throw new Exception( "Cannot insert in parent" );
        }
        else if ( wCrumb.GetType().Name == typeof( UserInputField ).Name || wCrumb.GetType().Name == typeof( InternalField ).Name ) //if where we are is inside user input or Internal Fields
        {
          if ( sInsertFieldType == typeof( InternalField ).Name || sInsertFieldType == typeof( UserInputField ).Name )
            throw new Exception( "Cannot insert in parent" ); //throw the exception

        }
        else if ( wCrumb.GetType().Name == typeof( DataField ).Name || wCrumb.GetType().Name == typeof( JumpPointField ).Name ) //if we're inside of a dataField or JumpPointfield
        {
          throw new Exception( "Cannot insert in parent" );
        }

      }
      catch ( Exception et )
      {
        // Only the placement message is handled here. The header and footer message takes priority
        // even when the cursor is inside a field.
        if ( et.Message == "Cannot insert in parent" )
        {
          if ( _Wp.IsInsideHeaderFooter() )
            MessageBox.Show( "Only Data Fields and Internal Fields are allowed inside headers and footers" );
          else if ( wCrumb == null ) //for: must insert in user input field.
            MessageBox.Show( "A " + sInsertFieldType + " must be inserted inside a UserInput Field" );
          else
            MessageBox.Show( "Cannot insert " + sInsertFieldType + " inside a " + wCrumb.GetType().Name );

          return;
        }
      }

      //Insert the Field
      InsertField();
      btnUpdate.Enabled = false;
    }

    /// <summary>
    /// Builds the field from the editor controls and inserts it at the cursor; the finally block
    /// restores the cursor on every early return.
    /// </summary>
    private void InsertField()
    {
      this.Cursor = Cursors.WaitCursor;
      try
      {
        bool bIsJumpPoint = false;

        //You must be in User Input Text Area in order to insert a Jump Point Field
        if ( this.ParentForm.Owner is MainShell )
        {
          // With a MainShell owner, the jump point check is skipped inside autotext; with any
          // other owner it applies only in StandardResponse edit mode.
          if ( ( (MainShell)this.ParentForm.Owner ).curContext is DocumentEditors wEditors && wEditors.IsAutotext )
            bIsJumpPoint = false;
          else
            bIsJumpPoint = cmbFieldType.SelectedItem.ToString() == typeof( JumpPointField ).Name;
        }
        else
        {
          bIsJumpPoint = ReportingHelper.getInstance().mEditMode == ReportingHelper.EditMode.StandardResponse && cmbFieldType.SelectedItem.ToString() == typeof( JumpPointField ).Name;
        }

        if ( bIsJumpPoint && !_Wp.IsInsideUserInputField( bIsJumpPoint ) )
        {
          MessageBox.Show( "Must be in User Input" );
          return;
        }

        if ( _Wp.IsTextSelected() )
        {
          MessageBox.Show( "Cannot insert a Field over selected text" );
          return;
        }

        // For InternalField the name box is disabled and filled from the data source choice, so
        // this check still passes once a data source is selected.
        if ( txtName.Text == "" )
        {
          MessageBox.Show( "You must enter a Field name." );
          return;
        }
        string[] sPhonetic = null;

        Field fInsert;
        fInsert = CreateFieldInstance( cmbFieldType.SelectedItem.ToString() );
        fInsert.Name = txtName.Text;
        // Only a null or empty display text falls back to the document map's default; the single
        // space set for InternalField is kept.
        fInsert.DisplayText = String.IsNullOrEmpty( txtDisplay.Text ) ? _Wp.DocumentMap.mDisplayTextDefault : txtDisplay.Text;
        // Parent and document area are read from the current selection, so the field belongs
        // wherever the cursor is at the moment of insertion.
        fInsert.ParentID = _Wp.GetParentFieldID();
        fInsert.DocumentArea = _Wp.GetSelectionDocumentArea();

        if ( fInsert is JumpPointField )
        {
          ( (JumpPointField)fInsert ).VoiceEnabled = chkVoiceEnabled.Checked;
          if ( chkVoiceEnabled.Checked )
          {
            // Only the first transcription is kept; a null or empty result leaves NamePhonetic
            // unset.
            sPhonetic = ReportingDirector.getInstance().PhoneticTranscribe( txtName.Text );
            if ( sPhonetic != null && sPhonetic.Length != 0 )
              ( (JumpPointField)fInsert ).NamePhonetic = sPhonetic[0];
          }
        }

        // The mapping comes from the selected container and data source items, which the combo
        // cascade has already filled.
        if ( fInsert is DataField )
        {
          ( (DataField)fInsert ).XPathExpression = cmbDataSource.SelectedItem.ToString();
          ( (DataField)fInsert ).DataWindow = cmbContainer.SelectedItem.ToString();
          ( (DataField)fInsert ).AllowUserManualUpdate = cbxAllowUserUpdates.Checked;
        }

        // Passed by ref, so InsertField can hand back a different instance than the one built
        // here.
        _Wp.InsertField( ref fInsert );

        // The document is marked unsaved and the tree is reloaded so the new field appears in it
        // before the view redraws.
        _Wp.Saved = false;
        documentMapViewer1.LoadJumpPoints();
        _Wp.ReDraw();
      }
      finally
      {
        this.Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// Loads a field's values into the editor. Branches are tested in order, so the first matching
    /// type decides the layout.
    /// </summary>
    private void PopulateFieldDetails( Field wField )
    {
      m_bUserInitiated = false; //we've turned off notification in order for the value changes to not notify.
      chkVoiceEnabled.Checked = false;
      cbxAllowUserUpdates.Checked = false;
      this.SuspendLayout();
      try
      {
        if ( wField is UserInputField )
        {
          cmbFieldType.SelectedItem = typeof( UserInputField ).Name;
          // Called directly because assigning the same SelectedItem raises no event, and the
          // dependent controls must be reset either way.
          cmbFieldType_SelectedIndexChanged( this, null );
          chkVoiceEnabled.Checked = ( (JumpPointField)wField ).VoiceEnabled;
          ToggleDataMappingValidity( true );
        }
        else if ( wField is InternalField )
        {
          cmbFieldType.SelectedItem = typeof( InternalField ).Name;
          cmbFieldType_SelectedIndexChanged( this, null );
          cmbDataSource.SelectedItem = wField.Name;
          ToggleDataMappingValidity( true );
        }
        else if ( wField is JumpPointField )
        {
          cmbFieldType.SelectedItem = typeof( JumpPointField ).Name;
          cmbFieldType_SelectedIndexChanged( this, null );
          chkVoiceEnabled.Checked = ( (JumpPointField)wField ).VoiceEnabled;
          ToggleDataMappingValidity( true );
        }
        else if ( wField is DataField )
        {
          // The container list is rebuilt only when the type actually changes, keeping the current
          // list for successive DataFields.
          if ( cmbFieldType.SelectedItem == null || cmbFieldType.SelectedItem.ToString() != typeof( DataField ).Name )
          {
            cmbFieldType.SelectedItem = typeof( DataField ).Name;
            cmbFieldType_SelectedIndexChanged( this, null );
          }

          //****First, test to see if that container still exists.  
          if ( cmbContainer.FindStringExact( ( (DataField)wField ).DataWindow ) >= 0 )
          {
            // Selecting the container raises cmbContainer_SelectedIndexChanged, which refills
            // cmbDataSource, so the lookup below searches that container's fields.
            cmbContainer.SelectedItem = ( (DataField)wField ).DataWindow;
            ToggleDataMappingValidity( true );

          }
          else
          {
            ToggleDataMappingValidity( false );
          }

          //Then let's look at whether the datafield is still 
          //valid in that container
          if ( cmbDataSource.FindStringExact( ( (DataField)wField ).XPathExpression ) >= 0 )
          {
            cmbDataSource.SelectedItem = ( (DataField)wField ).XPathExpression;
            ToggleDataMappingValidity( true );

          }
          else
          {
            ToggleDataMappingValidity( false );
          }

          if ( ( (DataField)wField ).AllowUserManualUpdate )
          {
            cbxAllowUserUpdates.Checked = true;
          }
        }

        // Set last because the handlers triggered above overwrite the name and display text.
        txtName.Text = wField.Name;
        txtDisplay.Text = wField.DisplayText;
      }
      finally
      {
        this.ResumeLayout();
        m_bUserInitiated = true;
      }
    }

    /// <summary>
    /// Shows mapping validity in three places: the group title, the two label colours and the
    /// tree's selected node colour.
    /// </summary>
    private void ToggleDataMappingValidity( bool aValid )
    {
      if ( aValid )
      {
        ultraGroupBox3.Text = "Data Mapping";
        lblContainer.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
        lblDataSource.ForeColor = Color.FromKnownColor( KnownColor.ControlText );
        documentMapViewer1.ResetSelectedNodeColor();

      }
      else
      {
        ultraGroupBox3.Text = "Data Mapping is invalid";
        lblContainer.ForeColor = Color.FromKnownColor( KnownColor.Red );
        lblDataSource.ForeColor = Color.FromKnownColor( KnownColor.Red );
        documentMapViewer1.SelectedNodeColor = Color.FromKnownColor( KnownColor.Red );
      }
    }

    private void SelectTextOn_Enter( object sender, EventArgs e )
    {
      ( (MaskedTextBox)sender ).SelectAll();
    }

    /// <summary>
    /// Runs after every edit. It acts only for user edits, while Update is still disabled (so the
    /// tooltip shows once), and when a tree node is active.
    /// </summary>
    private void FieldValueChanged()
    {
      if ( m_bUserInitiated && btnUpdate.Enabled == false && _Wp != null && documentMapViewer1.ActiveNode != null )
      {
        Field treeField = _Wp.DocumentMap.GetFieldById( documentMapViewer1.ActiveNode.Key );
        Field wordField = _Wp.GetCurrentField();

        // Update is offered only when the field chosen in the tree and the field under the cursor
        // compare equal, since btnUpdate_Click reinserts at the cursor.
        if ( treeField == wordField )
        {
          btnUpdate.Enabled = true;
          // Balloon shown for 2500 ms, 30 px right of and 40 px above the Update button.
          ttPleaseUpdate.Show( "Please be sure to click the 'Update' button in order that any changes will take place", this, ( btnUpdate.Location.X + 30 ), ( btnUpdate.Location.Y - 40 ), 2500 );
        }
        else
        {
          btnUpdate.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Deletes the field whose ID is the active node's Key, then reloads the tree; with no active
    /// node nothing happens.
    /// </summary>
    private void btnRemove_Click( object sender, EventArgs e )
    {
      //Check to make sure we've selected an item
      if ( documentMapViewer1.ActiveNode != null )
      {
        _Wp.DeleteField( _Wp.DocumentMap.GetFieldById( documentMapViewer1.ActiveNode.Key ) );

        documentMapViewer1.LoadJumpPoints();
      }

    }

    #endregion

    #region Events

    /// <summary>
    /// Orders tree nodes by the start position of their fields in the document; each node's Key is
    /// a field ID.
    /// </summary>
    private class FieldComparer : IComparer, IDisposable
    {
      private IReportingSystem _Wp = null;

      public FieldComparer( IReportingSystem aWp )
      {
        _Wp = aWp;
      }

      public int Compare( object x, object y )
      {
        int iX = _Wp.GetStartPositionOfField( _Wp.DocumentMap.GetFieldById( ( (UltraTreeNode)x ).Key ) );
        int iY = _Wp.GetStartPositionOfField( _Wp.DocumentMap.GetFieldById( ( (UltraTreeNode)y ).Key ) );

        // Example: start positions 120 and 45 give 1, so the second node sorts first.
        if ( iX > iY )
          return 1;
        else if ( iX < iY )
          return -1;
        else
          return 0;
      }

      /// <summary>
      /// Only drops the reference to the reporting system.
      /// </summary>
      public void Dispose()
      {
        _Wp = null;
      }
    }
    #endregion

    #region Form Events

    /// <summary>
    /// JumpPointField and DataField are always offered; UserInputField and InternalField are added
    /// only outside the two autotext cases. The list is sorted, so order of adding does not matter.
    /// </summary>
    private void JumpPointControl_Load( object sender, EventArgs e )
    {
      if ( !DesignMode )
      {
        cmbFieldType.Items.Add( typeof( JumpPointField ).Name );
        cmbFieldType.Items.Add( typeof( DataField ).Name );

        if ( this.ParentForm != null && ( this.ParentForm is PropertiesForm ) && ( (PropertiesForm)this.ParentForm ).IsAutotextEditor )
        {
          //Autotext editor allows DataFields and jump points
          return;
        }

        if ( this.ParentForm != null && ( this.ParentForm.Owner is MainShell ) && ( (MainShell)this.ParentForm.Owner ).curContext is DocumentEditors wEditors && wEditors.IsAutotext )
        {
          return;
        }

        cmbFieldType.Items.Add( typeof( UserInputField ).Name );
        cmbFieldType.Items.Add( typeof( InternalField ).Name );

      }


    }

    /// <summary>
    /// Resets the editor for the chosen type. Name and display are re-enabled and Allow user
    /// updates is disabled, and each branch turns on only what its type uses.
    /// </summary>
    private void cmbFieldType_SelectedIndexChanged( object sender, EventArgs e )
    {
      txtName.Enabled = true;
      txtDisplay.Enabled = true;
      txtDisplay.Text = txtDisplay.Text.Trim();
      cbxAllowUserUpdates.Enabled = false;

      if ( cmbFieldType.SelectedItem != null )
      {
        if ( cmbFieldType.SelectedItem.ToString() == typeof( JumpPointField ).Name )
        {
          txtName.Text = "";
          txtDisplay.Text = "";
          chkVoiceEnabled.Enabled = true;
          ultraGroupBox3.Enabled = false;
        }
        else if ( cmbFieldType.SelectedItem.ToString() == typeof( UserInputField ).Name )
        {
          txtName.Text = "";
          txtDisplay.Text = "";
          chkVoiceEnabled.Enabled = true;
          ultraGroupBox3.Enabled = false;
        }
        else if ( cmbFieldType.SelectedItem.ToString() == typeof( DataField ).Name )
        {
          // Clearing sets SelectedIndex to -1, so the check below always selects the first
          // container, which in turn fills the data sources.
          cmbContainer.Items.Clear();

          string[] containers = DSOHelper.GetDwNamesFromDwcXml( "STND_REPORT_ITEMS.dwc" );

          foreach ( string s in containers )
          {
            // Only the text before the first carriage return of each name is kept.
            cmbContainer.Items.Add( s.Split( '\r' )[0] );
          }

          if ( cmbContainer.SelectedIndex == -1 ) cmbContainer.SelectedIndex = 0;

          chkVoiceEnabled.Enabled = false;
          ultraGroupBox3.Enabled = true;
          cbxAllowUserUpdates.Enabled = true;
        }
        else if ( cmbFieldType.SelectedItem.ToString() == typeof( InternalField ).Name )
        {
          // InternalField takes its name from the data source, so name and display are not
          // editable, and its single container is fixed.
          txtName.Enabled = false;
          txtDisplay.Enabled = false;
          cmbContainer.Items.Clear();
          cmbContainer.Items.Add( "System Fields" );

          if ( cmbContainer.SelectedIndex == -1 ) cmbContainer.SelectedIndex = 0;

          chkVoiceEnabled.Enabled = false;
          ultraGroupBox3.Enabled = true;
        }
      }
      FieldValueChanged();
    }

    /// <summary>
    /// Maps a type name from cmbFieldType to a new empty field; any other string yields null.
    /// </summary>
    private Field CreateFieldInstance( string aFieldType )
    {
      Field f = null;
      if ( aFieldType == typeof( JumpPointField ).Name )
      {
        f = new JumpPointField();
      }
      else if ( aFieldType == typeof( UserInputField ).Name )
      {
        f = new UserInputField();
      }
      else if ( aFieldType == typeof( DataField ).Name )
      {
        f = new DataField();
      }
      else if ( aFieldType == typeof( InternalField ).Name )
      {
        f = new InternalField();
      }
      return f;
    }

    private void cmbDataSource_SelectedIndexChanged( object sender, EventArgs e )
    {
      // Example: data source "Accession" with DataField gives name "Accession" and display
      // "{Accession}". InternalField gets a single space, which InsertField keeps.
      txtName.Text = cmbDataSource.SelectedItem.ToString();

      if ( cmbFieldType.SelectedItem.ToString() == typeof( DataField ).Name )
        txtDisplay.Text = "{" + cmbDataSource.SelectedItem.ToString() + "}";
      else if ( cmbFieldType.SelectedItem.ToString() == typeof( InternalField ).Name )
        txtDisplay.Text = " ";

      FieldValueChanged();
    }

    private void cmbContainer_SelectedIndexChanged( object sender, EventArgs e )
    {
      FieldValueChanged();
      // The data source list is rebuilt for every container change, so an earlier selection never
      // carries over.
      cmbDataSource.Items.Clear();

      if ( cmbFieldType.SelectedItem.ToString() == typeof( InternalField ).Name )
      {
        // InternalField offers a fixed list of nine names instead of reading the document.
        cmbDataSource.Items.Add( "Addendum-Title" );
        cmbDataSource.Items.Add( "Addendum-Approved" );
        cmbDataSource.Items.Add( "Addendum" );
        cmbDataSource.Items.Add( "Addendum-Signature" );
        cmbDataSource.Items.Add( "Preliminary-Report-Warning" );
        cmbDataSource.Items.Add( "Body" );
        cmbDataSource.Items.Add( "Carbon-Copy" );
        cmbDataSource.Items.Add( "Images" );
        cmbDataSource.Items.Add( "Report-Status" );
      }
      else if ( cmbFieldType.SelectedItem.ToString() == typeof( DataField ).Name )
      {
        var nodes = new List<string>();

        foreach ( string n in _Wp.ValidNodes )
        {
          // Container names are matched with spaces removed, and the part after the first dot is
          // kept. Example: container "Exam Info" matches node "ExamInfo.Accession" and adds
          // "Accession".
          if ( n.Contains( cmbContainer.SelectedItem.ToString().Replace( " ", "" ) ) )
            nodes.Add( n.Split( '.' )[1] );
        }
        cmbDataSource.Items.AddRange( nodes.ToArray() );
      }

      // Selecting the first entry fills the name and display text through
      // cmbDataSource_SelectedIndexChanged. An empty list is left without a selection.
      if ( cmbDataSource.SelectedIndex == -1 && cmbDataSource.Items.Count > 0 ) cmbDataSource.SelectedIndex = 0;
    }

    private void txtName_TextChanged( object sender, EventArgs e )
    {
      FieldValueChanged();
    }

    private void txtDisplay_TextChanged( object sender, EventArgs e )
    {
      FieldValueChanged();
    }

    private void chkVoiceEnabled_CheckedChanged( object sender, EventArgs e )
    {
      FieldValueChanged();
    }

    private void cbxAllowUserUpdates_CheckedChanged( object sender, EventArgs e )
    {
      FieldValueChanged();
    }

    private void btnUpdate_Click( object sender, EventArgs e )
    {
      // Update is a delete followed by an insert, in this order. The field chosen in the tree is
      // removed first, then the edited values are inserted at the cursor. This only replaces the
      // same field because FieldValueChanged enables Update only when the tree field is the field
      // under the cursor. When the insert is refused, the removed field is put back in its place.
      Field wRemoved = documentMapViewer1.ActiveNode == null ? null : _Wp.DocumentMap.GetFieldById( documentMapViewer1.ActiveNode.Key );
      btnRemove.PerformClick();
      // Counted after the removal, so an unchanged count after the insert click means
      // btnInsert_Click returned without inserting.
      int iFieldCount = _Wp.DocumentMap.Fields.Count;
      btnInsert.PerformClick();
      if ( wRemoved != null && _Wp.DocumentMap.Fields.Count == iFieldCount )
      {
        _Wp.InsertField( ref wRemoved );
        documentMapViewer1.LoadJumpPoints();
      }
    }

    #endregion

    #region Genericized Events

    /// <summary>
    /// Widens the drop-down to fit the entry with the most characters. The pixel width of that
    /// entry plus 10 px is used, so an empty list gives 10.
    /// </summary>
    private void comboBox_DropDown( object sender, EventArgs e )
    {
      //Set the width of the dropdown so that it fits the longest item 
      ComboBox senderComboBox = sender as ComboBox;
      Graphics g = this.CreateGraphics();
      int width = 0;
      int length = 0;

      foreach ( String s in senderComboBox.Items )
      {
        if ( s.Length > length )
        {
          length = s.Length;
          width = (int)g.MeasureString( s, senderComboBox.Font ).Width;
        }
      }
      senderComboBox.DropDownWidth = width + 10;

      //dispose
      g.Dispose();
      g = null;
    }


    #endregion
    #region IComponent Interface

    /// <summary>
    /// The container that InitializeComponent fills with the image list and tooltip; Dispose
    /// releases it.
    /// </summary>
    public System.ComponentModel.IContainer Components
    {
      get
      {
        return this.components;
      }
    }

    protected override void Dispose( bool disposing )
    {
      Logger.Log( 101856 );
      if ( documentMapViewer1 != null )
      {
        // A new delegate for the same target and method removes the handler added in the
        // constructor.
        documentMapViewer1.FieldSelected -= new r2ReportingController.Controls.DocumentMapViewer.FieldEventHandler( documentMapViewer1_FieldSelected );
      }
      // Dropped whether or not disposing, so this control no longer holds the reporting system.
      _Wp = null;

      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion

    /// <summary>
    /// Builds the child controls and wires their events. Update and Allow user updates start
    /// disabled, and all combo boxes are sorted drop-down lists, so only listed values can be
    /// chosen.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JumpPointControl));
            this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.imglFieldTree = new System.Windows.Forms.ImageList(this.components);
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraGroupBox3 = new Infragistics.Win.Misc.UltraGroupBox();
            this.cmbContainer = new System.Windows.Forms.ComboBox();
            this.cmbDataSource = new System.Windows.Forms.ComboBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.lblContainer = new System.Windows.Forms.Label();
            this.cmbFieldType = new System.Windows.Forms.ComboBox();
            this.lblDisplayText = new System.Windows.Forms.Label();
            this.chkVoiceEnabled = new System.Windows.Forms.CheckBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtDisplay = new System.Windows.Forms.MaskedTextBox();
            this.txtName = new System.Windows.Forms.MaskedTextBox();
            this.btnInsert = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblFieldType = new System.Windows.Forms.Label();
            this.cbxAllowUserUpdates = new System.Windows.Forms.CheckBox();
            this.ttPleaseUpdate = new System.Windows.Forms.ToolTip(this.components);
            this.documentMapViewer1 = new r2ReportingController.Controls.DocumentMapViewer();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
            this.ultraGroupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).BeginInit();
            this.ultraGroupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraGroupBox2
            // 
            this.ultraGroupBox2.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.HeaderLine;
            this.ultraGroupBox2.Controls.Add(this.documentMapViewer1);
            this.ultraGroupBox2.Controls.Add(this.btnRemove);
            this.ultraGroupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGroupBox2.Location = new System.Drawing.Point(0, 265);
            this.ultraGroupBox2.Name = "ultraGroupBox2";
            this.ultraGroupBox2.Size = new System.Drawing.Size(225, 356);
            this.ultraGroupBox2.TabIndex = 9;
            this.ultraGroupBox2.Text = "Fields";
            this.ultraGroupBox2.UseAppStyling = false;
            // 
            // btnRemove
            // 
            this.btnRemove.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnRemove.Location = new System.Drawing.Point(1, 332);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(223, 23);
            this.btnRemove.TabIndex = 6;
            this.btnRemove.Text = "Delete";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // imglFieldTree
            // 
            this.imglFieldTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglFieldTree.ImageStream")));
            this.imglFieldTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imglFieldTree.Images.SetKeyName(0, "UserInput1");
            this.imglFieldTree.Images.SetKeyName(1, "UserInput2");
            this.imglFieldTree.Images.SetKeyName(2, "JumpPoint");
            this.imglFieldTree.Images.SetKeyName(3, "Data");
            this.imglFieldTree.Images.SetKeyName(4, "System");
            this.imglFieldTree.Images.SetKeyName(5, "VoiceEnabled");
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.HeaderLine;
            this.ultraGroupBox1.Controls.Add(this.ultraGroupBox3);
            this.ultraGroupBox1.Controls.Add(this.cmbFieldType);
            this.ultraGroupBox1.Controls.Add(this.lblDisplayText);
            this.ultraGroupBox1.Controls.Add(this.chkVoiceEnabled);
            this.ultraGroupBox1.Controls.Add(this.lblName);
            this.ultraGroupBox1.Controls.Add(this.txtDisplay);
            this.ultraGroupBox1.Controls.Add(this.txtName);
            this.ultraGroupBox1.Controls.Add(this.btnInsert);
            this.ultraGroupBox1.Controls.Add(this.btnUpdate);
            this.ultraGroupBox1.Controls.Add(this.lblFieldType);
            this.ultraGroupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraGroupBox1.Location = new System.Drawing.Point(0, 0);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(225, 265);
            this.ultraGroupBox1.TabIndex = 8;
            this.ultraGroupBox1.Text = "Insert / Edit Fields";
            this.ultraGroupBox1.UseAppStyling = false;
            // 
            // ultraGroupBox3
            // 
            this.ultraGroupBox3.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.HeaderLine;
            this.ultraGroupBox3.Controls.Add(this.cmbContainer);
            this.ultraGroupBox3.Controls.Add(this.cmbDataSource);
            this.ultraGroupBox3.Controls.Add(this.lblDataSource);
            this.ultraGroupBox3.Controls.Add(this.lblContainer);
            this.ultraGroupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ultraGroupBox3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGroupBox3.Location = new System.Drawing.Point(1, 142);
            this.ultraGroupBox3.Name = "ultraGroupBox3";
            this.ultraGroupBox3.Size = new System.Drawing.Size(223, 76);
            this.ultraGroupBox3.TabIndex = 12;
            this.ultraGroupBox3.Text = "Data Mapping";
            this.ultraGroupBox3.UseAppStyling = false;
            // 
            // cmbContainer
            // 
            this.cmbContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbContainer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbContainer.FormattingEnabled = true;
            this.cmbContainer.Location = new System.Drawing.Point(74, 19);
            this.cmbContainer.Name = "cmbContainer";
            this.cmbContainer.Size = new System.Drawing.Size(143, 21);
            this.cmbContainer.Sorted = true;
            this.cmbContainer.TabIndex = 10;
            this.cmbContainer.DropDown += new System.EventHandler(this.comboBox_DropDown);
            this.cmbContainer.SelectedIndexChanged += new System.EventHandler(this.cmbContainer_SelectedIndexChanged);
            // 
            // cmbDataSource
            // 
            this.cmbDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataSource.FormattingEnabled = true;
            this.cmbDataSource.Location = new System.Drawing.Point(74, 42);
            this.cmbDataSource.Name = "cmbDataSource";
            this.cmbDataSource.Size = new System.Drawing.Size(143, 21);
            this.cmbDataSource.Sorted = true;
            this.cmbDataSource.TabIndex = 10;
            this.cmbDataSource.DropDown += new System.EventHandler(this.comboBox_DropDown);
            this.cmbDataSource.SelectedIndexChanged += new System.EventHandler(this.cmbDataSource_SelectedIndexChanged);
            // 
            // lblDataSource
            // 
            this.lblDataSource.AutoSize = true;
            this.lblDataSource.Location = new System.Drawing.Point(5, 45);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(35, 13);
            this.lblDataSource.TabIndex = 3;
            this.lblDataSource.Text = "Field :";
            // 
            // lblContainer
            // 
            this.lblContainer.AutoSize = true;
            this.lblContainer.Location = new System.Drawing.Point(5, 22);
            this.lblContainer.Name = "lblContainer";
            this.lblContainer.Size = new System.Drawing.Size(58, 13);
            this.lblContainer.TabIndex = 3;
            this.lblContainer.Text = "Container :";
            // 
            // cmbFieldType
            // 
            this.cmbFieldType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFieldType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFieldType.FormattingEnabled = true;
            this.cmbFieldType.Location = new System.Drawing.Point(77, 19);
            this.cmbFieldType.Name = "cmbFieldType";
            this.cmbFieldType.Size = new System.Drawing.Size(143, 21);
            this.cmbFieldType.Sorted = true;
            this.cmbFieldType.TabIndex = 10;
            this.cmbFieldType.DropDown += new System.EventHandler(this.comboBox_DropDown);
            this.cmbFieldType.SelectedIndexChanged += new System.EventHandler(this.cmbFieldType_SelectedIndexChanged);
            // 
            // lblDisplayText
            // 
            this.lblDisplayText.AutoSize = true;
            this.lblDisplayText.Location = new System.Drawing.Point(5, 75);
            this.lblDisplayText.Name = "lblDisplayText";
            this.lblDisplayText.Size = new System.Drawing.Size(71, 13);
            this.lblDisplayText.TabIndex = 9;
            this.lblDisplayText.Text = "Display Text :";
            // 
            // chkVoiceEnabled
            // 
            this.chkVoiceEnabled.AutoSize = true;
            this.chkVoiceEnabled.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkVoiceEnabled.Location = new System.Drawing.Point(5, 98);
            this.chkVoiceEnabled.Name = "chkVoiceEnabled";
            this.chkVoiceEnabled.Size = new System.Drawing.Size(95, 17);
            this.chkVoiceEnabled.TabIndex = 3;
            this.chkVoiceEnabled.Text = "Voice Enabled";
            this.chkVoiceEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkVoiceEnabled.UseVisualStyleBackColor = true;
            this.chkVoiceEnabled.CheckedChanged += new System.EventHandler(this.chkVoiceEnabled_CheckedChanged);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(5, 49);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(41, 13);
            this.lblName.TabIndex = 3;
            this.lblName.Text = "Name :";
            // 
            // txtDisplay
            // 
            this.txtDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDisplay.Location = new System.Drawing.Point(77, 72);
            this.txtDisplay.Name = "txtDisplay";
            this.txtDisplay.PromptChar = ' ';
            this.txtDisplay.Size = new System.Drawing.Size(143, 20);
            this.txtDisplay.TabIndex = 2;
            this.txtDisplay.TextChanged += new System.EventHandler(this.txtDisplay_TextChanged);
            this.txtDisplay.Enter += new System.EventHandler(this.SelectTextOn_Enter);
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(77, 46);
            this.txtName.Name = "txtName";
            this.txtName.PromptChar = ' ';
            this.txtName.Size = new System.Drawing.Size(143, 20);
            this.txtName.TabIndex = 1;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            this.txtName.Enter += new System.EventHandler(this.SelectTextOn_Enter);
            // 
            // btnInsert
            // 
            this.btnInsert.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnInsert.Location = new System.Drawing.Point(1, 218);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new System.Drawing.Size(223, 23);
            this.btnInsert.TabIndex = 4;
            this.btnInsert.Text = "Insert";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Location = new System.Drawing.Point(1, 241);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(223, 23);
            this.btnUpdate.TabIndex = 4;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblFieldType
            // 
            this.lblFieldType.AutoSize = true;
            this.lblFieldType.Location = new System.Drawing.Point(4, 22);
            this.lblFieldType.Name = "lblFieldType";
            this.lblFieldType.Size = new System.Drawing.Size(37, 13);
            this.lblFieldType.TabIndex = 3;
            this.lblFieldType.Text = "Type :";
            // 
            // cbxAllowUserUpdates
            // 
            this.cbxAllowUserUpdates.AutoSize = true;
            this.cbxAllowUserUpdates.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxAllowUserUpdates.Enabled = false;
            this.cbxAllowUserUpdates.Location = new System.Drawing.Point(5, 121);
            this.cbxAllowUserUpdates.Name = "cbxAllowUserUpdates";
            this.cbxAllowUserUpdates.Size = new System.Drawing.Size(152, 17);
            this.cbxAllowUserUpdates.TabIndex = 10;
            this.cbxAllowUserUpdates.Text = "Allow user manual updates";
            this.cbxAllowUserUpdates.UseVisualStyleBackColor = true;
            this.cbxAllowUserUpdates.CheckedChanged += new System.EventHandler(this.cbxAllowUserUpdates_CheckedChanged);
            // 
            // ttPleaseUpdate
            // 
            this.ttPleaseUpdate.IsBalloon = true;
            // 
            // documentMapViewer1
            // 
            this.documentMapViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentMapViewer1.Location = new System.Drawing.Point(1, 16);
            this.documentMapViewer1.Name = "documentMapViewer1";
            this.documentMapViewer1.ShowOnlyEditableFields = false;
            this.documentMapViewer1.Size = new System.Drawing.Size(223, 316);
            this.documentMapViewer1.TabIndex = 8;
            this.documentMapViewer1.Wp = null;
            // 
            // JumpPointControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.cbxAllowUserUpdates);
            this.Controls.Add(this.ultraGroupBox2);
            this.Controls.Add(this.ultraGroupBox1);
            this.Name = "JumpPointControl";
            this.Size = new System.Drawing.Size(225, 621);
            this.Load += new System.EventHandler(this.JumpPointControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
            this.ultraGroupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox3)).EndInit();
            this.ultraGroupBox3.ResumeLayout(false);
            this.ultraGroupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }
  }
}
