/*
 * Tests the design-time provider pieces against the sample server. These are the object factory,
 * the connection control, the schema enumeration collections, the overload suffix parser, the
 * parameter value editor and the rename dialog. Schema tests go through Enumerate, which builds a
 * fresh connection and enumerator for each call and turns every reader row into a name-to-value
 * dictionary. Column then takes one key from those rows, so whole result columns can be compared
 * in order. Tests that open modal windows run through WinFormsDriver.WhileShown, whose probe fills
 * in or closes the dialog while the enumeration or edit call is blocked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Devart.Data.Oracle.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace Tests
{
	public class OracleVsSchemaTests
	{
		/// <summary>
		/// Builds a new connection support object, points it at the sample server and wraps it in a
		/// DataConnection for a fresh enumerator, so calls share no state. The collection name is
		/// both the object type and the only parameter, and an empty restriction list is passed as
		/// null. Each row becomes a dictionary from item name to value. A null reader gives an
		/// empty list, and a row with duplicate item names would make ToDictionary throw.
		/// </summary>
		private static List<Dictionary<string, object>> Enumerate(string collection, params string[] restrictions)
		{
			OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
			DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
			support.ConnectionString = Sample.ConnectionString();
			OracleDataObjectEnumerator enumerator = new OracleDataObjectEnumerator();
			enumerator.Connection = new DataConnection(support);
			DataReader reader = enumerator.EnumerateObjects(collection, null, restrictions.Length == 0 ? null : restrictions, null, new object[] { collection });
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			while (reader != null && reader.Read())
				rows.Add(Enumerable.Range(0, reader.ItemCount).ToDictionary(reader.GetItemName, reader.GetItem));
			return rows;
		}

		/// <summary>
		/// This is a lazy projection of one key per row. Lookups are case-sensitive, so the key
		/// must match the collection's own spelling, and a missing key throws KeyNotFoundException.
		/// </summary>
		private static IEnumerable<object> Column(IEnumerable<Dictionary<string, object>> rows, string name)
		{
			return rows.Select(row => row[name]);
		}

		[Fact]
		public void FactoryCreatesTheProvidersObjects()
		{
			OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
			Assert.IsType<OracleConnectionUIControl>(factory.CreateObject(typeof(DataConnectionUIControl)));
			Assert.IsType<OracleConnectionProperties>(factory.CreateObject(typeof(DataConnectionProperties)));
			Assert.IsType<OracleConnection>(((DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport))).ProviderObject);
			// Types the factory does not know yield null rather than an exception.
			Assert.Null(factory.CreateObject(typeof(string)));
		}

		[Fact]
		public void ConnectionControlShowsAndWritesTheConnectionString()
		{
			OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
			DataConnectionProperties properties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			DataConnectionUIControl control = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			// The properties are parsed before Initialize and LoadProperties, so the control has
			// values to show.
			properties.Parse("Data Source=mine.db;User Id=SHOP");
			control.Initialize(properties);
			control.LoadProperties();
			// The text boxes sit in the control's first child, in the order data source, user id,
			// password.
			TextBox[] boxes = control.Controls[0].Controls.OfType<TextBox>().ToArray();
			Assert.Equal(new[] { "mine.db", "SHOP", "" }, boxes.Select(box => box.Text));
			Assert.True(boxes[2].UseSystemPasswordChar);

			boxes[1].Text = "SALES";
			boxes[2].Text = "secret";
			// Edits in the boxes reach the properties at once. Keys parsed from the original
			// string keep their lowercase spelling, while the added password key has its own
			// casing.
			Assert.Equal("data source=mine.db;user id=SALES;Password=secret", properties.ToFullString());
			boxes[2].Text = "";
			// Clearing the password drops the key rather than writing an empty value.
			Assert.Equal("data source=mine.db;user id=SALES", properties.ToFullString());
		}

		[Fact]
		public void RootAndRoutineCollections()
		{
			Dictionary<string, object> root = Enumerate("Root").Single();
			Assert.Equal(new object[] { "HR", "HR" }, new[] { root["User"], root["Schema"] });

			// The expected lists here are in name order, so whole columns are compared directly.
			Assert.Equal(new object[] { "LIST_COLUMNS", "REFRESH_STATS" }, Column(Enumerate("Procedures", "HR"), "Name"));
			Assert.Equal(new object[] { "NEXT_EMPLOYEE_ID" }, Column(Enumerate("Functions", "HR"), "Name"));
			List<Dictionary<string, object>> members = Enumerate("PackageProcedures", "HR", "EMP_PKG");
			// Overloaded package members carry a colon and an overload number, as in
			// FIND_EMPLOYEE:1 and FIND_EMPLOYEE:2, and FullName adds the package prefix.
			Assert.Equal(new object[] { "FIND_EMPLOYEE:1", "FIND_EMPLOYEE:2", "GET_SALARY", "HIRE", "RAISE_SALARY", "RESET_ALL" }, Column(members, "Name"));
			Assert.Equal("EMP_PKG.FIND_EMPLOYEE:2", members[1]["FullName"]);
			// A package restriction ending in a dot lists every member, matching
			// PackageProcedures. Naming a member after the dot narrows the list to that member.
			Assert.Equal(Column(members, "Name"), Column(Enumerate("PackageObjects", "HR", "EMP_PKG."), "Name"));
			Assert.Equal(new object[] { "GET_SALARY" }, Column(Enumerate("PackageObjects", "HR", "EMP_PKG.GET_SALARY"), "Name"));

			List<Dictionary<string, object>> arguments = Enumerate("Arguments", "HR", "EMP_PKG.RAISE_SALARY");
			// Arguments keep their declared order, and the Procedure column holds the
			// package-qualified name. The IN/OUT direction of P_AMOUNT is what the package wizard
			// tests later expect as a ref parameter.
			Assert.Equal(new object[] { "P_ID", "P_AMOUNT" }, Column(arguments, "Name"));
			Assert.Equal(new object[] { "IN", "IN/OUT" }, Column(arguments, "Direction"));
			Assert.All(arguments, row => Assert.Equal("EMP_PKG.RAISE_SALARY", row["Procedure"]));
			// An overloaded procedure is named with its suffix, and a third restriction picks one
			// argument by name.
			Assert.Equal(new object[] { "P_NAME" }, Column(Enumerate("Arguments", "HR", "EMP_PKG.FIND_EMPLOYEE:2", "P_NAME"), "Name"));
		}

		[Fact]
		public void IndexKeyAndOtherCollections()
		{
			List<Dictionary<string, object>> indexes = Enumerate("Indexes", "HR", "EMPLOYEES");
			Assert.Equal(new object[] { "EMP_EMAIL_UK", "EMP_NAME_IX", "EMP_UPPER_NAME_IX" }, Column(indexes, "Name"));
			Assert.Equal(new object[] { 2L, 1L, 1L }, Column(indexes, "IndexType"));
			Assert.Equal(new object[] { "DEPT_ID_PK", "EMP_EMP_ID_PK", "JHIST_PK" }, Column(Enumerate("PrimaryKeys", "HR"), "Name"));
			// Key spelling differs between collections (COLUMNNAME, NAME, Name), and Column needs
			// the exact one.
			Assert.Equal(new object[] { "DEPARTMENT_ID", "MANAGER_ID" }, Column(Enumerate("ForeignKeyColumns", "HR", "EMPLOYEES"), "COLUMNNAME"));
			Assert.Equal(new object[] { "EMPLOYEE_ID", "LAST_NAME", "DEPARTMENT_NAME" }, Column(Enumerate("ViewColumns", "HR", "EMP_DETAILS_VIEW"), "NAME"));
			// A null table restriction gives no view columns rather than all of them.
			Assert.Empty(Enumerate("ViewColumns", "HR", null));
			Assert.Equal(new object[] { "DEPT" }, Column(Enumerate("Tables", "SCOTT"), "NAME"));
		}

		[Fact]
		public void ProcedureColumnsRunTheProcedureOnceItsParametersAreGiven()
		{
			List<Dictionary<string, object>> columns = null;
			// Enumerating procedure columns opens ColumnsDialog to ask for the procedure's
			// parameter values. The probe types the table name, presses OK and returns a non-null
			// string so the timer stops, and the dialog is left closed by its own OK result.
			WinFormsDriver.WhileShown(() => columns = Enumerate("ProcedureColumns", "HR", "LIST_COLUMNS"), form =>
			{
				if (!(form is ColumnsDialog))
					return null;
				Sample.Find<TextBox>(form).Text = "DEPARTMENTS";
				Sample.Find<Button>(form, button => button.Text == "OK").PerformClick();
				return "";
			});
			Assert.Equal(new object[] { "COLUMN_NAME", "COLUMN_ID", "DATA_TYPE" }, Column(columns, "Name"));
			Assert.Equal(new object[] { "VARCHAR2", "NUMBER", "VARCHAR2" }, Column(columns, "DataType"));
			Assert.All(columns, row => Assert.Equal("LIST_COLUMNS", row["StoredProcedure"]));

			// Here the probe only answers for the dialog, so WhileShown closes it without OK and
			// the enumeration yields no columns.
			WinFormsDriver.WhileShown(() => columns = Enumerate("ProcedureColumns", "HR", "LIST_COLUMNS"),
				form => form is ColumnsDialog ? "" : null);
			Assert.Empty(columns);
		}

		[Fact]
		public void OverloadSuffixNeedsAColon()
		{
			string name = "PROC:12";
			// GetOverload strips a colon suffix from the name through ref and returns its number:
			// PROC:12 gives 12 and leaves PROC.
			Assert.Equal(12, OracleDataObjectEnumerator.GetOverload(ref name));
			Assert.Equal("PROC", name);
			name = "PROC12";
			// Without a colon, trailing digits stay part of the name and the result is 0.
			Assert.Equal(0, OracleDataObjectEnumerator.GetOverload(ref name));
			Assert.Equal("PROC12", name);
		}

		[Fact]
		public void ValueEditorEditsArrayElements()
		{
			OracleParameter parameter = new OracleParameter("P", OracleDbType.Number);
			parameter.ArrayLength = 2;
			parameter[0] = 1.5m;
			parameter[1] = DBNull.Value;
			// A two-element array parameter, with one DBNull element, is edited through the grid's
			// String Value column.
			using (OracleParameterValueEditor editor = new OracleParameterValueEditor(parameter))
			{
				editor.Show();
				DataTable rows = ((DataView)Sample.Find<DataGrid>(editor).DataSource).Table;
				Assert.Equal(new object[] { "1.5", DBNull.Value }, rows.Rows.Cast<DataRow>().Select(row => row["String Value"]));
				// A fixed-length array forbids new rows, unlike the Table-typed parameter in the
				// next test.
				Assert.False(rows.DefaultView.AllowNew);
				rows.Rows[1]["String Value"] = "7";
				// Entering text that is not a number shows a second form. The probe reads the text
				// of any form other than the editor and closes it, and the cell returns to 1.5.
				string message = WinFormsDriver.WhileShown(() => rows.Rows[0]["String Value"] = "abc", form => form != editor ? WinFormsDriver.AllText(form) : null);
				Assert.NotNull(message);
				Assert.Equal("1.5", rows.Rows[0]["String Value"]);
				Button ok = Sample.Find<Button>(editor, button => button.Text == "OK");
				// The OK button's rectangle, mapped through screen coordinates into the editor,
				// must lie inside the editor's client area.
				Assert.True(editor.ClientRectangle.Contains(editor.RectangleToClient(ok.RectangleToScreen(ok.ClientRectangle))));
				ok.PerformClick();
			}
			// Pressing OK writes the grid back as decimals: 1.5 and 7.
			Assert.Equal(new object[] { 1.5m, 7m }, new[] { parameter[0], parameter[1] });
		}

		[Fact]
		public void ValueEditorLetsCollectionsGrow()
		{
			OracleParameter parameter = new OracleParameter("P", OracleDbType.Table);
			using (OracleParameterValueEditor editor = new OracleParameterValueEditor(parameter))
			{
				editor.Show();
				DataTable rows = ((DataView)Sample.Find<DataGrid>(editor).DataSource).Table;
				// A Table-typed parameter starts empty and accepts new rows. After OK, the one
				// added row sets ArrayLength to 1 and keeps its string value.
				Assert.True(rows.DefaultView.AllowNew);
				DataRow row = rows.NewRow();
				row["String Value"] = "x";
				rows.Rows.Add(row);
				Sample.Find<Button>(editor, button => button.Text == "OK").PerformClick();
			}
			Assert.Equal(1, parameter.ArrayLength);
			Assert.Equal("x", parameter[0]);
		}

		[Fact]
		public void NameDialogEnablesOkOnlyForANewName()
		{
			using (ObjectNameForm form = new ObjectNameForm("EMPLOYEES", "HR"))
			{
				form.Show();
				// OK stays disabled while the new name equals the original and is enabled once the
				// name differs.
				form.SetOriginalName("EMPLOYEES");
				form.SetNewName("EMPLOYEES");
				Button ok = Sample.Find<Button>(form, button => button.Text == "OK");
				Assert.False(ok.Enabled);
				form.SetNewName("STAFF");
				Assert.True(ok.Enabled);
				Assert.Equal("STAFF", form.GetNewName());
				Assert.Equal("Select name for EMPLOYEES", form.Text);
			}
		}
	}
}
