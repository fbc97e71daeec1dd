/*
 * Runs xUnit tests against XmlTreeview covering loading from a file path or an XmlDocument, the
 * three node-text sources, image maps, error reporting, editing and saving, and events. xUnit
 * builds a new class instance for each test, so each test starts with an empty tree and its own
 * temp file holding OFFICES. Dispose then disposes the tree and deletes that file.
 */
namespace Generic.Tests {
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using garsavo;
	using Xunit;

	public class XmlTreeviewTests : IDisposable {
		/// <summary>
		/// The root element has a region attribute but no id, and it has two office children, each
		/// holding one name element.
		/// </summary>
		private const string OFFICES = "<offices region=\"north\"><office id=\"1\"><name>Leeds</name></office><office id=\"2\"><name>York</name></office></offices>";
		/// <summary>
		/// GetTempFileName creates an empty file, and the constructor overwrites it with OFFICES.
		/// </summary>
		private string msFile = Path.GetTempFileName();
		private XmlTreeview mxtvTree = new XmlTreeview();

		public XmlTreeviewTests() {
			File.WriteAllText(msFile, OFFICES);
		}

		public void Dispose() {
			mxtvTree.Dispose();
			File.Delete(msFile);
		}

		private static XmlDocument Document(string sXml) {
			XmlDocument xdDocument = new XmlDocument();
			xdDocument.LoadXml(sXml);
			return xdDocument;
		}

		[Fact]
		public void LoadsWithEachTextSourceAndImagesByElementName() {
			Assert.True(mxtvTree.LoadXml(msFile));
			// With the default text source, each node shows its element name: the root, the second
			// office, and that office's name child.
			Assert.Equal(new[] { "offices", "office", "name" }, new[] { mxtvTree.Nodes[0].Text, mxtvTree.Nodes[0].Nodes[1].Text, mxtvTree.Nodes[0].Nodes[1].Nodes[0].Text });
			mxtvTree.TreeNodeTextSource = TreeNodeTextSources.XmlNodeInnerText;
			mxtvTree.ImageList = new ImageList();
			for (int i = 0; i < 5; i++) mxtvTree.ImageList.Images.Add(new Bitmap(1, 1));
			mxtvTree.TreeNodeImages["office"] = 1;
			mxtvTree.TreeNodeSelectedImages["office"] = 2;
			mxtvTree.TreeNodeImages["offices"] = 0;
			mxtvTree.DefaultImageIndex = 3;
			mxtvTree.DefaultSelectedImageIndex = 4;
			Assert.True(mxtvTree.LoadXml(msFile));
			TreeNode tnOffice = mxtvTree.Nodes[0].Nodes[1];
			// Inner text joins all descendant text, so the root reads "LeedsYork" while the second
			// office and its name both read "York".
			Assert.Equal(new[] { "LeedsYork", "York", "York" }, new[] { mxtvTree.Nodes[0].Text, tnOffice.Text, tnOffice.Nodes[0].Text });
			// Office uses its mapped images 1 and 2. Name has no map entry, so it falls back to
			// defaults 3 and 4. Offices maps only a normal image, 0, so its selected image falls
			// back to 4.
			Assert.Equal(new[] { 1, 2, 3, 4, 0, 4 }, new[] { tnOffice.ImageIndex, tnOffice.SelectedImageIndex, tnOffice.Nodes[0].ImageIndex, tnOffice.Nodes[0].SelectedImageIndex, mxtvTree.Nodes[0].ImageIndex, mxtvTree.Nodes[0].SelectedImageIndex });
			mxtvTree.TreeNodeTextSource = TreeNodeTextSources.XmlNodeAttribute;
			mxtvTree.XmlAttributeName = "id";
			Assert.True(mxtvTree.LoadXml(Document("<offices id=\"all\"><office id=\"1\" /><office id=\"2\" /></offices>")));
			Assert.Equal(new[] { "all", "2" }, new[] { mxtvTree.Nodes[0].Text, mxtvTree.Nodes[0].Nodes[1].Text });
			// The file's elements have no id attribute, so with the attribute source this load
			// returns false and Error wraps a NullReferenceException.
			Assert.False(mxtvTree.LoadXml(msFile));
			Assert.IsType<NullReferenceException>(mxtvTree.Error.InnerException);
		}

