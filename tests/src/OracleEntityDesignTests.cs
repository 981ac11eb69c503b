/*
 * Builds the EF Core scaffolding model factory from the Oracle design-time services and reads the
 * database behind Sample.ConnectionString. The tests check which tables a TableSelectionSet picks
 * and how its entries are marked as matched, what each column, key and index carries, that foreign
 * keys point at the table and column objects of the same model, and that bad arguments are
 * rejected naming the parameter.
 */
using System;
using System.Linq;
using Devart.Data.Oracle.Entity.Design;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests
{
	public class OracleEntityDesignTests
	{
		private static IDatabaseModelFactory Factory()
		{
			ServiceCollection services = new ServiceCollection();
			// A NullLoggerFactory is registered alongside the design-time services, so the model
			// factory resolves from a plain container with no host.
			services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
			new OracleDesignTimeServices().ConfigureDesignTimeServices(services);
			return services.BuildServiceProvider().GetRequiredService<IDatabaseModelFactory>();
		}

		[Fact]
		public void ReadsSelectedTablesWithColumnsKeysAndIndexes()
		{
			// NOPE names no table, so only two tables are read and its selection entry stays
			// unmatched.
			TableSelectionSet selection = new TableSelectionSet(new[] { "EMPLOYEES", "DEPARTMENTS", "NOPE" }, new[] { "HR" });
			DatabaseModel model = Factory().Create(Sample.ConnectionString(), selection);

			Assert.Equal("HR", model.DatabaseName);
			// Tables come back ordered by name, not in selection order.
			Assert.Equal(new[] { "DEPARTMENTS", "EMPLOYEES" }, model.Tables.Select(table => table.Name));
			TableModel employees = model.Tables[1];
			Assert.Equal("HR", employees.SchemaName);
			Assert.Equal(new[] { "EMPLOYEE_ID", "FIRST_NAME", "LAST_NAME", "EMAIL", "SALARY", "HIRE_DATE", "DEPARTMENT_ID", "MANAGER_ID", "PHOTO" },
				employees.Columns.Select(column => column.Name));
			Assert.Equal(Enumerable.Range(0, 9), employees.Columns.Select(column => column.Ordinal));
			ColumnModel lastName = employees.Columns[2];
			// MaxLength is set for the character column, and PrimaryKeyOrdinal is null for a
			// column outside the key.
			Assert.Equal(new object[] { "NVARCHAR2", false, 25, null }, new object[] { lastName.DataType, lastName.IsNullable, lastName.MaxLength, lastName.PrimaryKeyOrdinal });
			ColumnModel salary = employees.Columns[4];
			// For a NUMBER(8,2) column, precision and scale are set and MaxLength is null.
			Assert.Equal(new object[] { "NUMBER", true, null, 8, 2 }, new object[] { salary.DataType, salary.IsNullable, salary.MaxLength, salary.Precision, salary.Scale });
			// Key ordinals start at 1, not 0.
			Assert.Equal(1, employees.Columns[0].PrimaryKeyOrdinal);
			// The default comes back as its raw SQL text.
			Assert.Equal("SYSDATE", employees.Columns[5].DefaultValue);
			Assert.Equal(2000, employees.Columns[8].MaxLength);

			Assert.Equal(new[] { "EMP_DEPT_FK", "EMP_MANAGER_FK" }, employees.ForeignKeys.Select(key => key.Name));
			ForeignKeyModel department = employees.ForeignKeys[0];
			// Same, not Equal: foreign keys reference the model's own table and column objects.
			Assert.Same(model.Tables[0], department.PrincipalTable);
			Assert.Equal(ReferentialAction.SetNull, department.OnDelete);
			Assert.Same(employees.Columns[6], department.Columns.Single().Column);
			Assert.Same(model.Tables[0].Columns[0], department.Columns.Single().PrincipalColumn);
			Assert.Equal(ReferentialAction.NoAction, employees.ForeignKeys[1].OnDelete);

			Assert.Equal(new[] { "EMP_EMAIL_UK", "EMP_NAME_IX" }, employees.Indexes.Select(index => index.Name));
			Assert.True(employees.Indexes[0].IsUnique);
			Assert.False(employees.Indexes[1].IsUnique);
			// Index columns keep index order, LAST_NAME before FIRST_NAME, not table order.
			Assert.Equal(new[] { "LAST_NAME", "FIRST_NAME" }, employees.Indexes[1].IndexColumns.Select(column => column.Column.Name));
			Assert.Empty(model.Tables[0].Indexes);

			Assert.All(selection.Schemas, schema => Assert.True(schema.IsMatched));
			Assert.Equal(new[] { true, true, false }, selection.Tables.Select(table => table.IsMatched));
		}

		[Fact]
		public void EmptySelectionReadsEveryTableAndCompositeKeys()
		{
			DatabaseModel model = Factory().Create(Sample.ConnectionString(), new TableSelectionSet(new string[0], new string[0]));
			// An empty selection reads every schema, ordered by schema and then by table name.
			Assert.Equal(new[] { "HR.DEPARTMENTS", "HR.EMPLOYEES", "HR.JOB_HISTORY", "SCOTT.DEPT" }, model.Tables.Select(table => table.SchemaName + "." + table.Name));
			TableModel history = model.Tables[2];
			// A composite key numbers its columns 1 and 2, and the column outside it gets null.
			Assert.Equal(new int?[] { 1, 2, null }, history.Columns.Select(column => column.PrimaryKeyOrdinal));
			Assert.Equal(ReferentialAction.Cascade, history.ForeignKeys.Single().OnDelete);
			Assert.Same(model.Tables[1], history.ForeignKeys.Single().PrincipalTable);
		}

		[Fact]
		public void SelectionMatchingNothingGivesNoTables()
		{
			// DEPT exists only under SCOTT, so the table filter applies within the schema filter
			// and both entries stay unmatched.
			TableSelectionSet selection = new TableSelectionSet(new[] { "DEPT" }, new[] { "NOBODY" });
			Assert.Empty(Factory().Create(Sample.ConnectionString(), selection).Tables);
			Assert.False(selection.Schemas.Single().IsMatched);
			Assert.False(selection.Tables.Single().IsMatched);
		}

		[Fact]
		public void ArgumentsAreChecked()
		{
			IDatabaseModelFactory factory = Factory();
			TableSelectionSet selection = new TableSelectionSet(new string[0], new string[0]);
			// A null connection string gives ArgumentNullException and an empty one
			// ArgumentException, both naming connectionString.
			Assert.Equal("connectionString", Assert.Throws<ArgumentNullException>(() => factory.Create(null, selection)).ParamName);
			Assert.Equal("connectionString", Assert.Throws<ArgumentException>(() => factory.Create("", selection)).ParamName);
			Assert.Equal("tableSelectionSet", Assert.Throws<ArgumentNullException>(() => factory.Create(Sample.ConnectionString(), null)).ParamName);
			Assert.Throws<ArgumentNullException>(() => new OracleDatabaseModelFactory(null));
		}
	}
}
