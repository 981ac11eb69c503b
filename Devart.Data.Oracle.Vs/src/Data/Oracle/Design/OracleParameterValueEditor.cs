/*
 * Edits an OracleParameter's value in a form. When the parameter has ArrayLength above zero or is
 * of type Array or Table, the value is edited in a one-column grid bound to a DataTable. Each row
 * of that table pairs a display string with an OracleValueHolder that keeps the native value.
 * Other parameters fall back to the base form's editor. LoadValue binds the table to arrayGrid, so
 * it depends on CreateEditorControl having built the grid under the same condition. SaveValue then
 * copies each holder's raw value back into the parameter by index.
 */
using System;
using Devart.Common.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;

namespace Devart.Data.Oracle.Design
{
  internal class OracleParameterValueEditor : ParameterValueEditorForm
  {
    public OracleParameterValueEditor(object obj) : base(obj)
    {
      InitializeComponent();
      // Adding and deleting rows starts off. CreateEditorControl turns both back on only for Array
      // and Table types, so a plain array parameter keeps the element count it was loaded with.
      arrayTable.DefaultView.AllowDelete = false;
      arrayTable.DefaultView.AllowNew = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected override Control CreateEditorControl()
    {
      OracleDbType oracleDbType = ((OracleParameter)parameter).OracleDbType;
      if (((OracleParameter)parameter).ArrayLength > 0
        || oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
      {
        if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
        {
          arrayTable.DefaultView.AllowDelete = true;
          arrayTable.DefaultView.AllowNew = true;
        }
        arrayGrid = new System.Windows.Forms.DataGrid();
        arrayGrid.CaptionVisible = false;
        arrayGrid.ColumnHeadersVisible = false;
        DataGridTableStyle tableStyle = new DataGridTableStyle();
        // "Table" matches arrayTable.TableName. With a table style in place, the grid shows only
        // the mapped string column, so the native holder column stays hidden.
        tableStyle.MappingName = "Table";
        tableStyle.GridColumnStyles.Add(new DataGridTextBoxColumn());
        tableStyle.GridColumnStyles[0].MappingName = arrayStringColumn.ColumnName;
        arrayGrid.TableStyles.Add(tableStyle);
        return arrayGrid;
      }
      return base.CreateEditorControl();
    }

    protected override void LoadValue()
    {
      OracleParameter oracleParameter = (OracleParameter)parameter;
      OracleDbType oracleDbType = ((OracleParameter)parameter).OracleDbType;
      if (oracleParameter.ArrayLength > 0
        || oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
      {
        // The loop makes one row per element. An Array or Table parameter with ArrayLength 0
        // starts with an empty grid, and the user adds the rows. For example, ArrayLength 3 with a
        // null Value gives three rows whose holders are null and whose string cells show DBNull.
        for (int i = 0; i < oracleParameter.ArrayLength; i++)
        {
          OracleValueHolder holder;
          if (oracleParameter.Value != null)
          {
            holder = new OracleValueHolder(oracleParameter.OracleDbType, oracleParameter[i]);
            // DBNull is turned into null so that null is the only empty marker that the checks
            // below and SaveValue test for.
            if (holder.GetRawValue() == DBNull.Value)
            {
              holder.SetRawValue(null);
            }
          }
          else
          {
            holder = new OracleValueHolder(oracleParameter.OracleDbType, null);
          }
          DataRow newRow = arrayTable.NewRow();
          if (holder.GetRawValue() == null)
          {
            newRow[arrayStringColumn] = DBNull.Value;
          }
          else
          {
            newRow[arrayStringColumn] = holder.GetStringValue();
          }
          newRow[arrayNativeColumn] = holder;
          arrayTable.Rows.Add(newRow);
        }
        // The handlers are subscribed only after the rows are filled, so loading does not run the
        // string-to-native conversion.
        arrayTable.ColumnChanged += new DataColumnChangeEventHandler(OnArrayTableColumnChanged);
        arrayTable.ColumnChanging += new DataColumnChangeEventHandler(OnArrayTableColumnChanging);
        arrayGrid.DataSource = arrayTable.DefaultView;
        return;
      }
      base.LoadValue();
    }

    protected override void SaveValue()
    {
      OracleParameter oracleParameter = (OracleParameter)parameter;
      OracleDbType oracleDbType = ((OracleParameter)parameter).OracleDbType;

      if (oracleParameter.ArrayLength > 0
        || oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
      {
        // When the parameter had no value and no row has been given one, the method returns
        // without touching the parameter. The flag stays true only while every holder's raw value
        // is null.
        if (oracleParameter.Value == null)
        {
          bool hasNotNulls = true;
          foreach (DataRow row in arrayTable.Rows)
          {
            if (((OracleValueHolder)row[arrayNativeColumn]).GetRawValue() != null)
            {
              hasNotNulls = false;
              break;
            }
          }
          if (hasNotNulls)
            return;
        }
        oracleParameter.Value = null;
        oracleParameter.OracleDbType = oracleParameter.OracleDbType;
        // The length is taken from the current row count, which can differ from the loaded length
        // once rows have been added or deleted for Array and Table types.
        oracleParameter.ArrayLength = arrayTable.Rows.Count;
        for (int i = 0; i < arrayTable.Rows.Count; i++)
        {
          oracleParameter[i] = ((OracleValueHolder)arrayTable.Rows[i][arrayNativeColumn]).GetRawValue();
        }
        return;
      }
      base.SaveValue();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      if (arrayGrid != null)
      {
        // This sizes the single column to the grid width less 39 pixels. OnEditorFormResize
        // repeats the same calculation when the form is resized.
        arrayGrid.TableStyles[0].GridColumnStyles[0].Width = arrayGrid.Width - 22 - 17;
      }
    }

#region Events

    private void OnArrayTableColumnChanged(object sender, DataColumnChangeEventArgs e)
    {
    }

    /// <summary>
    /// This keeps the native holder in step with edits to the string cell. A row added through the
    /// grid has no holder yet, so it gets a VarChar holder with an empty string, whatever the
    /// parameter's type is.
    /// </summary>
    private void OnArrayTableColumnChanging(object sender, DataColumnChangeEventArgs e)
    {
      if (e.Column == arrayStringColumn)
      {
        OracleValueHolder holder;
        if (System.Convert.IsDBNull(e.Row[arrayNativeColumn]))
        {
          holder = new OracleValueHolder(OracleDbType.VarChar, "");
          e.Row[arrayNativeColumn] = holder;
        }
        else
        {
          holder = (OracleValueHolder)e.Row[arrayNativeColumn];
        }
        try
        {
          // A cleared cell becomes a null raw value. Any other text is converted by the holder
          // according to its Oracle type.
          if (e.ProposedValue == DBNull.Value)
          {
            holder.SetRawValue(null);
          }
          else
          {
            holder.SetStringValue((string)e.ProposedValue);
          }
        }
        catch (Exception ex)
        {
          // If the conversion throws, the error message is shown and the proposed value is
          // replaced with the holder's current string, so the cell goes back to its last valid
          // value.
          MessageBox.Show(ex.Message,Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
          e.ProposedValue = holder.GetStringValue();
        }
      }
    }

    private void OnEditorFormResize(object sender, EventArgs e)
    {
      if (arrayGrid != null)
      {
        arrayGrid.TableStyles[0].GridColumnStyles[0].Width = arrayGrid.Width - 22 - 17;
      }
    }

#endregion Events

#region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.arrayTable = new System.Data.DataTable();
      this.arrayStringColumn = new System.Data.DataColumn();
      this.arrayNativeColumn = new System.Data.DataColumn();
      ((System.ComponentModel.ISupportInitialize)(this.arrayTable)).BeginInit();
      this.SuspendLayout();
      // 
      // arrayTable
      // 
      this.arrayTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.arrayStringColumn,
            this.arrayNativeColumn});
      this.arrayTable.TableName = "Table";
      // 
      // arrayStringColumn
      // 
      this.arrayStringColumn.ColumnName = "String Value";
      // 
      // arrayNativeColumn
      // 
      this.arrayNativeColumn.ColumnName = "Native Value";
      this.arrayNativeColumn.DataType = typeof(object);
      // 
      // OracleParameterValueEditor
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(556, 234);
      this.Name = "OracleParameterValueEditorForm";
      this.Resize += new System.EventHandler(this.OnEditorFormResize);
      ((System.ComponentModel.ISupportInitialize)(this.arrayTable)).EndInit();
      this.ResumeLayout(false);

    }
#endregion
    private IContainer components = null;
    private DataTable arrayTable;
    private DataColumn arrayStringColumn;
    private DataColumn arrayNativeColumn;
    /// <summary>
    /// The grid stays null unless the array path ran in CreateEditorControl, which is why the width
    /// code checks it before use.
    /// </summary>
    private DataGrid arrayGrid;
  }
}
