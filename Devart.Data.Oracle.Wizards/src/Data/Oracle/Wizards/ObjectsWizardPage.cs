/*
 * Shows Oracle object types from the data dictionary in a check-box tree and records which types
 * and attributes the user picks. On activation it opens the wizard's connection, fills the owner
 * list, and loads types for one owner or for all owners. Type lists are cached on the wizard, so
 * returning to the page reuses the same instances and can re-apply an earlier selection by
 * instance. Attribute nodes load lazily, the first time a type node is expanded or restored. A
 * nested helper sends native tree-view messages to show a third, mixed check state and to force
 * expand buttons before child nodes exist.
 */
namespace Devart.Data.Oracle.Wizards
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Data.Common;
  using System.Drawing;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using Devart.Data.Oracle;
  using Devart.Common.Design.WizardBase;
  using System.Runtime.InteropServices;

  internal class ObjectsWizardPage : InteriorPage
  {
    private const int StatusNotCreate = 0;
    private const int StatusCreateProcess = 1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.RadioButton rbAll;
    private System.Windows.Forms.RadioButton rbUser;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Taken from the wizard in OnActivate and shared by DisplayTypes and FixNodeCheckState, both
    /// of which assume OnActivate has already run.
    /// </summary>
    OracleConnection conn = null;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.TreeView tvObjects;
    private System.Windows.Forms.ComboBox cbUsers;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.ImageList imageList2;
    /// <summary>
    /// Session user read in OnActivate and used as the owner first shown in the combo box.
    /// </summary>
    String oldUser = "";

    #region Constructors / Destructors
    public ObjectsWizardPage(Wizard wizard)
      : base(wizard)
    {
      this.InitializeComponent();
      // Makes imageList2 the tree's state image list, so native state indexes 1 to 3 (unchecked,
      // checked, mixed) draw from it. It must follow InitializeComponent, because both controls
      // must exist before their handles are read.
      TreeViewNative.SetImageList(tvObjects, imageList2);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Methods
    /// <summary>
    /// Collects checked top-level nodes keyed by their text, rewriting each entry's Columns to the
    /// names of its checked attribute nodes. A type that was never expanded has no child nodes, so
    /// its Columns ends up empty, which SetCheckedObject reads as all attributes.
    /// </summary>
    private SortedList GetCheckedObject()
    {
      SortedList res = new SortedList();

      for (int i = 0; i < tvObjects.Nodes.Count; i++)
      {
        TreeNode node = tvObjects.Nodes[i];
        if (node.Checked)
        {
          ObjectTypeInfo objRef = (ObjectTypeInfo)node.Tag;
          // SortedList.Add throws on a duplicate key; OnDeactivate catches the exception and stays
          // on the page.
          res.Add(objRef.ToString(), node.Tag);
          if (objRef.Columns == null)
            objRef.Columns = new ArrayList();
          objRef.Columns.Clear();
          for (int j = 0; j < node.Nodes.Count; j++)
            if (node.Nodes[j].Checked)
              objRef.Columns.Add(node.Nodes[j].Text);
        }
      }
      return res;
    }


    /// <summary>
    /// Re-applies a stored selection to the rebuilt tree by matching each node's Tag against the
    /// stored objects. This finds nodes because DisplayTypes reuses the cached ObjectTypeInfo
    /// instances, and GetCheckedObject stores those same instances.
    /// </summary>
    private void SetCheckedObject(SortedList objects)
    {
      if (objects == null)
        return;
      foreach (ObjectTypeInfo objRef in objects.Values)
      {
        objRef.ToString();
        for (int i = 0; i < tvObjects.Nodes.Count; i++)
        {
          TreeNode node = tvObjects.Nodes[i];
          ObjectTypeInfo objRef1 = (ObjectTypeInfo)node.Tag;
          if (objRef1 == objRef)
          {
            node.Checked = true;
            if (objRef1.Columns != null)
            {
              // Loads the attribute nodes so the saved Columns can be applied; if they are already
              // loaded, this does nothing.
              this.FixNodeCheckState(node);
              for (int j = 0; j < node.Nodes.Count; j++)
              {
                bool isCheckedNode = false;
                foreach (string columnName in objRef1.Columns)
                {
                  if (node.Nodes[j].Text == columnName)
                    isCheckedNode = true;
                }
                // An empty Columns list checks every attribute. Example: Columns {"A"} with
                // attributes A and B checks only A, while Columns {} checks both.
                node.Nodes[j].Checked = isCheckedNode || (objRef1.Columns.Count == 0);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only a forward move saves the selection into StorageClass. Returning false keeps the wizard
    /// on this page, both when nothing is checked and when an exception occurs.
    /// </summary>
    protected override bool OnDeactivate(bool forward)
    {
      try
      {
        if (forward)
        {
          OracleObjectWizard stClass = ((GeneratorOptions)Wizard).StorageClass;
          stClass.ObjectTypes = this.GetCheckedObject();
          if (stClass.ObjectTypes.Count == 0)
          {
            MessageBox.Show("Please select at least one Oracle object.", "dotConnect for Oracle");
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        Wizard.ShowErrorMessage(ex.Message);
        return false;
      }
      return base.OnDeactivate(forward);
    }


    /// <summary>
    /// Rebuilds the tree from selObj, a list held by the wizard, and queries only when that list is
    /// empty. Switching modes or revisiting the page therefore shows cached objects, while clearing
    /// the list forces a reload. ownerName is bound to :OWNER when it is not null.
    /// </summary>
    private void DisplayTypes(String sqlString, SortedList selObj, string ownerName)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        tvObjects.Nodes.Clear();
        if (selObj.Count == 0)
        {
          ((GeneratorOptions)Wizard).UserId = conn.UserId;
          ((GeneratorOptions)Wizard).Server = conn.Server;
          using (OracleCommand command = new OracleCommand(sqlString, conn))
          {
            if (ownerName != null)
              command.Parameters.Add(new OracleParameter("OWNER", ownerName));
            using (OracleDataReader reader = command.ExecuteReader())
            {
              selObj.Clear();
              ObjectTypeInfo objectRef = null;
              while (reader.Read())
              {
                String owner = OracleUtils.QuoteIfNeed(reader.GetString(0));
                String typeName = OracleUtils.QuoteIfNeed(reader.GetString(1));
                String name;
                // Keys have the form OWNER.TYPE, or just TYPE when the owner is empty; SortedList
                // keeps them ordered, and that order is the order of the nodes.
                if (owner == null || owner == "")
                  name = typeName;
                else
                  name = owner + "." + typeName;
                objectRef = new ObjectTypeInfo();
                objectRef.Owner = owner;
                objectRef.TypeName = typeName;
                selObj.Add(name, objectRef);
              }
            }
          }
        }

        foreach (DictionaryEntry entry in selObj)
        {
          ObjectTypeInfo objectRef = (ObjectTypeInfo)entry.Value;
          TreeNode newchildNode = new TreeNode(objectRef.ToString(), 0, 0);
          newchildNode.Tag = objectRef;
          tvObjects.Nodes.Add(newchildNode);
          // Gives the node an expand button before any attribute node exists, so expanding it
          // raises BeforeExpand, which loads the attributes.
          TreeViewNative.SetNodeChecked(newchildNode, true);
        }

        if (tvObjects.Nodes.Count > 0)
          tvObjects.SelectedNode = tvObjects.Nodes[0];
      }
      catch (Exception ex)
      {
        Wizard.ShowErrorMessage(ex.Message);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectsWizardPage));
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.rbAll = new System.Windows.Forms.RadioButton();
      this.rbUser = new System.Windows.Forms.RadioButton();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.tvObjects = new System.Windows.Forms.TreeView();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.cbUsers = new System.Windows.Forms.ComboBox();
      this.imageList2 = new System.Windows.Forms.ImageList(this.components);
      this.pnHeader.SuspendLayout();
      this.pnPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // pnHeader
      // 
      this.pnHeader.Controls.Add(this.pictureBox1);
      this.pnHeader.Controls.SetChildIndex(this.pictureBox1, 0);
      this.pnHeader.Controls.SetChildIndex(this.lbHeaderTitle, 0);
      this.pnHeader.Controls.SetChildIndex(this.lbHeaderSubtitle, 0);
      // 
      // pnPage
      // 
      this.pnPage.Controls.Add(this.cbUsers);
      this.pnPage.Controls.Add(this.tvObjects);
      this.pnPage.Controls.Add(this.label3);
      this.pnPage.Controls.Add(this.label2);
      this.pnPage.Controls.Add(this.rbAll);
      this.pnPage.Controls.Add(this.rbUser);
      // 
      // lbHeaderTitle
      // 
      this.lbHeaderTitle.Size = new System.Drawing.Size(116, 13);
      this.lbHeaderTitle.Text = "Choose Oracle type";
      // 
      // lbHeaderSubtitle
      // 
      this.lbHeaderSubtitle.Size = new System.Drawing.Size(358, 32);
      this.lbHeaderSubtitle.Text = "From list below choose Oracle types to create wrapper class for.";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(16, 8);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(92, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "&Available Objects:";
      // 
      // label3
      // 
      this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.label3.AutoSize = true;
      this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label3.Location = new System.Drawing.Point(288, 24);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(164, 13);
      this.label3.TabIndex = 5;
      this.label3.Text = "What Oracle types to show?";
      // 
      // rbAll
      // 
      this.rbAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.rbAll.Location = new System.Drawing.Point(291, 49);
      this.rbAll.Name = "rbAll";
      this.rbAll.Size = new System.Drawing.Size(104, 24);
      this.rbAll.TabIndex = 7;
      this.rbAll.Text = "&All";
      this.rbAll.CheckedChanged += new System.EventHandler(this.rbAll_CheckedChanged);
      // 
      // rbUser
      // 
      this.rbUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.rbUser.Checked = true;
      this.rbUser.Location = new System.Drawing.Point(291, 71);
      this.rbUser.Name = "rbUser";
      this.rbUser.Size = new System.Drawing.Size(104, 24);
      this.rbUser.TabIndex = 6;
      this.rbUser.TabStop = true;
      this.rbUser.Text = "&User";
      this.rbUser.CheckedChanged += new System.EventHandler(this.rbUser_CheckedChanged);
      // 
      // pictureBox1
      // 
      this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardChoose")));
      this.pictureBox1.Location = new System.Drawing.Point(404, 3);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(85, 50);
      this.pictureBox1.TabIndex = 3;
      this.pictureBox1.TabStop = false;
      // 
      // tvObjects
      // 
      this.tvObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
          | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.tvObjects.CheckBoxes = true;
      this.tvObjects.HideSelection = false;
      this.tvObjects.ImageIndex = 0;
      this.tvObjects.ImageList = this.imageList1;
      this.tvObjects.Location = new System.Drawing.Point(16, 24);
      this.tvObjects.Name = "tvObjects";
      this.tvObjects.SelectedImageIndex = 0;
      this.tvObjects.Size = new System.Drawing.Size(264, 224);
      this.tvObjects.TabIndex = 6;
      this.tvObjects.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvObjects_BeforeCheck);
      this.tvObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);
      this.tvObjects.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvObjects_BeforeExpand);
      this.tvObjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvObjects_MouseDown);
      this.tvObjects.Click += new System.EventHandler(this.tvObjects_Click);
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
      this.imageList1.Images.SetKeyName(0, "");
      this.imageList1.Images.SetKeyName(1, "");
      // 
      // cbUsers
      // 
      this.cbUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbUsers.Location = new System.Drawing.Point(303, 93);
      this.cbUsers.Name = "cbUsers";
      this.cbUsers.Size = new System.Drawing.Size(121, 21);
      this.cbUsers.TabIndex = 8;
      this.cbUsers.SelectionChangeCommitted += new System.EventHandler(this.cbUsers_SelectionChangeCommitted);
      // 
      // imageList2
      // 
      this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilState.ImageStream")));
      this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList2.Images.SetKeyName(0, "");
      this.imageList2.Images.SetKeyName(1, "");
      this.imageList2.Images.SetKeyName(2, "");
      this.imageList2.Images.SetKeyName(3, "");
      // 
      // ObjectsWizStep2Page
      // 
      this.Name = "ObjectsWizStep2Page";
      this.pnHeader.ResumeLayout(false);
      this.pnHeader.PerformLayout();
      this.pnPage.ResumeLayout(false);
      this.pnPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
    }


    /// <summary>
    /// Opens the connection, rejects TimesTen servers, and fills the owner list from the first
    /// column of the "users" schema collection. It selects the session user, fills the tree, and
    /// re-applies the selection stored on the wizard. Any failure is shown and keeps the page from
    /// activating.
    /// </summary>
    protected override bool OnActivate(bool forward)
    {
       Cursor.Current = Cursors.WaitCursor;
        try
        {
            conn = ((GeneratorOptions)Wizard).Connection;
            conn.Open();
             
            if(conn.ServerType == OracleServerType.OracleTimesTen )
               throw new NotSupportedException("Oracle TimesTen is not supported.");

            DataTable usersTable = conn.GetSchema("users");
            cbUsers.Items.Clear();
            int i;
            for (i = 0; i < usersTable.Rows.Count; i++)
            {
                cbUsers.Items.Add(usersTable.Rows[i][0]);
            }
            OracleCommand command = new OracleCommand("SELECT USER FROM DUAL", conn);
            oldUser = (string)command.ExecuteScalar();
            cbUsers.Text = oldUser;
            // Called directly so the tree is filled on activation; it loads types only while the
            // User option is checked.
            rbUser_CheckedChanged(rbUser, new EventArgs());

            SetCheckedObject(((GeneratorOptions)Wizard).StorageClass.ObjectTypes);
        }
        catch (Exception ex)
        {
            Wizard.ShowErrorMessage(ex.Message);
            return false;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
      return base.OnActivate(forward);
    }


    /// <summary>
    /// CheckedChanged fires on both checking and unchecking, so loading is guarded by
    /// rbUser.Checked. The query returns complete OBJECT types of the owner named in cbUsers.Text,
    /// ordered by owner and then name.
    /// </summary>
    private void rbUser_CheckedChanged(object sender, System.EventArgs e)
    {
      cbUsers.Enabled = true;
      if (rbUser.Checked)
      {
        string cmsText = @"SELECT DISTINCT o.OWNER owner, o.type_name FROM sys.ALL_TYPES o
          WHERE o.TYPECODE = 'OBJECT' AND INCOMPLETE <> 'YES' AND o.OWNER = :OWNER
ORDER BY 1,2";
        DisplayTypes(cmsText, ((GeneratorOptions)Wizard).GetSelectedUserTypes(), cbUsers.Text);
      }
    }

    /// <summary>
    /// Lists complete OBJECT types of every owner in ALL_TYPES and disables the owner combo; the
    /// null owner means no parameter is bound.
    /// </summary>
    private void rbAll_CheckedChanged(object sender, System.EventArgs e)
    {
      this.cbUsers.Enabled = false;
      if (rbAll.Checked)
      {
        string cmsText = @"SELECT DISTINCT o.OWNER owner, o.type_name attr FROM sys.ALL_TYPES o
          WHERE o.TYPECODE = 'OBJECT' AND INCOMPLETE <> 'YES'
ORDER BY 1,2";
        DisplayTypes(cmsText, ((GeneratorOptions)Wizard).GetAllObjectTypes(), null);
      }
    }

    private void tvObjects_Click(object sender, System.EventArgs e)
    {
    }

    private void tvObjects_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
    {
    }

    /// <summary>
    /// Selects the node under the pointer on any mouse button, so a right click or a click on a
    /// check box also moves the selection.
    /// </summary>
    private void tvObjects_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      TreeNode curNode = tvObjects.GetNodeAt(e.X, e.Y);
      if (curNode != null)
        tvObjects.SelectedNode = curNode;
    }

    /// <summary>
    /// Sets the parent's native check state from its children: Checked if all are checked,
    /// Unchecked if none are, otherwise Mixed. Example: two of three attribute nodes checked makes
    /// the type node Mixed. A top-level node has no parent and is left unchanged.
    /// </summary>
    static private void FixChildNodeCheckState(TreeNode Node)
    {
      TreeNode parentNode = Node.Parent;
      if (parentNode == null)
        return;
      bool isChectToUnchek = true;
      bool isNotCheckToCheck = true;

      foreach (TreeNode node in parentNode.Nodes)
      {
        if (node.Checked)
          isNotCheckToCheck = false;
        else
          isChectToUnchek = false;
      }
      if (isChectToUnchek)
      {
        TreeViewNative.SetNodeCheckState(parentNode, TreeViewNative.CheckState.Checked);
        return;
      }
      if (isNotCheckToCheck)
      {
        TreeViewNative.SetNodeCheckState(parentNode, TreeViewNative.CheckState.Unchecked);
        return;
      }
      TreeViewNative.SetNodeCheckState(parentNode, TreeViewNative.CheckState.Mixed);
    }

    /// <summary>
    /// Pushes the node's new state down to each attribute node, then refreshes its parent. For a
    /// type node the refresh returns at once; for an attribute node it recomputes the type node's
    /// three-way state.
    /// </summary>
    private void tvObjects_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
    {
      foreach (TreeNode node in e.Node.Nodes)
      {
        if (e.Node.Checked)
          TreeViewNative.SetNodeCheckState(node, TreeViewNative.CheckState.Checked);
        else
          TreeViewNative.SetNodeCheckState(node, TreeViewNative.CheckState.Unchecked);
      }
      FixChildNodeCheckState(e.Node);
    }

    /// <summary>
    /// Loads a type node's attributes only once, since a node that already has children returns at
    /// once. Each name is appended to AllColumns and added as a child that shares the parent's Tag
    /// and check state.
    /// </summary>
    private void FixNodeCheckState(TreeNode Node)
    {
      if (Node.Nodes == null || Node.Nodes.Count > 0)
        return;
      ObjectTypeInfo objRef = (ObjectTypeInfo)Node.Tag;
      if (objRef.AllColumns == null)
        objRef.AllColumns = new ArrayList();
      TreeViewNative.CheckState state = Node.Checked ? TreeViewNative.CheckState.Checked : TreeViewNative.CheckState.Unchecked;
      using (OracleCommand Command = new OracleCommand(@"SELECT DISTINCT a.ATTR_NAME attr FROM SYS.ALL_TYPE_ATTRS a
          WHERE a.TYPE_NAME = :TYPE_name AND a.OWNER = :OWNER
ORDER BY 1", conn))
      {
        // DeriveParameters builds the parameters from the statement, and the next two lines depend
        // on :TYPE_name coming first and :OWNER second. The names were quoted for display by
        // QuoteIfNeed, so they are unquoted before binding.
        OracleCommandBuilder.DeriveParameters(Command);
        Command.Parameters[0].Value = OracleUtils.UnQuote(objRef.TypeName);
        Command.Parameters[1].Value = OracleUtils.UnQuote(objRef.Owner);
        using (OracleDataReader reader = Command.ExecuteReader())
          while (reader.Read())
          {
            string ColumnName = OracleUtils.QuoteIfNeed((string)reader.GetValue(0));
            objRef.AllColumns.Add(ColumnName);
            TreeNode newchildNode = new TreeNode(ColumnName, 1, 1);
            newchildNode.Tag = objRef;
            newchildNode.Checked = Node.Checked;
            Node.Nodes.Add(newchildNode);
            TreeViewNative.SetNodeCheckState(newchildNode, state);
            // Removes the expand button from the attribute node, which has no children of its own.
            TreeViewNative.SetNodeChecked(newchildNode, false);
          }
      }
      // A type with no attributes loses the expand button that DisplayTypes set.
      if (Node.Nodes.Count == 0)
        TreeViewNative.SetNodeChecked(Node, false);
    }

    /// <summary>
    /// Only type nodes load attributes; errors are shown but do not cancel the expansion.
    /// </summary>
    private void tvObjects_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
    {
      try
      {
        if (e.Node.Parent == null)
        {
          FixNodeCheckState(e.Node);
        }
      }
      catch (Exception ex)
      {
        Wizard.ShowErrorMessage(ex.Message);
      }
    }

    /// <summary>
    /// Emptying the wizard's cached list makes DisplayTypes query again for the newly chosen owner.
    /// </summary>
    private void cbUsers_SelectionChangeCommitted(object sender, System.EventArgs e)
    {
      ((GeneratorOptions)Wizard).GetSelectedUserTypes().Clear();
      rbUser_CheckedChanged(rbUser, new EventArgs());
    }

    #endregion

    /// <summary>
    /// Native helpers for the tri-state tree view.
    /// </summary>
    private sealed class TreeViewNative
    {
      #region TreeView constants
      /// <summary>
      /// Base of the tree-view messages; TVM_SETIMAGELIST, TVM_GETITEM and TVM_SETITEM are offsets
      /// from it.
      /// </summary>
      private const int TV_FIRST = 0x1100;
      private const int TVM_SETIMAGELIST = (TV_FIRST + 9);
      private const int TVM_GETITEM = (TV_FIRST + 12);
      private const int TVM_SETITEM = (TV_FIRST + 13);
      private const uint TVIF_STATE = 0x8;
      private const uint TVIF_HANDLE = 0x10;
      private const uint TVIF_CHILDREN = 0x40;
      private const uint TVSIL_STATE = 2;
      /// <summary>
      /// Bits 12 to 15 of an item's state hold its state image index, which here is the check
      /// state.
      /// </summary>
      private const uint TVIS_STATEIMAGEMASK = 0xF000;
      #endregion

      #region Native comctl32 methods
      [DllImport("user32.DLL", EntryPoint = "SendMessage")]
      private static extern IntPtr SendMessage(
          IntPtr hWnd,      // handle to destination window 
          int msg,          // message 
          uint wParam,  // first message parameter 
          uint lParam   // second message parameter 
          );
      #endregion

      private TreeViewNative()
      {
      }

      /// <summary>
      /// Despite its name, changes only the item's child count through TVIF_CHILDREN: true shows an
      /// expand button even without child nodes, and false removes it. Nothing is sent while the
      /// node has no native handle.
      /// </summary>
      public static void SetNodeChecked(TreeNode Node, bool Checked)
      {
        if (null != Node)
        {
          if (Node.Handle != IntPtr.Zero)
          {
            TvItem item = new TvItem();
            item.Mask = TVIF_CHILDREN;
            item.ItemHandle = Node.Handle;
            item.ChildCount = Checked ? 1 : 0;
            item.TextMaxLength = 0;
            item.ImageIndex = 0;
            item.SelectedImageIndex = 0;
            item.Param = 0;
            item.Text = "";
            item.State = 0;
            item.StateMask = 0;
            IntPtr Buffer = Marshal.AllocHGlobal(Marshal.SizeOf(item));

            try
            {
              Marshal.StructureToPtr(item, Buffer, false);
              SendMessage(Node.TreeView.Handle, TVM_SETITEM, 0, (uint)Buffer.ToInt32());
            }
            finally
            {
              Marshal.FreeHGlobal(Buffer);
            }
          }
        }
      }

      /// <summary>
      /// Writes the check state as a state image index by shifting it into bits 12 to 15; the mask
      /// limits the change to those bits. Example: Mixed (3) becomes 0x3000 and shows the fourth
      /// image of the state list.
      /// </summary>
      public static void SetNodeCheckState(TreeNode Node, CheckState CheckState)
      {
        #region Send a TVM_SETITEM message to set the state of the node

        // Auto-populate a TVITEM structure.
        TvItem item = new TvItem();
        item.Mask = TVIF_STATE | TVIF_HANDLE;
        item.ItemHandle = Node.Handle;
        item.ChildCount = 0;
        item.TextMaxLength = 0;
        item.ImageIndex = 0;
        item.SelectedImageIndex = 0;
        item.Param = 0;
        item.Text = "";
        item.State = (uint)CheckState << 12;
        // Each state has a different state image attached with it, so stateMask must be TVIS_STATEIMAGEMASK.
        item.StateMask = TVIS_STATEIMAGEMASK;

        // Allocate some memory for the structure.
        IntPtr pItem = Marshal.AllocHGlobal(Marshal.SizeOf(item));

        try
        {
          // In our case, we need to get the memory pointer of the structure because we will pass the pointer of the TVITEM
          // structure that the SendMessage method expects.
          Marshal.StructureToPtr(item, pItem, false);

          // Send the TVM_SETITEM message to the native Windows TreeView Control
          SendMessage(Node.TreeView.Handle, TVM_SETITEM, 0, (uint)pItem.ToInt32());
        }
        finally
        {
          // Free the allocated memory area to avoid memory leaks!
          Marshal.FreeHGlobal(pItem);
        }

        #endregion
      }

      /// <summary>
      /// Reads the item back with TVM_GETITEM and shifts bits 12 to 15 down; for example, a state
      /// of 0x2000 yields Checked.
      /// </summary>
      public static CheckState GetNodeCheckState(TreeNode Node)
      {
        #region GetNodeCheckState - Send a TVM_GETITEM to get states of a node

        TvItem item = new TvItem();
        item.Mask = TVIF_STATE | TVIF_HANDLE;
        item.ItemHandle = Node.Handle;
        item.ChildCount = 0;
        item.TextMaxLength = 0;
        item.ImageIndex = 0;
        item.SelectedImageIndex = 0;
        item.Param = 0;
        item.Text = "";
        item.State = 0;
        item.StateMask = TVIS_STATEIMAGEMASK;

        // Allocate some memory for the structure.
        IntPtr Buffer = Marshal.AllocHGlobal(Marshal.SizeOf(item));

        try
        {
          // In our TVM_GETITEM cast, we need to get the memory pointer of the return structure to process the structure.
          Marshal.StructureToPtr(item, Buffer, false);

          // Send a TVM_GETITEM message to the native Windows TreeView control
          SendMessage(Node.TreeView.Handle, TVM_GETITEM, 0, (uint)Buffer.ToInt32());

          // Retrieve the structure from the pointer
          item = (TvItem)Marshal.PtrToStructure(Buffer, typeof(TvItem));

          // Do the shift to get the state.
          return (CheckState)(int)(item.State >> 12);
        }
        finally
        {
          // Free the memory!
          Marshal.FreeHGlobal(Buffer);
        }

        #endregion
      }

      /// <summary>
      /// TVSIL_STATE installs the list as the state images used for check boxes, leaving the normal
      /// item images unchanged.
      /// </summary>
      public static void SetImageList(TreeView tree, ImageList imageList)
      {
        SendMessage(tree.Handle, TVM_SETIMAGELIST, TVSIL_STATE, (uint)imageList.Handle.ToInt32());
      }

      /// <summary>
      /// Values are state image indexes; None (0) shows no check-box image.
      /// </summary>
      public enum CheckState
      {
        None = 0,
        Unchecked = 1,
        Checked = 2,
        Mixed = 3
      }

      /// <summary>
      /// Item for setting tree item states.
      /// </summary>
      private struct TvItem
      {
        /// <summary>
        /// Fields follow the native TVITEM layout in order, so their sequence must not change; Text
        /// is marshalled as an ANSI string pointer.
        /// </summary>
        public uint Mask;
        public IntPtr ItemHandle;
        public uint State;
        public uint StateMask;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Text;
        public int TextMaxLength;
        public int ImageIndex;
        public int SelectedImageIndex;
        public int ChildCount;
        public int Param;
      }
    }
  }
}
