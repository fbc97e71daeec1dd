namespace Example {
	using System;
	using System.Windows.Forms;

	// Shows the XML file named by the first argument in an XmlTreeview; when a second argument
	// names a file, the tree is saved there as the window closes.
	public class Program {
		[STAThread]
		public static void Main(string[] args) {
			Form fMain = new Form { Text = args[0] };
			garsavo.XmlTreeview xtvTree = new garsavo.XmlTreeview { Dock = DockStyle.Fill };
			fMain.Controls.Add(xtvTree);
			if (!xtvTree.LoadXml(args[0])) {
				Console.WriteLine(xtvTree.Error.Message);
				Console.WriteLine(xtvTree.Error.InnerException == null ? "" : xtvTree.Error.InnerException.Message);
			}
			if (args.Length > 1) fMain.FormClosing += (sender, e) => xtvTree.SaveXmlToDisk(args[1]);
			xtvTree.ExpandAll();
			Application.Run(fMain);
		}
	}
}
