/*
 * Answers Visual Studio data-explorer metadata requests for an Oracle connection, returning each
 * requested collection as a DataTable wrapped in a reader. EnumerateObjects locks the shared
 * provider connection, opens it if needed, turns the restriction objects into strings and
 * dispatches on the lowercased collection name. The root node is built in memory. Procedure and
 * index lists come from SQL built over the ALL_ARGUMENTS, ALL_OBJECTS, ALL_INDEXES and
 * ALL_CONSTRAINTS dictionary views. Procedure result-set columns are obtained by executing the
 * procedure after asking the user, and other names go to the connection's GetSchema. A "name:N"
 * suffix carries an Oracle overload number from the procedure lists into the argument and column
 * lookups, where GetOverload strips it again.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Design;
using Devart.Common.Vs.DDEX;
using Devart.Data;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// Serves metadata collections to the Visual Studio data designers; MessageTitle captions every
  /// message box and dialog shown here.
  /// </summary>
  internal class OracleDataObjectEnumerator : DataObjectEnumerator
  {
    private const string MessageTitle = "dotConnect for Oracle";

    /// <summary>
    /// The collection name is read from parameters[0], not from typeName, which is only checked for
    /// null. Restriction positions mean different things per collection and are interpreted by the
    /// helpers below.
    /// </summary>
    public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictionsObj, string sort, object[] parameters)
    {
      if (typeName == null)
        throw new ArgumentNullException("typeName");

      if (parameters == null || parameters.Length == 0 || parameters[0] == null)
        throw new ArgumentNullException("parameters");
      string tableName = parameters[0].ToString();
      if (tableName == string.Empty)
        throw new ArgumentException("parameters");

      // Matching is case-insensitive through this lowered copy, but the original tableName is what
      // GetSchema and GetProcedures receive, and GetProcedures compares it case-sensitively.
      string loweredTypeName = tableName.ToLower(CultureInfo.InvariantCulture);

      // The call stack identifies the caller: the data source wizard's Finish step here, and the
      // entity designer further down for procedure columns.
      string stackTrace = Environment.StackTrace;
      if (stackTrace.IndexOf("Microsoft.VSDesigner.Data.DataSourceWizard.DataSourceWizard.Finish()") != -1 && OracleDataProviderPackage.DTE != null)
      {
        // Only the first active project gets the reference, named by the full assembly name of the
        // assembly that defines DbCommandBase.
        object[] projects = (object[])((EnvDTE._DTE)OracleDataProviderPackage.DTE).ActiveSolutionProjects;
        if (projects.Length > 0)
        {
          VsIdeProject project = new VsIdeProject((EnvDTE.Project)projects[0]);
          project.AddReference(typeof(DbCommandBase).Assembly.FullName);
        }
      }

      // The lock taken here is released only by the finally block below, so every return path
      // inside the try leaves the connection unlocked.
      OracleConnection connection = Connection.GetLockedProviderObject() as OracleConnection;

      try
      {
        DataTable tableSchema = null;
        if (connection.State != ConnectionState.Open)
          Connection.ConnectionSupport.Open(true);

        string[] restrictions = null;
        // Entries that are not strings become null through the as-cast, and a null restrictionsObj
        // leaves restrictions null, which GetElement and GetLength treat as empty.
        if (restrictionsObj != null)
        {
          restrictions = new string[restrictionsObj.Length];
          for (int i = 0; i < restrictionsObj.Length; i++)
            restrictions[i] = restrictionsObj[i] as string;
        }

        // The root collection is a single row; the User and Schema columns both get the same
        // resolved user name.
        if (loweredTypeName == "root")
        {
          tableSchema = new DataTable("");
          tableSchema.Columns.Add("Server", typeof(string));
          tableSchema.Columns.Add("Sid", typeof(string));
          tableSchema.Columns.Add("User", typeof(string));
          tableSchema.Columns.Add("Schema", typeof(string));

          ArrayList row = new ArrayList();
          row.Add(connection.Server == null ? DBNull.Value : (object)connection.Server);
          row.Add(connection.Sid == null ? DBNull.Value : (object)connection.Sid);

          object userId;
          // An empty or "/" user id gives no schema name, so the current schema is asked from the
          // server; OfficeLite servers are asked for USER instead of the SYS_CONTEXT value.
          if (string.IsNullOrEmpty(connection.UserId) || connection.UserId == "/")
          {
            string schemaSqlName;
            if (connection.ServerType == OracleServerType.OfficeLite)
              schemaSqlName = "USER";
            else
              schemaSqlName = "SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')";
            using (OracleCommand cmd = connection.CreateCommand("SELECT " + schemaSqlName + " FROM DUAL"))
            {
              userId = cmd.ExecuteScalar().ToString();
            }
          }
          else
            userId = connection.UserId.ToUpper(CultureInfo.InvariantCulture);
          row.Add(userId);
          row.Add(userId);

          tableSchema.Rows.Add(row.ToArray());
          return new AdoDotNetDataTableReader(tableSchema);
        }
        if (loweredTypeName == "procedures")
        {
          tableSchema = GetProcedures(connection, tableName, ProcType.Procedure, restrictions);
        }
        else if (loweredTypeName == "functions")
        {
          tableSchema = GetProcedures(connection, tableName, ProcType.Function, restrictions);
        }
        else if (loweredTypeName == "packageprocedures")
        {
          // With only schema and package given, a third "%" restriction is appended so
          // GetProcedures takes its three-element path. For example {"SCOTT","PKG"} becomes
          // {"SCOTT","PKG","%"}, which lists every member of PKG.
          if (GetLength(restrictions) == 2)
          {
            string[] newRestrictions = new string[3];
            newRestrictions[0] = restrictions[0];
            newRestrictions[1] = restrictions[1];
            newRestrictions[2] = "%";
            restrictions = newRestrictions;
          }

          tableSchema = GetProcedures(connection, tableName, ProcType.Procedure | ProcType.Function, restrictions);
        }
        else if (loweredTypeName == "packageobjects")
        {
          // A missing member name becomes "%.%". HasMultipleIdentifies accepts this because its
          // first part is "%", so GetProcedures splits it into package "%" (any package) and
          // procedure "%". When the splitter yields a single part, ".%" is appended so that all
          // members of that package match.
          if (GetElement(restrictions, 1) == null)
            restrictions[1] = "%.%";
          else if (HasMultipleIdentifies(GetElement(restrictions, 1)))
          {
            string[] names = QualifiedNameSplitter.Split(GetElement(restrictions, 1));
            if (names.Length == 1)
              restrictions[1] = GetElement(restrictions, 1) + ".%";
          }

          tableSchema = GetProcedures(connection, tableName, ProcType.Procedure | ProcType.Function, restrictions);
        }
        else if (loweredTypeName == "indexes")
        {
          // On OfficeLite the provider's own index list is used, and rows that are both unique and
          // primary key are removed so primary keys are not shown as indexes.
          if (connection.ServerType == OracleServerType.OfficeLite)
          {
            tableSchema = connection.GetSchema(tableName, restrictions);

            List<DataRow> removeRows = new List<DataRow>();
            foreach (DataRow row in tableSchema.Rows)
            {
              if ((string)row["IsUnique"] == "Yes" && (string)row["IsPrimaryKey"] == "Yes")
                removeRows.Add(row);
            }

            foreach (DataRow row in removeRows)
              tableSchema.Rows.Remove(row);
          }
          else
            tableSchema = GetIndexes(connection, tableName, IndexType.NonUnique | IndexType.Unique, GetElement(restrictions, 0), GetElement(restrictions, 1), GetElement(restrictions, 2));
        }
        else if (loweredTypeName == "primarykeys")
        {
          if (connection.ServerType == OracleServerType.OfficeLite)
          {
            tableSchema = connection.GetSchema(tableName, restrictions);

            // Renames and adds columns so OfficeLite rows carry the same Table and TableSchema
            // columns as the SQL path below produces.
            tableSchema.Columns["TableName"].ColumnName = "Table";
            tableSchema.Columns.Add("TableSchema", typeof(string));
            foreach (DataRow row in tableSchema.Rows)
              row["TableSchema"] = row["Schema"];
          }
          else
            tableSchema = GetIndexes(connection, tableName, IndexType.PrimaryKey, GetElement(restrictions, 0), GetElement(restrictions, 1), GetElement(restrictions, 2));
        }
        else if (loweredTypeName == "procedurecolumns")
        {
          // The entity designer gets no confirmation prompt and gets EDM-style type names, such as
          // "int" instead of "NUMBER".
          bool entityDesignerPresent = stackTrace.Contains("Microsoft.Data.Entity.Design");
          bool prompt = !entityDesignerPresent;
          tableSchema = GetProcedureColumns(connection, restrictions, prompt, entityDesignerPresent);
        }
        else if (loweredTypeName == "arguments")
        {
          tableSchema = GetProcedureParameters(connection, restrictions);
        }
        else if (loweredTypeName == "foreignkeycolumns")
        {
          tableSchema = connection.GetSchema("fullforeignkeycolumns", restrictions);
        }
        else
        {
          // A ViewColumns request whose last restriction is null returns a null reader instead of
          // querying every view's columns.
          if (tableName == "ViewColumns" && GetElement(restrictions, GetLength(restrictions) - 1) == null)
            return null;
          tableSchema = connection.GetSchema(tableName, restrictions);
        }

        return new AdoDotNetDataTableReader(tableSchema);
      }
      finally
      {
        // Paired with GetLockedProviderObject above.
        Connection.UnlockProviderObject();
      }
    }

    /// <summary>
    /// Restrictions are [0] schema, [1] procedure name, optionally package-qualified and with a
    /// ":N" overload suffix, and [2] argument name. For {"SCOTT","PKG.P:2"} the query uses OWNER =
    /// 'SCOTT', PACKAGE_NAME = 'PKG', OBJECT_NAME = 'P' and OVERLOAD = 2.
    /// </summary>
    private DataTable GetProcedureParameters(OracleConnection conn, string[] restrictions)
    {
      string schemaName = GetElement(restrictions, 0);
      schemaName = NormalizeSchemaName(conn, schemaName);
      // With no schema, OWNER is compared with itself, which matches rows regardless of owner;
      // OBJECT_NAME below works the same way.
      if (schemaName == null)
        schemaName = "OWNER";

      string procedureName = GetElement(restrictions, 1);
      // The name as requested, including package and overload text, is kept so it can be written
      // back into the result rows.
      string realProcName = procedureName;

      string[] names = null;
      string packageName = null;
      if (procedureName != null && HasMultipleIdentifies(procedureName))
      {
        names = QualifiedNameSplitter.Split(procedureName);
        if (names.Length > 1)
        {
          packageName = names[0];
          procedureName = names[1];
        }
      }
      if (packageName != null)
        packageName = "'" + EscapeLiteral(OracleUtils.UnQuote(packageName)) + "'";

      // Strips a ":N" suffix from procedureName; 0 means no overload, which becomes the OVERLOAD
      // IS NULL condition.
      int overload = GetOverload(ref procedureName);

      string argumentName = GetLength(restrictions) > 2 ? restrictions[2] : null;

      if (procedureName == null)
        procedureName = "OBJECT_NAME";
      else
        procedureName = "'" + EscapeLiteral(OracleUtils.UnQuote(procedureName)) + "'";

      if (argumentName == null)
        argumentName = "'%'";
      else
        argumentName = "'" + EscapeLiteral(OracleUtils.UnQuote(argumentName)) + "'";

      string dataTypeSql;
      // From server major version 9, arguments reported with DATA_TYPE 'UNDEFINED' show their
      // TYPE_NAME instead.
      if (conn.ShortServerVersion.Major >= 9)
        dataTypeSql = @"DECODE(DATA_TYPE, 'UNDEFINED', TYPE_NAME, DATA_TYPE)";
      else
        dataTypeSql = @"DATA_TYPE";

      string commandText =
@"SELECT OWNER AS ""Schema"", PACKAGE_NAME AS ""Package"", OBJECT_NAME AS ""Procedure"", OVERLOAD AS ""Overload"", ARGUMENT_NAME AS ""Name"", POSITION AS ""Position"", SEQUENCE AS ""Sequence"", {5} AS ""DataType"", IN_OUT AS ""Direction"", DATA_LENGTH AS ""Length"", DATA_PRECISION AS ""Precision"", DATA_SCALE AS ""Scale"", DEFAULT_VALUE AS ""DefaultValue"", DEFAULT_LENGTH AS ""DefaultLength"" FROM SYS.ALL_ARGUMENTS WHERE OWNER = {0} AND OBJECT_NAME = {2} AND ARGUMENT_NAME LIKE {3} AND DATA_LEVEL = 0 AND {4} ";
      // A null package limits the query to standalone routines; otherwise the escaped package
      // literal from above is compared.
      if (packageName == "%")
        commandText = commandText + "AND PACKAGE_NAME IS NOT NULL ";
      else if (packageName == null)
        commandText = commandText + "AND PACKAGE_NAME IS NULL ";
      else
        commandText = commandText + "AND PACKAGE_NAME = {1} ";
      // Placeholders are {0} schema, {1} package, {2} procedure, {3} argument pattern, {4}
      // overload condition and {5} data type expression.
      string select = String.Format(commandText, schemaName, packageName, procedureName, argumentName,
        (overload > 0 ? "OVERLOAD = " + overload.ToString() : "OVERLOAD IS NULL"), dataTypeSql);

      OracleDataAdapter da = new OracleDataAdapter(select, conn);
      DataTable dt = new DataTable("Arguments");
      da.Fill(dt);
      // Every row's Procedure column is overwritten with the requested name, so callers see the
      // same text they passed in.
      for (int i = 0; i < dt.Rows.Count; i++)
        dt.Rows[i]["Procedure"] = realProcName;

      return dt;
    }

    /// <summary>
    /// Scans backwards over trailing digits and accepts them only when a ':' comes right before
    /// them. "PROC:12" returns 12 and changes the name to "PROC". "PROC12", "P:0" and "123" return
    /// 0 and leave the name unchanged.
    /// </summary>
    internal static int GetOverload(ref string procedureName)
    {
      if (procedureName == null)
        return 0;

      int overload = 0;
      int multipler = 1;
      bool colonExists = false;
      for (int i = procedureName.Length - 1; i >= 0; i--)
      {
        if (procedureName[i] >= '0' && procedureName[i] <= '9')
        {
          overload += Utils.ParseIntWith0(procedureName[i].ToString()) * multipler;
          multipler *= 10;
        }
        else if (overload > 0)
        {
          if (procedureName[i] == ':')
          {
            procedureName = procedureName.Substring(0, i);
            colonExists = true;
          }
          else
            overload = 0;
          break;
        }
        else
          break;
      }

      // Digits without a preceding colon never count as an overload.
      if (colonExists)
      {
        return overload;
      }
      else
        return 0;
    }

    /// <summary>
    /// Finds a procedure's result-set columns by deriving its parameters, asking the user, and
    /// executing it. Restriction counts select the layout: 1 is the procedure only, under the
    /// connection's user. 2 is user and member, which may be "PKG.PROC". 3 is user, package and
    /// procedure. 4 adds a result-set index.
    /// </summary>
    internal static DataTable GetProcedureColumns(OracleConnection connection, string[] restrictions, bool prompt, bool useEdmTypeMapping)
    {
      DataTable schema = new DataTable("ProcedureColumns");
      schema.Columns.Add("User", typeof(string));
      schema.Columns.Add("Package", typeof(string));
      schema.Columns.Add("StoredProcedure", typeof(string));
      schema.Columns.Add("Name", typeof(string));
      schema.Columns.Add("Position", typeof(int));
      schema.Columns.Add("Length", typeof(int));
      schema.Columns.Add("Precision", typeof(int));
      schema.Columns.Add("Scale", typeof(int));
      schema.Columns.Add("DataType", typeof(string));
      schema.Columns.Add("Nullable", typeof(bool));
      schema.Columns.Add("DefaultValue", typeof(bool));

      string user = null;
      string package = null;
      string procname = null;
      string member = null;
      int resultSetNumber = 0;
      int overload = 0;

      try
      {
        // Null entries become empty strings so the concatenation below skips them; this writes
        // into the caller's array.
        for (int i = 0; i < GetLength(restrictions); i++)
          if (restrictions[i] == null)
            restrictions[i] = "";

        switch (GetLength(restrictions))
        {
          case 0:
            // At least one restriction is required; this exception is caught below, which leaves
            // an empty table.
            throw new NotSupportedException("Not enough restrictions for requested metadata collection.");
          case 1:
            user = connection.UserId;
            member = procname = restrictions[0];
            // For example {"P:2"} under user SCOTT gives procname "P" and overload 2, so the
            // command name below becomes "SCOTT.P:2" when no quoting is needed.
            overload = GetOverload(ref procname);
            procname = QuoteIfNeed(procname);
            restrictions = new string[] { user, procname };
            break;
          case 2:
            user = QuoteIfNeed(restrictions[0]);
            member = restrictions[1];
            if (member == null)
              member = "";
            string[] names = QualifiedNameSplitter.Split(member);
            // The member is split into package and procedure only when its first part looks like a
            // plain identifier or "%".
            if (HasMultipleIdentifies(member) && names.Length > 1)
            {
              package = names[0];
              procname = names[1];
            }
            else
            {
              procname = member;
              package = "";
            }
            package = QuoteIfNeed(package);
            procname = QuoteIfNeed(procname);
            break;
          case 3:
            user = QuoteIfNeed(restrictions[0]);
            package = restrictions[1];
            member = procname = restrictions[2];
            overload = GetOverload(ref procname);
            package = QuoteIfNeed(package);
            procname = QuoteIfNeed(procname);
            break;
          case 4:
            user = QuoteIfNeed(restrictions[0]);
            package = QuoteIfNeed(restrictions[1]);
            member = procname = restrictions[2];
            overload = GetOverload(ref procname);
            procname = QuoteIfNeed(procname);
            resultSetNumber = Utils.ParseIntWith0(restrictions[3]);
            break;
        }

        // Joins user, package and procedure with dots, adding a dot only after a non-empty prefix
        // and before a non-empty part.
        string commandName = user;
        if (commandName != null && commandName != "" && package != null && package != "")
          commandName += ".";
        commandName += package;
        if (commandName != null && commandName != "" && procname != null && procname != "")
          commandName += ".";
        commandName += procname;

        if (overload > 0)
        {
          // The ":N" suffix tells the provider which overload to call, so DeriveParameters and
          // ExecuteReader use that overload.
          commandName = commandName + ":" + overload.ToString();
        }

        OracleCommand cmd = new OracleCommand(commandName, connection);
        cmd.CommandType = CommandType.StoredProcedure;
        OracleCommandBuilder.DeriveParameters(cmd);

        // A procedure without parameters runs as is, so the user confirms first because execution
        // can change data. When prompting is off, it runs without asking.
        if (cmd.Parameters.Count == 0)
        {
          if (prompt && MessageBox.Show("In order to obtain metadata of procedure result set it is necessary to execute the procedure, which may cause database damage.\r\n  Procedure name: "
            + user + "." + procname + "\r\n  Do you wish to continue?", MessageTitle,
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
          {
            return schema;
          }
        }
        else
        {
          // Procedures with parameters go through ColumnsDialog, which receives the command via a
          // CommandContext; Cancel returns the still-empty table.
          CommandContext context = new CommandContext();
          context.Command = cmd;
          ColumnsDialog dlg = new ColumnsDialog(context);
          dlg.Text = MessageTitle;
          if (dlg.ShowDialog() == DialogResult.Cancel)
            return schema;
        }

        DataTable resultSet = null;
        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          // Skips the given number of result sets, so restriction 4 is a zero-based result-set
          // index.
          for (int i = 0; i < resultSetNumber; i++)
            reader.NextResult();
          resultSet = reader.GetSchemaTable();
        }

        if (resultSet != null)
        {
          foreach (DataRow row in resultSet.Rows)
          {
            // User, package and member are copied from the request, so the member keeps any
            // overload suffix; Position comes from ColumnOrdinal and DefaultValue is always
            // DBNull.
            schema.Rows.Add(
                user,
                package,
                member,
                row["ColumnName"],
                row["ColumnOrdinal"],
                row["ColumnSize"],
                row["NumericPrecision"],
                row["NumericScale"],
                GetStoredProcedureColumnTypeName(row, useEdmTypeMapping),
                row["AllowDBNull"],
                DBNull.Value
            );
          }

        }
      }
      catch (Exception ex)
      {
        // Errors are reported only when prompting is on, and partly added rows are cleared so the
        // caller always gets either a complete table or an empty one.
        if (prompt)
          MessageBox.Show(ex.Message, MessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        schema.Rows.Clear();
      }

      return schema;
    }

    /// <summary>
    /// Without EDM mapping the provider's type name is returned as is. Otherwise NUMBER maps by its
    /// CLR type code, for example Int32 to "int", and RAW of size 16 maps to "guid". Any other case
    /// keeps the Oracle name.
    /// </summary>
    private static string GetStoredProcedureColumnTypeName(DataRow row, bool useEdmTypeMapping)
    {
      string typeName = row["TypeName"] as string;
      if (!useEdmTypeMapping)
        return typeName;

      if (typeName == "NUMBER")
      {
        Type type = row[SchemaTableColumn.DataType] as Type;
        TypeCode typeCode = Type.GetTypeCode(type);
        switch (typeCode)
        {
          case TypeCode.Byte: return "byte";
          case TypeCode.SByte: return "sbyte";
          case TypeCode.Int16: return "int16";
          case TypeCode.Int32: return "int";
          case TypeCode.Int64: return "int64";
          case TypeCode.Double: return "double";
          case TypeCode.Single: return "single";
          case TypeCode.Decimal: return "decimal";
          case TypeCode.Boolean: return "bool";
        }
      }
      else if (typeName == "RAW")
      {
        int size = (int)row[SchemaTableColumn.ColumnSize];
        if (size == 16)
          return "guid";
      }

      return typeName;
    }

    /// <summary>
    /// A null value adds no condition. Otherwise it gives " field= 'value' ", with " AND" in front
    /// when a condition already precedes it; the value is escaped but not unquoted.
    /// </summary>
    private static string GetShemaWhereClouse(string schemaName, string fieldName, bool addAND)
    {
      string res;

      if (schemaName == null)
        return ""; // Any schema

      res = " " + fieldName + "= '" + EscapeLiteral(schemaName) + "' ";

      if (addAND)
        res = " AND" + res;

      return res;
    }

    /// <summary>
    /// The values are bit flags and also the per-row INDEX_TYPE codes summed in the SQL: 1 for a
    /// non-unique index, 2 for a unique index, 4 for a primary-key constraint.
    /// </summary>
    private enum IndexType
    {
      PrimaryKey = 4,
      Unique = 2,
      NonUnique = 1
    }

    /// <summary>
    /// Unions ALL_INDEXES with primary-key constraints and groups by schema, table and name. An
    /// index and a constraint with the same name therefore collapse into one row whose IndexType is
    /// their sum; a unique index backing a primary key gives 2+4=6. The outer filter is picked from
    /// whereClauses by the flag value.
    /// </summary>
    private static string GetStoredIndexSql(IndexType indexType, string schemaName, string tableName, string indexName)
    {
      string selectSql = @"select U.* From ( select * From ( select   SCHEMA_NAME ""Schema"", TABLE_NAME ""Table"", TABLE_OWNER ""TableSchema"",   INDEX_NAME ""Name"",   Sum(INDEX_TYPE) ""IndexType"", SORT_ORDER ""Order""from ( SELECT   OWNER SCHEMA_NAME, I.TABLE_NAME, I.TABLE_OWNER,   I.INDEX_NAME,   DECODE(I.UNIQUENESS, 'UNIQUE', 2, 1   ) INDEX_TYPE,   'A' SORT_ORDER   FROM ALL_INDEXES I   WHERE {0} 1=1 " +
        @"UNION SELECT   I.OWNER SCHEMA_NAME, I.TABLE_NAME, I.OWNER TABLE_OWNER,   I.CONSTRAINT_NAME INDEX_NAME,   4 INDEX_TYPE,   'A' SORT_ORDER  FROM SYS.ALL_CONSTRAINTS I WHERE {0}     (I.CONSTRAINT_TYPE = 'P') ) group by   SCHEMA_NAME, TABLE_NAME, TABLE_OWNER,   INDEX_NAME,   SORT_ORDER ) {1} ) U "
        ;

      string[] whereClauses = new string[]{
        "", // All indexes
        "IN (1,5)", // Primary and non unique
        "IN (2,6)",  // Primary and unique
        " IN(1, 2)", // Unique and non unique
        "> 3", // Only primary keys
        "<> 2",
        "<> 1"
      };

      string schemaWhereClause = "";
      string indexWhereClause = "";
      if (tableName != null && tableName.Length > 0)
        schemaWhereClause = "I.TABLE_NAME LIKE '" + EscapeLiteral(tableName) + "'";

      // Neither 0 nor all three flags adds an outer filter.
      switch (indexType)
      {
        case 0:
        case IndexType.PrimaryKey | IndexType.NonUnique | IndexType.Unique:
          break; // All indexes
        default:
          indexWhereClause = " where \"IndexType\" " + whereClauses[(int)indexType] + " ";
          break;
      }

      // For table EMP and schema SCOTT, {0} becomes "I.TABLE_NAME LIKE 'EMP' AND I.OWNER= 'SCOTT'
      // AND ". The trailing AND is needed because {0} is placed in front of "1=1" and in front of
      // the constraint-type condition.
      schemaWhereClause += GetShemaWhereClouse(schemaName, "I.OWNER", schemaWhereClause != "");

      if (indexName != null)
        schemaWhereClause += GetShemaWhereClouse(indexName, "I.INDEX_NAME", schemaWhereClause != "");

      // "In each non-pure part of query (unions) we should have WHERE condition - parameter I.TABLE_NAME
      if (schemaWhereClause != "")
        schemaWhereClause += " AND ";

      return String.Format(selectSql, schemaWhereClause, indexWhereClause);
    }

    /// <summary>
    /// Bit flags; combining both selects procedures and functions together.
    /// </summary>
    private enum ProcType
    {
      Procedure = 1,
      Function = 2,
    }

    /// <summary>
    /// Lists routines from ALL_ARGUMENTS grouped to one row per owner, package, name and overload.
    /// schemaName must already be a quoted SQL literal, because it is inserted as is. The procedure
    /// and package names are escaped and matched with LIKE.
    /// </summary>
    private static string GetStoredProcedureSql(ProcType procType, string schemaName, string packageName, string procedureName)
    {
      string procedureSql =
@"{0} SELECT OWNER ""Schema"", PACKAGE_NAME ""Package"", OBJECT_NAME ""Name"", OVERLOAD ""Overload""  FROM sys.all_arguments {1}" +
          @" GROUP BY OWNER, OBJECT_NAME, PACKAGE_NAME, OVERLOAD {2}" +
@" ORDER BY ""Schema"", ""Package"", ""Name"", ""Overload"" ";

      string functionSql = "";

      // When procedures are wanted outside packages, a UNION branch first adds standalone
      // procedures from ALL_OBJECTS that have no ALL_ARGUMENTS rows at all, such as procedures
      // without parameters.
      if ((procType & (ProcType.Procedure | ProcType.Function)) == 0 || (procType & ProcType.Procedure) > 0)
      {
        if (packageName == null)
        {
          functionSql = "SELECT O.OWNER \"Schema\", '' \"Package\", O.OBJECT_NAME \"Name\", NULL \"Overload\""
            + "  FROM  sys.all_objects o   WHERE o.OBJECT_TYPE='PROCEDURE' AND ";
          if (procedureName != null && procedureName.Length > 0)
            functionSql += " o.object_name LIKE '" + EscapeLiteral(procedureName) + "' AND ";
          if (schemaName != null)
            functionSql += " o.OWNER=" + schemaName + " AND ";
          functionSql += "  NOT EXISTS (     " +
          "SELECT a.OBJECT_ID FROM sys.all_arguments a WHERE a.OWNER=o.OWNER AND a.OBJECT_NAME=o.OBJECT_NAME AND a.OBJECT_ID=o.OBJECT_ID" +
          "   )   UNION ";
        }
      }

      string whereClause = "";

      if (schemaName != null)
        whereClause = " OWNER=" + schemaName + " ";
      if (procedureName != null && procedureName.Length > 0)
      {
        if (whereClause != "")
          whereClause += " AND ";
        whereClause += " object_name LIKE '" + EscapeLiteral(procedureName) + "' ";
      }
      if (whereClause != "")
        whereClause = " WHERE " + whereClause;

      string havingClause;

      // A function's return value is stored at position 0, so MIN(POSITION)=0 selects functions
      // and MIN(POSITION)=1 selects procedures. Both flags or neither add no position filter.
      if ((procType & (ProcType.Procedure | ProcType.Function)) == 0
        || (procType & (ProcType.Procedure | ProcType.Function)) == (ProcType.Procedure | ProcType.Function))
      {
        havingClause = "";
      }
      else if ((procType & ProcType.Procedure) != 0)
      {
        havingClause = " MIN(POSITION)=1  ";
      }
      else
      {
        havingClause = " MIN(POSITION)=0  ";
      }

      if (havingClause != "")
        havingClause += " AND ";

      // A "%" package means any package, a null package means standalone routines only, and any
      // other value is a LIKE pattern.
      if (packageName == "%")
        havingClause += " PACKAGE_NAME IS NOT NULL ";
      else if (packageName == null)
        havingClause += " PACKAGE_NAME IS NULL ";
      else
        havingClause += " PACKAGE_NAME LIKE '" + EscapeLiteral(packageName) + "' ";

      if (havingClause != "")
        havingClause = " HAVING " + havingClause;

      return String.Format(procedureSql,
        functionSql,
        whereClause,
        havingClause);

    }

    /// <summary>
    /// Returns null for a null list or for an index past its end, so optional restrictions can be
    /// read without length checks.
    /// </summary>
    private static string GetElement(string[] list, int index)
    {
      if (list == null || index >= list.Length)
        return null;
      return list[index];
    }

    private static int GetLength(string[] list)
    {
      if (list == null)
        return 0;
      return list.Length;
    }

    /// <summary>
    /// Restriction layouts: with 1 element, only the schema is filtered. With 2, the second is a
    /// procedure name; for PackageProcedures and PackageObjects it is instead either "PKG.PROC",
    /// which is split, or a bare package name. With 3 or more, the second and third are package and
    /// procedure. A null array leaves every filter null.
    /// </summary>
    private static DataTable GetProcedures(OracleConnection connection, string tableName, ProcType procType, string[] restrictions)
    {
      string schemaName = GetElement(restrictions, 0);
      schemaName = NormalizeSchemaName(connection, schemaName);

      string packageName;
      string procedureName;
      if (GetLength(restrictions) == 1)
      {
        packageName = null;
        procedureName = null;
      }
      else if (GetLength(restrictions) == 2)
      {
        packageName = null;
        procedureName = restrictions[1];
        if (tableName == "PackageProcedures" || tableName == "PackageObjects")
        {
          if (procedureName != null && HasMultipleIdentifies(procedureName))
          {
            string[] names = QualifiedNameSplitter.Split(procedureName);
            if (names.Length > 1)
            {
              packageName = names[0];
              procedureName = names[1];
            }
          }
          else
          {
            packageName = restrictions[1];
            procedureName = null;
          }
        }
      }
      else
      {
        packageName = GetElement(restrictions, 1);
        procedureName = GetElement(restrictions, 2);
      }

      OracleDataAdapter da = new OracleDataAdapter(
        GetStoredProcedureSql(procType, schemaName, packageName, procedureName), connection);
      DataTable schema = new DataTable(tableName);
      da.Fill(schema);

      schema.Columns.Add("FullName");
      int count = schema.Rows.Count;
      for (int i = 0; i < count; i++)
      {
        DataRow row = schema.Rows[i];
        // Packaged rows with an overload get ":N" appended to their name, for example P with
        // overload 2 becomes "P:2", the form GetOverload parses in later argument lookups.
        if (row["Package"] != DBNull.Value)
        {
          string overloadStr = row["Overload"] as string;
          if (overloadStr != null && overloadStr != null)
          {
            string procName = row["Name"] as string;
            row["Name"] = procName + ":" + overloadStr;
            if (i > 0 && schema.Rows[i - 1]["Overload"] as string == "1" &&
              schema.Rows[i - 1]["Name"] as string == procName &&
              schema.Rows[i - 1]["Package"] as string == row["Package"] as string &&
              schema.Rows[i - 1]["Schema"] as string == row["Schema"] as string)
            {
                schema.Rows[i - 1]["Name"] = schema.Rows[i - 1]["Name"] + ":1";
            }
          }
        }

        // FullName is "Package.Name", for example "PKG.P:2", only for packaged rows; standalone
        // rows leave it null.
        if (row["Package"] != DBNull.Value)
        {
          row["FullName"] = row["Package"] + "." + row["Name"];
        }
      }

      // On OfficeLite the first four columns are renamed so they carry the same names as on other
      // servers.
      if (connection.ServerType == OracleServerType.OfficeLite)
      {
        schema.Columns[0].ColumnName = "Schema";
        schema.Columns[1].ColumnName = "Package";
        schema.Columns[2].ColumnName = "Name";
        schema.Columns[3].ColumnName = "Overload";
      }

      return schema;
    }

    /// <summary>
    /// True only when the name contains a dot and its first dot-separated part is "%" or an
    /// identifier that needs no quoting. "%.%" is true and "PROC" is false.
    /// </summary>
    private static bool HasMultipleIdentifies(string procedureName)
    {
      if (procedureName.IndexOf('.') < 0)
        return false;

      string[] names = procedureName.Split('.');
      return names[0] == "%" || !OracleUtils.NeedQuote(names[0]);
    }

    private static DataTable GetIndexes(OracleConnection connection, string dataSetName,
      IndexType indexType, string schemaName, string tableName, string indexName)
    {
      OracleDataAdapter da = new OracleDataAdapter(
        GetStoredIndexSql(indexType, schemaName, tableName, indexName), connection);
      DataTable schema = new DataTable(dataSetName);
      da.Fill(schema);
      return schema;
    }

    /// <summary>
    /// Maps a lowercased type name to an empty string, an int 0 or DateTime.MinValue; unmatched
    /// names give null.
    /// </summary>
    private static object GetDefaultValue(string OracleTypeName)
    {
      object res = null;

      switch (OracleTypeName.ToLower(CultureInfo.InvariantCulture))
      {
        case "varchar":
        case "varcharacter":
        case "char":
        case "test":
        case "char varying":
        case "character":
        case "character varying":
        case "longtext":
        case "mediumtext":
        case "national char":
        case "nchar":
        case "text":
        case "tinytext":
        case "set":
        case "enum":
          res = string.Empty;
          break;

        case "year":
        case "int":
        case "integer":
        case "mediumint":
        case "numeric":
        case "smallint":
        case "tinyint":
        case "long":
        case "bigint":
        case "bit":
        case "decimal":
        case "dec":
        case "real":
        case "double":
        case "double precision":
        case "fixed":
          res = 0;
          break;

        case "date":
        case "timestamp":
        case "time":
          res = DateTime.MinValue;
          break;
      }

      return res;
    }

    /// <summary>
    /// Turns a schema identifier into a SQL string literal ready to insert into a query, unquoted
    /// and escaped, for example O'NEIL to 'O''NEIL'; null passes through so callers can skip the
    /// condition.
    /// </summary>
    private static string NormalizeSchemaName(OracleConnection connection, string schemaName)
    {
      if (schemaName == null)
        return null;
      return "'" + EscapeLiteral(OracleUtils.UnQuote(schemaName)) + "'";
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a SQL string literal.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      if (value == null)
        return null;
      return value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps the name in double quotes only when OracleUtils reports that it needs quoting, so
    /// plain names stay as they are.
    /// </summary>
    internal static string QuoteIfNeed(string name)
    {
      if (OracleUtils.NeedQuote(name))
        return "\"" + name + "\"";
      else
        return name;
    }

  }
}
