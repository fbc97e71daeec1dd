namespace Generic.Tests {
	using System.Collections;
	using System.Data.SqlClient;
	using System.Web.UI.WebControls;
	using Xunit;

	public class SqlParserTests : IClassFixture<SqlServerFixture> {
		private string msConnectionString;

		public SqlParserTests(SqlServerFixture sfServer) {
			msConnectionString = sfServer.msConnectionString;
		}

		private SqlParser Connect(SqlParser spParser) {
			spParser.ChangeConnectionString(msConnectionString);
			return spParser;
		}

		private static Hashtable Values(params object[] oaKeysAndValues) {
			Hashtable htValues = new Hashtable();
			// Pairs are read two at a time; an odd count makes the last key read past the end and
			// throw.
			for (int i = 0; i < oaKeysAndValues.Length; i += 2) htValues[oaKeysAndValues[i]] = oaKeysAndValues[i + 1];
			return htValues;
		}

		// Creates a table of three offices, each inserted by a parameterised doUpdate.
		private void CreateOffices(string sTable) {
			Connect(new SqlParser("CREATE TABLE " + sTable + " (Id int, Name varchar(50))")).doUpdate();
			foreach (object[] oaOffice in new[] { new object[] { 1, "Leeds" }, new object[] { 2, "York" }, new object[] { 3, "Hull" } }) {
				// Each row is a separate parser and statement, with its values bound as
				// parameters.
				Connect(new SqlParser("INSERT INTO " + sTable + " (Id, Name) VALUES (@Id, @Name)", Values("@Id", oaOffice[0], "@Name", oaOffice[1]))).doUpdate();
			}
		}

		[Fact]
		public void InsertWithDoUpdateThenReadBackWithAParameter() {
			CreateOffices("Inserted");
			// With Id >= 2, the reader yields York and then Hull, in Id order.
			SqlDataReader drOffices = Connect(new SqlParser("SELECT Id, Name FROM Inserted WHERE Id >= @Id ORDER BY Id", Values("@Id", 2))).ReturnReaderFromSQL();
			Assert.True(drOffices.Read());
			Assert.Equal(2, drOffices.GetInt32(0));
			Assert.Equal("York", drOffices.GetString(1));
			Assert.True(drOffices.Read());
			// Columns can also be read by name through the reader's indexer.
			Assert.Equal("Hull", drOffices["Name"]);
			Assert.False(drOffices.Read());
			drOffices.Close();
		}

		[Fact]
		public void StoredProcedureWithAParameter() {
			CreateOffices("Procedures");
			Connect(new SqlParser("CREATE PROCEDURE [dbo].[GetOffices] @Id int AS SELECT Name FROM Procedures WHERE Id = @Id")).doUpdate();
			// The procedure name alone is given as the statement, with @Id 3 as its value, so
			// exactly the Hull row comes back.
			SqlDataReader drOffices = Connect(new SqlParser("[dbo].[GetOffices]", Values("@Id", 3))).ReturnReaderFromSQL();
			Assert.True(drOffices.Read());
			Assert.Equal("Hull", drOffices.GetString(0));
			Assert.False(drOffices.Read());
			drOffices.Close();
		}

		[Fact]
		public void PopulateADropDownListBoxWithAndWithoutItsParameter() {
			CreateOffices("DropDown");
			SqlParser spParser = Connect(new SqlParser("SELECT Id, Name FROM DropDown WHERE Id >= @Id ORDER BY Id", Values("@Id", 1)));
			DropDownList ddlOffices = new DropDownList();
			// The list takes its values from the first column and its texts from the second, so
			// York carries value "2".
			SqlParser.PopulateADropDownListBox(ref ddlOffices, spParser.GetSqlDataAdapter().SelectCommand);
			Assert.Equal(3, ddlOffices.Items.Count);
			Assert.Equal("2", ddlOffices.Items.FindByText("York").Value);
			ddlOffices.Items.Clear();
			// The extra name and value override @Id, so only Id 3 remains and the list holds Hull
			// alone.
			SqlParser.PopulateADropDownListBox(ref ddlOffices, spParser.GetSqlDataAdapter().SelectCommand, "@Id", "3");
			Assert.Equal("Hull", ddlOffices.Items[0].Text);
			Assert.Single(ddlOffices.Items);
		}

		[Fact]
		public void BuildInsertStatementWithPlainKeysThroughDoUpdate() {
			Connect(new SqlParser("CREATE TABLE Plain (Id int, Name varchar(50))")).doUpdate();
			// These keys have no "@". BuildInsertStatement still produces @Id and @Name
			// placeholders, and doUpdate binds these keys to them.
			Hashtable htOffice = Values("Id", 7, "Name", "Ripon");
			Connect(new SqlParser(StringUtilities.BuildInsertStatement("Plain", htOffice), htOffice)).doUpdate();
			Assert.Equal("Ripon", Connect(new SqlParser("SELECT Name FROM Plain WHERE Id = @Id", Values("Id", 7))).ReturnValueFromSQL());
		}

		[Fact]
		public void SqlToDataSetAndSqlToXmlGiveTheStatementsRows() {
			CreateOffices("Filled");
			SqlParser spParser = Connect(new SqlParser("SELECT Id, Name FROM Filled WHERE Id >= @Id ORDER BY Id", Values("Id", 2)));
			// With the connection not kept alive, SqlToDataSet can still be called twice, and the
			// second call gives the same two rows.
			spParser.KeepConnectionAlive(false);
			// The result table is named "Table1", not the usual "Table".
			System.Data.DataTable dtOffices = spParser.SqlToDataSet().Tables["Table1"];
			Assert.Equal(2, dtOffices.Rows.Count);
			Assert.Equal("York", dtOffices.Rows[0]["Name"]);
			Assert.Equal(2, spParser.SqlToDataSet().Tables[0].Rows.Count);
			spParser.ChangeSqlStatement("SELECT Id, Name FROM Filled WHERE Id > @Id");
			// The new statement keeps the earlier Id value 2, so "Id > 2" leaves Hull alone. Line
			// endings follow the platform's newline.
			Assert.Equal("<NewDataSet>\r\n  <Table1>\r\n    <Id>3</Id>\r\n    <Name>Hull</Name>\r\n  </Table1>\r\n</NewDataSet>".Replace("\r\n", System.Environment.NewLine), spParser.SqlToXML());
			spParser.ChangeSqlStatement("SELECT Id FROM NoSuchTable");
			// A failing statement makes SqlToDataSet return null, while SqlToXML returns text
			// holding the error message.
			Assert.Null(spParser.SqlToDataSet());
			Assert.Contains("no such table", spParser.SqlToXML());
		}

		[Fact]
		public void ReturnValueFromSqlGivesTheFirstColumnOfTheFirstRow() {
			CreateOffices("Counted");
			// Connecting the same parser twice does no harm; COUNT(*) comes back as the string
			// "3".
			Assert.Equal("3", Connect(Connect(new SqlParser("SELECT COUNT(*) FROM Counted"))).ReturnValueFromSQL());
			// A boolean parameter is read back as its string form "True".
			Assert.Equal("True", Connect(new SqlParser("SELECT @Shown", Values("Shown", true))).ReturnValueFromSQL());
			// A query with no row gives an empty string, not null.
			Assert.Equal("", Connect(new SqlParser("SELECT Name FROM Counted WHERE Id = 9")).ReturnValueFromSQL());
		}

		[Fact]
		public void GetADataRowAsStringArrayGivesEachValueAsItsString() {
			CreateOffices("Row");
			SqlCommand cmdOffice = Connect(new SqlParser("SELECT Id, Name FROM Row WHERE Id = @Id", Values("Id", 2))).GetSqlDataAdapter().SelectCommand;
			Assert.Equal(new[] { "2", "York" }, SqlParser.GetADataRowAsStringArray(cmdOffice));
			cmdOffice.Parameters["@Id"].Value = 9;
			// With no matching row, the result is still one entry per column, but each entry is
			// null.
			Assert.Equal(new string[2], SqlParser.GetADataRowAsStringArray(cmdOffice));
		}

		[Fact]
		public void MissingTableThrowsSqlException() {
			SqlException seError = Assert.Throws<SqlException>(() => Connect(new SqlParser("SELECT Id FROM NoSuchTable")).ReturnReaderFromSQL());
			Assert.Contains("no such table", seError.Message);
		}
	}
}