		[Fact]
		public void FailedLoadsSetErrorAndAGoodLoadAfterThemSucceeds() {
			// A missing file or directory sets Error to that exception directly, while malformed
			// XML is wrapped and appears as InnerException.
			Assert.False(mxtvTree.LoadXml(msFile + ".missing"));
			Assert.IsType<FileNotFoundException>(mxtvTree.Error);
			Assert.False(mxtvTree.LoadXml(Path.Combine(msFile + ".missing", "offices.xml")));
			Assert.IsType<DirectoryNotFoundException>(mxtvTree.Error);
			File.WriteAllText(msFile + ".bad", "<offices><office>");
			Assert.False(mxtvTree.LoadXml(msFile + ".bad"));
			File.Delete(msFile + ".bad");
			Assert.IsType<XmlException>(mxtvTree.Error.InnerException);
			// A failed load leaves the tree empty.
			Assert.Empty(mxtvTree.Nodes);
			Assert.True(mxtvTree.LoadXml(msFile));
			// A successful load resets Error to null.
			Assert.Null(mxtvTree.Error);
		}

		[Fact]
		public void LoadingASecondDocumentReplacesTheFirst() {
			Assert.True(mxtvTree.LoadXml(Document(OFFICES)));
			Assert.True(mxtvTree.LoadXml(Document("<staff><person>Ann</person></staff>")));
			Assert.Single(mxtvTree.Nodes);
			// The first root node is replaced, not kept beside the new one.
			Assert.Equal("<staff><person>Ann</person></staff>", mxtvTree.GetXmlDocument().OuterXml);
		}

		[Fact]
		public void NodeDataIsChangedThenSavedAsTheEditedDocument() {
			// This document is kept so the test can check that edits made through the tree reach
			// this same object.
			XmlDocument xdEdited = Document(OFFICES);
			Assert.True(mxtvTree.LoadXml(xdEdited));
			TreeNode tnOffice = mxtvTree.Nodes[0].Nodes[0];
			Assert.Equal("1", mxtvTree.GetTreeNodeAttribute(tnOffice, "id"));
			mxtvTree.SetTreeNodeAttribute(tnOffice, "id", "10");
			Assert.Equal("Leeds", mxtvTree.GetTreeNodeInnerText(tnOffice.Nodes[0]));
			mxtvTree.SetTreeNodeInnerText(tnOffice.Nodes[0], "Ripon");
			XmlElement xeHull = xdEdited.CreateElement("town");
			xeHull.InnerText = "Hull";
			// The document is changed directly, so the tree node must be pointed at the new
			// element by hand.
			xdEdited.DocumentElement.LastChild.ReplaceChild(xeHull, xdEdited.DocumentElement.LastChild.FirstChild);
			mxtvTree.SetTreeNodeXml(mxtvTree.Nodes[0].Nodes[1].Nodes[0], xeHull);
			Assert.Same(xeHull, mxtvTree.GetTreeNodeXml(mxtvTree.Nodes[0].Nodes[1].Nodes[0]));
			Assert.True(mxtvTree.SaveXmlToDisk(msFile));
			Assert.Equal("<offices region=\"north\"><office id=\"10\"><name>Ripon</name></office><office id=\"2\"><town>Hull</town></office></offices>", xdEdited.OuterXml);
			XmlDocument xdSaved = new XmlDocument();
			xdSaved.Load(msFile);
			// Only root elements are compared, which ignores anything the save writes outside the
			// root.
			Assert.Equal(xdEdited.OuterXml, xdSaved.DocumentElement.OuterXml);
			Assert.True(mxtvTree.LoadXml(Document("<office id=\"3\">Hull</office>")));
			Assert.Equal("<office id=\"3\">Hull</office>", mxtvTree.GetXmlDocument().OuterXml);
			mxtvTree.Nodes.Clear();
			// With no nodes the save fails, and the file keeps the content of the last good save.
			Assert.False(mxtvTree.SaveXmlToDisk(msFile));
			Assert.Contains("Ripon", File.ReadAllText(msFile));
		}

		[Fact]
		public void EventsAreRaised() {
			int iLoads = 0, iAdds = 0, iSaves = 0, iSaveCompletes = 0;
			mxtvTree.onLoadComplete += xtv => iLoads++;
			mxtvTree.onAddNode += (xNode, tNode) => { iAdds++; return tNode; };
			mxtvTree.onSaveNode += (tNode, xNode) => { iSaves++; return xNode; };
			mxtvTree.onSaveComplete += xtv => iSaveCompletes++;
			Assert.True(mxtvTree.LoadXml(msFile));
			Assert.True(mxtvTree.SaveXmlToDisk(msFile));
			// The five adds match the file's five elements, and the save reports four nodes.
			Assert.Equal(new[] { 1, 5, 4, 1 }, new[] { iLoads, iAdds, iSaves, iSaveCompletes });
		}
	}
}
