// Stand-in for Microsoft SQL Server, for the tests and tries of this library only; it is no SQL
// Server. It listens on 127.0.0.1 at the port given as the first argument, speaks as much of the
// TDS protocol (7.4) as the library's SqlClient calls need, accepts any login, and hands every
// statement to SQLite on the database file given as the second argument (created when missing).
// "CREATE PROCEDURE name @a int, ... AS body" keeps the body under that name; a call runs it.
namespace SqlServerStandIn {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using Microsoft.Data.Sqlite;

	public class Program {
		public static void Main(string[] args) {
			TcpListener tlListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			tlListener.Start();
			string sConnectionString = new SqliteConnectionStringBuilder { DataSource = args[1] }.ToString();
			Console.WriteLine("listening on 127.0.0.1:" + args[0]);
			while (true) {
				TcpClient tcClient = tlListener.AcceptTcpClient();
				new Thread(() => new Session(tcClient, sConnectionString).Run()) { IsBackground = true }.Start();
			}
		}
	}

	public class Session {
		// Tokens and DONE status bits of the TDS protocol.
		private const byte COLMETADATA = 0x81, ROW = 0xD1, DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
		private const byte ERROR = 0xAA, ENVCHANGE = 0xE3, LOGINACK = 0xAD, RETURNSTATUS = 0x79;
		private const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10;
		private const ushort SELECT_COMMAND = 0xC1;
		// SQL_Latin1_General_CP1_CI_AS: code page 1252, which Latin1 decodes for the values sent here.
		private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		private static readonly Regex CREATE_PROCEDURE = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+(\S+)(.*?)\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private TcpClient mtcClient;
		private Stream mStream;
		private string msConnectionString;
		private SqliteConnection mConnection;
		private int miPacketSize = 4096;
		private MemoryStream mmsReply = new MemoryStream();
		private BinaryWriter mOut;

		public Session(TcpClient tcClient, string sConnectionString) {
			mtcClient = tcClient;
			mStream = tcClient.GetStream();
			msConnectionString = sConnectionString;
			mOut = new BinaryWriter(mmsReply, Encoding.Unicode);
		}

		public void Run() {
			byte[] baMessage;
			byte bType;
			try {
				while ((baMessage = ReadMessage(out bType)) != null) {
					// Only prelogin, login, SQL batch and RPC messages are answered. Any other
					// type, such as an attention to cancel a query, gets no reply, because Send
					// writes nothing for an empty reply. SQL Server, by contrast, acknowledges an
					// attention with a DONE token.
					if (bType == 0x12) PreLogin();
					else if (bType == 0x10) Login(baMessage);
					else if (bType == 0x01) Execute(Encoding.Unicode.GetString(baMessage, AllHeadersLength(baMessage), baMessage.Length - AllHeadersLength(baMessage)), new Dictionary<string, object>(), DONE);
					else if (bType == 0x03) Rpc(new BinaryReader(new MemoryStream(baMessage, AllHeadersLength(baMessage), baMessage.Length - AllHeadersLength(baMessage)), Encoding.Unicode));
					Send();
				}
			}
			catch (IOException) {
			}
			finally {
				if (mConnection != null) mConnection.Dispose();
				mtcClient.Close();
			}
		}

		// Joins the packets of one request; null when the client has gone.
		private byte[] ReadMessage(out byte bType) {
			MemoryStream msMessage = new MemoryStream();
			byte[] baHeader = new byte[8];
			bType = 0;
			do {
				if (!ReadFully(baHeader)) return null;
				bType = baHeader[0];
				byte[] baData = new byte[((baHeader[2] << 8) | baHeader[3]) - 8];
				if (!ReadFully(baData)) return null;
				msMessage.Write(baData, 0, baData.Length);
			} while ((baHeader[1] & 0x01) == 0);
			return msMessage.ToArray();
		}

		private bool ReadFully(byte[] baBuffer) {
			int iRead = 0, iCount;
			while (iRead < baBuffer.Length) {
				if ((iCount = mStream.Read(baBuffer, iRead, baBuffer.Length - iRead)) == 0) return false;
				iRead += iCount;
			}
			return true;
		}

