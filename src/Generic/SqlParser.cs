namespace Generic {
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using System.Web.UI.WebControls;
    
    /// <summary>
    /// Wraps one SqlCommand, its adapter and a one-table DataSet; the command, adapter and data set
    /// are rebuilt by InitializeComponent, while the connection object is created once per
    /// instance.
    /// </summary>
    public class SqlParser {
        private System.Data.SqlClient.SqlConnection sqlConnection1 = new System.Data.SqlClient.SqlConnection();
        private System.Data.SqlClient.SqlDataAdapter sqlDataAdapter1;
        private System.Data.SqlClient.SqlCommand sqlSelectCommand1;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable dataTable1;
        
		/// <summary>
		/// Holds the text last given to ChangeSqlStatement; a leading "[" marks it as a stored
		/// procedure.
		/// </summary>
		private string mszSQLStatement = "";
		private string mszConnectionString = "a";
        private static string CONNECTED_MESSAGE = "Connected OK";
        
		/// <summary>
		/// Compared with the full type name of each parameter value in BuildParametersUp, so only
		/// these four runtime types get an explicit SqlDbType.
		/// </summary>
		private string DEFAULT_INT_HANDLER = "System.Int32";
		private string DEFAULT_DATE_HANDLER = "System.DateTime";
		private string DEFAULT_CHARACTER_HANDLER = "System.String";
		private string DEFAULT_DECIMAL_HANDLER = "System.Decimal";
		
		//should we, by default, return this query's result as an XML - based upon the constructor called ?
		//this is the answer to that question...
		private bool XMLReturned = false;
		private bool bThisIsAStoredProcedure = false;
		//should we keep a connection alive?
		private bool bKeepConnectionAlive = true;
        
		/// <summary>
		/// The parameterless constructor leaves the command with no text and no parameters;
		/// ChangeSqlStatement and ChangeConnectionString must be called before use.
		/// </summary>
		public SqlParser() {
            InitializeComponent();
            sqlSelectCommand1.Connection = sqlConnection1;
            sqlDataAdapter1.SelectCommand = sqlSelectCommand1;
		}
		//called to parse a sql statement, and have the constructor (always actioned on creation)
		//then figure out what we're going to do time - called to parse a SQL Statement with NO parameters
		public SqlParser(string pszSQLStatement) {
			// An empty Hashtable gives a command that carries only @RETURN_VALUE.
			SqlParserMain(pszSQLStatement, new System.Collections.Hashtable());
		}

		//called to parse a sql statement, and have the constructor (always actioned on creation)
		//then figure out what we're going to do time, sql input parameters are passed in.
		public SqlParser(string pszSQLStatement, System.Collections.Hashtable phtUsersSqlInputValues) {
			SqlParserMain(pszSQLStatement, phtUsersSqlInputValues);
		}
        
		//called to parse a sql statement, and have the constructor (always actioned on creation)
		//then figure out what we're going to do time, sql input parameters are passed in.
		private void SqlParserMain(string pszSQLStatement, System.Collections.Hashtable phtUsersSqlInputValues) {
            
			// InitializeComponent must run first, because it creates the command that
			// ChangeSqlStatement writes into.
			InitializeComponent();
			//if this is a stored procedure - add in the RETURN VALUE first, 
            
			ChangeSqlStatement(pszSQLStatement);
			
			// Only a statement whose first character is "[" is run as a stored procedure, for
			// example "[dbo].[GetOffices]"; any other text stays a text command.
			if (mszSQLStatement.IndexOf("[") == 0) bThisIsAStoredProcedure = true;

			if (bThisIsAStoredProcedure) sqlSelectCommand1.CommandType = CommandType.StoredProcedure;


			sqlSelectCommand1.Connection = sqlConnection1;
			// The return value parameter is added before the user parameters, so it is always at
			// index zero.
			sqlSelectCommand1.Parameters.Add(
				new System.Data.SqlClient.SqlParameter(
				"@RETURN_VALUE", 
				SqlDbType.Int, 
				4, 
				ParameterDirection.ReturnValue, 
				false, 
				((System.Byte)(10)), 
				((System.Byte)(0)), 
				"", 
				DataRowVersion.Current, 
				null));

			// Parameters are named with a leading "@" added when the key lacks one, so a key
			// "OfficeId" becomes "@OfficeId".
			sqlSelectCommand1 = BuildParametersUp(sqlSelectCommand1, phtUsersSqlInputValues);

			// Each parameter is looked up under the name BuildParametersUp gave it, and the value
			// is written again as the original object rather than its string.
			foreach (Object sHashTableKey in phtUsersSqlInputValues.Keys) {
				sqlDataAdapter1.SelectCommand.Parameters[(sHashTableKey.ToString().IndexOf("@") != 0 ? "@" : "") + sHashTableKey.ToString()].Value = phtUsersSqlInputValues[sHashTableKey.ToString()];
			}
			sqlDataAdapter1.SelectCommand = sqlSelectCommand1;
			sqlSelectCommand1.CommandText = pszSQLStatement;

		}


		public void doUpdate() {
			sqlSelectCommand1.ExecuteNonQuery();
		}

		public static string[] GetADataRowAsStringArray(System.Data.SqlClient.SqlCommand cmd) {
			// SingleRow returns at most one row; with no rows, each entry stays null.
			System.Data.SqlClient.SqlDataReader read = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);
			String[]values=new String[read.FieldCount];
			if (read.Read()) {
				for (int i = 0; i < values.Length; i++) values[i] = read[i].ToString();
			}
			read.Close();
			return values;
		}
        
		public static void PopulateADropDownListBox(ref DropDownList ddlGeneric, System.Data.SqlClient.SqlCommand cmdGeneric) {
			PopulateADropDownListBox(ref ddlGeneric, cmdGeneric, "", "");
		}

		/// <summary>
		/// The parameter is only set when szValue is not empty, so an empty value leaves any
		/// earlier value in place. The connection must already be open.
		/// </summary>
		public static void PopulateADropDownListBox(ref DropDownList ddlGeneric, System.Data.SqlClient.SqlCommand cmdGeneric, string pszParameterName, string szValue) {
			if (szValue != "") {
				cmdGeneric.Parameters[pszParameterName].Value = szValue;
			}
			System.Data.SqlClient.SqlDataReader reader;
			reader = cmdGeneric.ExecuteReader();
			while (reader.Read()) {
				// Column 1 is the shown text and column 0 the value, so the query must select the
				// value column first.
				ddlGeneric.Items.Add(new ListItem(reader[1].ToString(),reader[0].ToString()));
			}
			////close the reader once we're done with it..
			reader.Close();
			
		}

		public static void PopulateAWindowsDropDownListBox(ComboBox ddlGeneric, System.Data.OleDb.OleDbCommand cmdGeneric) {
			PopulateAWindowsDropDownListBox(ddlGeneric, cmdGeneric, "", "");
		}
		
		/// <summary>
		/// Unlike the web version, this one opens the connection when needed and always closes it
		/// at the end.
		/// </summary>
		public static void PopulateAWindowsDropDownListBox(ComboBox ddlGeneric, System.Data.OleDb.OleDbCommand cmdGeneric, string pszParameterName, string szValue) {
			//need to open connection for this sql statement
			//open the connection again, so that once any stored procs call
			//and the main connection channel is no longer beign used we can
			//reopen it for our purposes, this is a smart connection fix - and is must
			//be opened after any possible stored proc calls, as the connection channel is then free for reuse
			if (cmdGeneric.Connection.State != System.Data.ConnectionState.Open) {
				cmdGeneric.Connection.Open();
			}
            
			if (szValue != "") {
				cmdGeneric.Parameters[pszParameterName].Value = szValue;
			}
			System.Data.OleDb.OleDbDataReader reader;
			reader = cmdGeneric.ExecuteReader();

			while (reader.Read()) {
				ddlGeneric.Items.Add(new ListItem(reader[1].ToString(),reader[0].ToString()));
			}
			////close the reader once we're done with it..
			reader.Close();
			if (cmdGeneric.Connection.State == System.Data.ConnectionState.Open) {
				cmdGeneric.Connection.Close();
			}
			
		}


		/// <summary>
		/// Types other than int, string, DateTime and decimal get a VarChar parameter, as the value is
		/// written as its string.
		/// </summary>
		public System.Data.SqlClient.SqlCommand BuildParametersUp(System.Data.SqlClient.SqlCommand nPassedInCommandObject, System.Collections.Hashtable nhtUsersSqlInputValues) {
			string szKey = "";
			string szType = "";
			string szParameterSymbol = "";
			foreach (Object sHashTableKey in nhtUsersSqlInputValues.Keys) {
				szKey = sHashTableKey.ToString();
				szType = nhtUsersSqlInputValues[szKey].GetType().ToString();
				szParameterSymbol = "";
				if (szKey.IndexOf("@") != 0)  szParameterSymbol = "@";
				if (szType == DEFAULT_INT_HANDLER) {
					nPassedInCommandObject.Parameters.Add(new System.Data.SqlClient.SqlParameter(szParameterSymbol + szKey, System.Data.SqlDbType.Int));
				} else if (szType == DEFAULT_CHARACTER_HANDLER) {
					nPassedInCommandObject.Parameters.Add(new System.Data.SqlClient.SqlParameter(szParameterSymbol + szKey, System.Data.SqlDbType.VarChar));
				} else if (szType == DEFAULT_DATE_HANDLER) {
					nPassedInCommandObject.Parameters.Add(new System.Data.SqlClient.SqlParameter(szParameterSymbol + szKey, System.Data.SqlDbType.SmallDateTime));
				} else if (szType == DEFAULT_DECIMAL_HANDLER) {
					nPassedInCommandObject.Parameters.Add(new System.Data.SqlClient.SqlParameter(szParameterSymbol + szKey, System.Data.SqlDbType.Decimal));
				} else {
					nPassedInCommandObject.Parameters.Add(new System.Data.SqlClient.SqlParameter(szParameterSymbol + szKey, System.Data.SqlDbType.VarChar));
				}
				// The value is always stored as its string, so a DateTime passes through its
				// ToString form and is parsed by the provider.
				nPassedInCommandObject.Parameters[szParameterSymbol + szKey].Value = nhtUsersSqlInputValues[szKey].ToString();
			}
			return nPassedInCommandObject;
		}

		public System.Data.SqlClient.SqlDataReader ReturnReaderFromSQL() {
			return sqlSelectCommand1.ExecuteReader();
		}
        
		public string ReturnValueFromSQL() {
			return Convert.ToString(sqlSelectCommand1.ExecuteScalar());
		}

		/// <summary>
		/// Sets the connection string and opens the connection straight away; an open connection is
		/// closed first, as its connection string cannot change while open.
		/// </summary>
		public void ChangeConnectionString(string pszConnectionString) {
			mszConnectionString = pszConnectionString;
			if (sqlConnection1.State == System.Data.ConnectionState.Open) sqlConnection1.Close();
			sqlConnection1.ConnectionString = mszConnectionString;
			if (sqlConnection1.State != System.Data.ConnectionState.Open) {
				sqlConnection1.Open();
			}
		}

		public void ChangeSqlStatement(string pszSQLStatement) {
			//set so that we can output the actual sql statement.
			mszSQLStatement = pszSQLStatement;
			sqlSelectCommand1.CommandText = pszSQLStatement;
		}

		/// <summary>
		/// Fills Table1 with the statement's rows, replacing those of an earlier call, and returns
		/// CONNECTED_MESSAGE on success or the exception text on failure; callers compare against
		/// that exact string.
		/// </summary>
		private string CommonConnection(string pszSQLStatement) {
			//common connection elements the same :
			//0. check whether a connection is already made, if so re-use it,
			//   no need to open and close it all the time !

			//common to all, open the connection
			try {
				if (sqlConnection1.State != System.Data.ConnectionState.Open) {
					sqlConnection1.Open();
				}
				dataTable1.Clear();
				sqlDataAdapter1.Fill(dataTable1);
				return CONNECTED_MESSAGE;
			}
			catch (System.Exception e) {
				return e.ToString();
			}

			
		}

		private void CommonClose() {
		 
			 //common to all, have to have the closed version here ..
			 if (!bKeepConnectionAlive) {
				 sqlConnection1.Close();
			 }
		}

        
		/// <summary>
		/// The XML comes from dataSet1, which CommonConnection fills with the statement's rows.
		/// </summary>
		public string SqlToXML() {
			SetXMLReturned(true);
			string szReturnValue;
			if ( (szReturnValue = CommonConnection(mszSQLStatement)) == CONNECTED_MESSAGE) {
				return dataSet1.GetXml();
			} else {
				return szReturnValue;
			}
            
		}
		
		/// <summary>
		/// Closes the connection only when KeepConnectionAlive(false) has been called; the default
		/// keeps it open.
		/// </summary>
		public System.Data.DataSet SqlToDataSet() {
			if (CommonConnection(mszSQLStatement)== CONNECTED_MESSAGE) {
				CommonClose();
				return dataSet1;
			} else {
				CommonClose();
				return null;
			}
		}

		public System.Data.SqlClient.SqlDataAdapter GetSqlDataAdapter() {
			return sqlDataAdapter1;
		}
        
		public void KeepConnectionAlive(bool pbUserChoice) {
			//set so that we can keep the connection open.
			bKeepConnectionAlive = pbUserChoice;
		}
        
		public void SetXMLReturned(bool pbUserChoice) {
			//we can override this at any time, so that we can send back an xml rather than a dataset
			//and visa versa
			XMLReturned = pbUserChoice;
		}

		/// <summary>
		/// The data set locale is fixed to en-GB, so date and number formatting inside it does not
		/// follow the machine culture.
		/// </summary>
		private void InitializeComponent() {
			this.sqlDataAdapter1 = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			//
			// sqlDataAdapter1
			//
			this.sqlDataAdapter1.SelectCommand = this.sqlSelectCommand1;
			this.dataSet1 = new System.Data.DataSet();
			this.dataTable1 = new System.Data.DataTable();
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
			// 
			// dataSet1
			// 
			this.dataSet1.DataSetName = "NewDataSet";
			this.dataSet1.Locale = new System.Globalization.CultureInfo("en-GB");
			this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
																		  this.dataTable1});
			// 
			// dataTable1
			// 
			this.dataTable1.TableName = "Table1";
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();

		}
	}
}
