namespace Generic.Tests {
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Reflection;

	// Starts the SQL Server stand-in (stubs/SqlServer, built with the tests) on a free port with a
	// new database file, and stops it at the end.
	public class SqlServerFixture : IDisposable {
		public string msConnectionString;
		private string msDatabase = Path.GetTempFileName();
		private Process mpStandIn;

		public SqlServerFixture() {
			TcpListener tlFree = new TcpListener(IPAddress.Loopback, 0);
			tlFree.Start();
			int iPort = ((IPEndPoint)tlFree.LocalEndpoint).Port;
			tlFree.Stop();
			string sStandIn = typeof(SqlServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "SqlServerStandIn").Value;
			mpStandIn = Process.Start(new ProcessStartInfo("dotnet", "\"" + sStandIn + "\" " + iPort + " \"" + msDatabase + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			mpStandIn.StandardOutput.ReadLine();
			msConnectionString = "Data Source=127.0.0.1," + iPort + ";Initial Catalog=Offices;User ID=tester;Password=tester;Encrypt=false";
		}

		public void Dispose() {
			mpStandIn.Kill();
			mpStandIn.WaitForExit();
			File.Delete(msDatabase);
		}
	}
}