		// Sends the reply built up in mOut, split to the packet size.
		private void Send() {
			byte[] baReply = mmsReply.ToArray();
			int iChunk = miPacketSize - 8, iPacket = 1;
			for (int iOffset = 0; iOffset < baReply.Length; iOffset += iChunk, iPacket++) {
				int iLength = Math.Min(iChunk, baReply.Length - iOffset);
				bool bLast = iOffset + iLength == baReply.Length;
				mStream.Write(new byte[] { 0x04, (byte)(bLast ? 1 : 0), (byte)((iLength + 8) >> 8), (byte)(iLength + 8), 0, 0x33, (byte)iPacket, 0 }, 0, 8);
				mStream.Write(baReply, iOffset, iLength);
			}
			mmsReply.SetLength(0);
		}

		private static int AllHeadersLength(byte[] baMessage) {
			return BitConverter.ToInt32(baMessage, 0);
		}

		private void PreLogin() {
			// VERSION and ENCRYPTION options, then the terminator: encryption not supported.
			mOut.Write(new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0C, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02 });
		}

		/// <summary>
		/// The user name and password are never checked, and every session opens the same SQLite
		/// file whatever database was named; the name is only echoed in the database change. SQL
		/// Server rejects a bad login and switches to the named database.
		/// </summary>
		private void Login(byte[] baLogin) {
			miPacketSize = BitConverter.ToInt32(baLogin, 8);
			string sDatabase = Encoding.Unicode.GetString(baLogin, BitConverter.ToUInt16(baLogin, 68), 2 * BitConverter.ToUInt16(baLogin, 70));
			if (sDatabase == "") sDatabase = "master";
			mConnection = new SqliteConnection(msConnectionString);
			mConnection.Open();
			Token(LOGINACK, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); WriteBVarChar(w, "SQLite stand-in"); w.Write(new byte[] { 12, 0, 0, 0 }); });
			Token(ENVCHANGE, w => { w.Write((byte)1); WriteBVarChar(w, sDatabase); WriteBVarChar(w, "master"); });
			Token(ENVCHANGE, w => { w.Write((byte)4); WriteBVarChar(w, miPacketSize.ToString()); WriteBVarChar(w, "4096"); });
			Token(ENVCHANGE, w => { w.Write((byte)7); w.Write((byte)COLLATION.Length); w.Write(COLLATION); w.Write((byte)0); });
			Done(DONE, 0, 0, 0);
		}

		// sp_executesql (procedure id 10) carries the statement, its declarations, then the values;
		// any other name is a procedure kept by CREATE PROCEDURE.
		private void Rpc(BinaryReader brRequest) {
			ushort iNameLength = brRequest.ReadUInt16();
			string sProcedure = iNameLength == 0xFFFF ? "sp_executesql" : new string(brRequest.ReadChars(iNameLength));
			if (iNameLength == 0xFFFF) brRequest.ReadUInt16();
			brRequest.ReadUInt16();
			List<KeyValuePair<string, object>> lParameters = new List<KeyValuePair<string, object>>();
			while (brRequest.BaseStream.Position < brRequest.BaseStream.Length) {
				string sName = new string(brRequest.ReadChars(brRequest.ReadByte()));
				brRequest.ReadByte();
				lParameters.Add(new KeyValuePair<string, object>(sName, ReadValue(brRequest)));
			}
			string sSql = null;
			if (sProcedure == "sp_executesql") {
				sSql = (string)lParameters[0].Value;
				lParameters.RemoveRange(0, Math.Min(2, lParameters.Count));
			}
			else {
				try {
					using (SqliteCommand cmdBody = new SqliteCommand("SELECT Body FROM StandInProcedures WHERE Name = @Name", mConnection)) {
						cmdBody.Parameters.AddWithValue("@Name", ProcedureName(sProcedure));
						sSql = cmdBody.ExecuteScalar() as string;
					}
				}
				catch (SqliteException) {
				}
			}
			if (sSql == null) {
				Error("Could not find stored procedure '" + sProcedure + "'.");
				Done(DONEPROC, DONE_ERROR, 0, 0);
				return;
			}
			Dictionary<string, object> dValues = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kvParameter in lParameters) dValues[kvParameter.Key] = kvParameter.Value;
			bool bFailed = !Execute(sSql, dValues, DONEINPROC);
			// The return status is always 0, whatever the body does, whereas SQL Server returns
			// the procedure's RETURN value.
			mOut.Write(RETURNSTATUS);
			mOut.Write(0);
			Done(DONEPROC, bFailed ? DONE_ERROR : (ushort)0, 0, 0);
		}

		private static string ProcedureName(string sName) {
			sName = sName.Replace("[", "").Replace("]", "");
			return sName.Substring(sName.LastIndexOf('.') + 1);
		}

		// Reads one RPC parameter value of the types the client sends, as a SQLite value.
		private static object ReadValue(BinaryReader brRequest) {
			byte bType = brRequest.ReadByte();
			if (bType == 0xA7 || bType == 0xE7 || bType == 0x63) {
				int iMaxLength = bType == 0x63 ? brRequest.ReadInt32() : brRequest.ReadUInt16();
				brRequest.ReadBytes(COLLATION.Length);
				byte[] baText;
				if (bType == 0x63) {
					int iLength = brRequest.ReadInt32();
					if (iLength == -1) return DBNull.Value;
					baText = brRequest.ReadBytes(iLength);
				}
				else if (iMaxLength == 0xFFFF) {
					if (brRequest.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
					MemoryStream msText = new MemoryStream();
					for (int iChunk = brRequest.ReadInt32(); iChunk != 0; iChunk = brRequest.ReadInt32()) msText.Write(brRequest.ReadBytes(iChunk), 0, iChunk);
					baText = msText.ToArray();
				}
				else {
					ushort iLength = brRequest.ReadUInt16();
					if (iLength == 0xFFFF) return DBNull.Value;
					baText = brRequest.ReadBytes(iLength);
				}
				return (bType == 0xA7 ? Encoding.Latin1 : Encoding.Unicode).GetString(baText);
			}
			brRequest.ReadByte();
			byte bScale = 0;
			if (bType == 0x6A) {
				brRequest.ReadByte();
				bScale = brRequest.ReadByte();
			}
			byte bLength = brRequest.ReadByte();
			if (bLength == 0) return DBNull.Value;
			byte[] baValue = brRequest.ReadBytes(bLength);
			switch (bType) {
				case 0x26:
					return BitConverter.ToInt32(baValue, 0);
				case 0x6F:
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(baValue, 0)).AddMinutes(BitConverter.ToUInt16(baValue, 2)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case 0x6A:
					byte[] baMagnitude = new byte[16];
					Array.Copy(baValue, 1, baMagnitude, 0, bLength - 1);
					return new decimal(BitConverter.ToInt32(baMagnitude, 0), BitConverter.ToInt32(baMagnitude, 4), BitConverter.ToInt32(baMagnitude, 8), baValue[0] == 0, bScale);
			}
			throw new NotSupportedException("the SQL Server stand-in does not read parameters of type 0x" + bType.ToString("X2"));
		}

		// Runs the statements, sending each result set and then the rows affected; an SQLite error
		// goes back as an error token. Returns false on an error.
		private bool Execute(string sSql, Dictionary<string, object> dValues, byte bDoneToken) {
			ushort iMore = (ushort)(bDoneToken == DONE ? 0 : DONE_MORE);
			Match mCreate = CREATE_PROCEDURE.Match(sSql);
			if (mCreate.Success) {
				dValues = new Dictionary<string, object>();
				// Only the name and body are kept; the parameter declarations between them are
				// dropped. A later call therefore binds whatever parameter names the client sends,
				// where SQL Server checks them against the declared parameters.
				dValues["@Name"] = ProcedureName(mCreate.Groups[1].Value);
				dValues["@Body"] = mCreate.Groups[3].Value;
				sSql = "CREATE TABLE IF NOT EXISTS StandInProcedures (Name TEXT PRIMARY KEY, Body TEXT); INSERT OR REPLACE INTO StandInProcedures (Name, Body) VALUES (@Name, @Body)";
			}
			try {
				using (SqliteCommand cmdSql = new SqliteCommand(sSql, mConnection)) {
					foreach (KeyValuePair<string, object> kvValue in dValues) cmdSql.Parameters.AddWithValue(kvValue.Key, kvValue.Value);
					using (SqliteDataReader drResult = cmdSql.ExecuteReader()) {
						do {
							if (drResult.FieldCount > 0) SendResultSet(drResult, bDoneToken);
						} while (drResult.NextResult());
						Done(bDoneToken, (ushort)(iMore | (drResult.RecordsAffected >= 0 ? DONE_COUNT : 0)), 0, Math.Max(drResult.RecordsAffected, 0));
					}
				}
				return true;
			}
			catch (SqliteException e) {
				Error(e.Message);
				Done(bDoneToken, (ushort)(iMore | DONE_ERROR), 0, 0);
				return false;
			}
		}

		// Column types follow the values: integers as int (or bigint when one does not fit), reals
		// as float, anything else, and a column of nulls, as nvarchar.
		private void SendResultSet(SqliteDataReader drResult, byte bDoneToken) {
			int iColumns = drResult.FieldCount;
			List<object[]> lRows = new List<object[]>();
			while (drResult.Read()) {
				object[] oaRow = new object[iColumns];
				drResult.GetValues(oaRow);
				lRows.Add(oaRow);
			}
			byte[] baTypes = new byte[iColumns];
			byte[] baSizes = new byte[iColumns];
			for (int i = 0; i < iColumns; i++) {
				bool bAny = false, bIntegers = true, bNumbers = true, bSmall = true;
				foreach (object[] oaRow in lRows) {
					if (oaRow[i] is DBNull) continue;
					bAny = true;
					bIntegers &= oaRow[i] is long;
					bNumbers &= oaRow[i] is long || oaRow[i] is double;
					bSmall &= !(oaRow[i] is long) || ((long)oaRow[i] >= int.MinValue && (long)oaRow[i] <= int.MaxValue);
				}
				baTypes[i] = !bAny ? (byte)0xE7 : bIntegers ? (byte)0x26 : bNumbers ? (byte)0x6D : (byte)0xE7;
				baSizes[i] = baTypes[i] == 0x26 && bSmall ? (byte)4 : (byte)8;
			}
			mOut.Write(COLMETADATA);
			mOut.Write((ushort)iColumns);
			for (int i = 0; i < iColumns; i++) {
				mOut.Write(0);
				mOut.Write((ushort)0x0001);
				mOut.Write(baTypes[i]);
				if (baTypes[i] == 0xE7) {
					mOut.Write((ushort)8000);
					mOut.Write(COLLATION);
				}
				else mOut.Write(baSizes[i]);
				WriteBVarChar(mOut, drResult.GetName(i));
			}
			foreach (object[] oaRow in lRows) {
				mOut.Write(ROW);
				for (int i = 0; i < iColumns; i++) {
					if (baTypes[i] == 0xE7) {
						if (oaRow[i] is DBNull) mOut.Write((ushort)0xFFFF);
						else {
							byte[] baText = Encoding.Unicode.GetBytes(Convert.ToString(oaRow[i], CultureInfo.InvariantCulture));
							mOut.Write((ushort)baText.Length);
							mOut.Write(baText);
						}
					}
					else if (oaRow[i] is DBNull) mOut.Write((byte)0);
					else {
						mOut.Write(baSizes[i]);
						if (baTypes[i] == 0x6D) mOut.Write(Convert.ToDouble(oaRow[i]));
						else if (baSizes[i] == 4) mOut.Write((int)(long)oaRow[i]);
						else mOut.Write((long)oaRow[i]);
					}
				}
			}
			Done(bDoneToken, (ushort)(DONE_MORE | DONE_COUNT), SELECT_COMMAND, lRows.Count);
		}

		private void Error(string sMessage) {
			Token(ERROR, w => {
				w.Write(50000);
				w.Write((byte)1);
				w.Write((byte)16);
				w.Write((ushort)sMessage.Length);
				w.Write(Encoding.Unicode.GetBytes(sMessage));
				WriteBVarChar(w, "127.0.0.1");
				WriteBVarChar(w, "");
				w.Write(1);
			});
		}

		private void Done(byte bToken, ushort iStatus, ushort iCommand, long lRowCount) {
			mOut.Write(bToken);
			mOut.Write(iStatus);
			mOut.Write(iCommand);
			mOut.Write(lRowCount);
		}

		// Writes a token with its two-byte length before its body.
		private void Token(byte bToken, Action<BinaryWriter> aBody) {
			MemoryStream msBody = new MemoryStream();
			aBody(new BinaryWriter(msBody, Encoding.Unicode));
			mOut.Write(bToken);
			mOut.Write((ushort)msBody.Length);
			mOut.Write(msBody.ToArray());
		}

		private static void WriteBVarChar(BinaryWriter bwOut, string sText) {
			bwOut.Write((byte)sText.Length);
			bwOut.Write(Encoding.Unicode.GetBytes(sText));
		}
	}
}
