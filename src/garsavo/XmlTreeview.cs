using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace garsavo
{
	/// <summary>
	/// Component that loads an XmlDocument's data and display it in a TreeView.
	/// </summary>
	public class XmlTreeview : System.Windows.Forms.TreeView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private XmlDocument sourceXml;
		public Hashtable TreeNodeImages = new Hashtable ();
		public Hashtable TreeNodeSelectedImages = new Hashtable ();
		public Exception Error = null;
		public int DefaultImageIndex = 0;
		public int DefaultSelectedImageIndex = 0;
		public bool UseStandardImageIndexForSelected = false;
		public string XmlAttributeName = null;
		public TreeNodeTextSources TreeNodeTextSource = TreeNodeTextSources.XmlNodeName;

		/// <summary>
		/// Default constructor
		/// </summary>
		public XmlTreeview()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Events

		private LoadCompleteHandler loadCompleteHandler;
		/// <summary>
		/// Event raised upon completion of the loading of an xml document.
		/// </summary>
		public event LoadCompleteHandler onLoadComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { loadCompleteHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { loadCompleteHandler -= value; }
		}

		private SaveCompleteHandler saveCompleteHandler;
		/// <summary>
		/// Raised upon finishing transforming the control's content to Xml and saving to the desired destination.
		/// </summary>
		public event SaveCompleteHandler onSaveComplete
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { saveCompleteHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { saveCompleteHandler -= value; }
		}

		private AddNodeHandler addNodeHandler;
		/// <summary>
		/// Raised when adding a node to the TreeView.
		/// </summary>
		public event AddNodeHandler onAddNode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { addNodeHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { addNodeHandler -= value; }
		}

		private SaveNodeHandler saveNodeHandler;
		/// <summary>
		/// Raised when saving a TreeNode's data back to the Xml Document.
		/// </summary>
		public event SaveNodeHandler onSaveNode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { saveNodeHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { saveNodeHandler -= value; }
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "XmlTreeview";
		}
		#endregion

		#region Xml Document methods
		/// <summary>
		/// Loads an already loaded <c ref="System.XmlDocument">XmlDocument</c> into the control and populates the TreeView.
		/// </summary>
		/// <returns>True if successful, false if exeption was raised.</returns>
		public bool LoadXml(XmlDocument doc)
		{
			// Each load starts with no error and replaces the tree's contents.
			Error = null;
			this.Nodes.Clear();
			sourceXml = doc;
			AddTreeNode(sourceXml.DocumentElement, null);

			if (Error != null)
			{
				// Wraps the recorded failure so callers get a configuration hint in Message while
				// the original stays in InnerException.
				Exception ex = new Exception("\n\nError occurred whilst adding nodes to tree, please check your configuration.", Error);
				Error = ex;
				return false;
			}
			else
			{
				if (loadCompleteHandler != null) loadCompleteHandler(this);
				return true;
			}
		}

		/// <summary>
		/// Loads an Xml file from the given file path, parses it into an <c ref="System.XmlDocument">XmlDocument</c> and populates the control's TreeView.
		/// </summary>
		/// <returns>True if successful, false if exeption was raised, file name is wrong or not parseable.</returns>
		public bool LoadXml(string path)
		{
			XmlDocument doc = new XmlDocument();
			System.IO.StreamReader strmReader = null;

			// Clears the tree and the error before any failure path, so a failed load leaves the
			// control empty rather than showing the previous document.
			Error = null;
			this.Nodes.Clear();

			try
			{
				strmReader = new System.IO.StreamReader(path);
			}
			catch (System.IO.IOException IOex)
			{
				Error = IOex;
				return false;
			}

			try
			{
				// Load failures other than XmlException propagate and leave the reader open.
				doc.Load(strmReader);
			}
			catch(XmlException Xex)
			{
				strmReader.Close();
				Exception ex = new Exception("\n\nPlease check that the source Xml Document is parseable.", Xex);
				Error = ex;
				return false;
			}

			sourceXml = doc;
			// AddTreeNode does not throw; it records failures in Error and clears the tree, so
			// Error must be checked afterwards.
			AddTreeNode(sourceXml.DocumentElement, null);

			if (Error != null)
			{
				strmReader.Close();
				Exception ex = new Exception("\n\nError occurred whilst adding nodes to tree, please check your configuration.", Error);
				Error = ex;
				return false;
			}
			else
			{
				if (loadCompleteHandler != null) loadCompleteHandler(this);
				strmReader.Close();
				strmReader = null;
				return true;
			}
		}

		/// <summary>
		/// Internal public method used by <c ref="garsavo.XmlTreeview.AddTreeNode">AddTreeNode</c> to add a TreeNode to a TreeNodeCollection.
		/// </summary>
		/// <returns>A TreeNode with added node data.</returns>
		private TreeNode ProcessTreeNode(XmlNode xNode, TreeNodeCollection tCol)
		{
			TreeNode t = new TreeNode();

			// t starts as a detached node so it is never null, but any enum value without a case
			// leaves it unattached to the tree.
			switch (TreeNodeTextSource)
			{ 
				case TreeNodeTextSources.XmlNodeAttribute:
					// Throws NullReferenceException when the element lacks the named attribute;
					// the caller records that in Error.
					t = tCol.Add(xNode.Attributes[XmlAttributeName].Value);
					break;
				case TreeNodeTextSources.XmlNodeInnerText:
					t = tCol.Add(xNode.InnerText);
					break;
				case TreeNodeTextSources.XmlNodeName:
					t = tCol.Add(xNode.Name);
					break;
			}

			t.Tag = xNode;
			if (this.ImageList != null)
			{
				// Image lookup is keyed by element name, not by the displayed text, so it is the
				// same whichever text source is chosen.
				if (TreeNodeImages[xNode.Name] != null)
				{
					t.ImageIndex = (int)TreeNodeImages[xNode.Name];
					if (UseStandardImageIndexForSelected == true) t.SelectedImageIndex = (int)TreeNodeImages[xNode.Name];
					else t.SelectedImageIndex = TreeNodeSelectedImages[xNode.Name] != null ? (int)TreeNodeSelectedImages[xNode.Name] : DefaultSelectedImageIndex;
				}
				else
				{
					t.ImageIndex = DefaultImageIndex;
					if (UseStandardImageIndexForSelected == true) t.SelectedImageIndex = DefaultImageIndex;
					else t.SelectedImageIndex = DefaultSelectedImageIndex;
				}
			}
			// The handler's returned node is what gets recursed into, so it should be the node
			// already added to tCol.
			if (addNodeHandler != null) t = addNodeHandler(xNode, t);
			return t;
		}

		/// <summary>
		/// Adds TreeNode recursively to control from a given <c ref="System.XmlDocument">XmlDocument</c> or <c ref="System.XmlNode">XmlNode</c> (depending on signature).
		/// </summary>
		private void AddTreeNode(XmlNode inXmlNode, TreeNode inTreeNode)
		{
			// A null parent marks the top-level call, which creates the root node from the
			// document element.
			if (inTreeNode == null)
			{
				try 
				{
					inTreeNode = ProcessTreeNode(inXmlNode, this.Nodes);
				} 
				catch (Exception ex) 
				{
					Error = ex;
					// Clearing on failure means one bad element empties the whole tree, yet the
					// loop continues and may add nodes under detached parents.
					this.Nodes.Clear();
				}
			}
			if (inXmlNode.HasChildNodes)
			{
				XmlNodeList  nodeList = inXmlNode.ChildNodes;
				for(int i=0; i<=nodeList.Count-1; i++)
				{
					try 
					{
						XmlNode xNode = inXmlNode.ChildNodes[i];
						// Only elements become tree nodes; text, comments and processing
						// instructions are skipped here, and text survives only through InnerText.
						if (xNode.NodeType == XmlNodeType.Element)
						{
							TreeNode tNode = ProcessTreeNode(xNode, inTreeNode.Nodes);
							AddTreeNode(xNode, tNode);
						}
					}
					catch (Exception ex)
					{
						Error = ex;
						this.Nodes.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Retrieves the Xml Element associated with this TreeNode.
		/// </summary>
		public XmlElement GetTreeNodeXml(TreeNode tNode)
		{
			// Throws InvalidCastException if Tag was replaced with something other than an
			// XmlElement.
			return (XmlElement)tNode.Tag;
		}

		/// <summary>
		/// Sets the Xml Element to be associated with this TreeNode.
		/// </summary>
		public void SetTreeNodeXml(TreeNode tNode, XmlElement xEl)
		{
			tNode.Tag = xEl;
		}

		/// <summary>
		/// Sets the value of a given Xml Element attribute.
		/// </summary>
		public void SetTreeNodeAttribute(TreeNode tNode, string attName, string attValue)
		{
			XmlElement xe = (XmlElement)tNode.Tag;
			// The attribute must already exist; a missing name gives null and throws rather than
			// creating the attribute.
			xe.Attributes[attName].Value = attValue;
		}

		/// <summary>
		/// Gets the value of a Xml Element attribute.
		/// </summary>
		public string GetTreeNodeAttribute(TreeNode tNode, string attName)
		{
			XmlElement xe = (XmlElement)tNode.Tag;
			return xe.Attributes[attName].Value;
		}

		/// <summary>
		/// Sets the InnerText property of an Xml Element.
		/// </summary>
		public void SetTreeNodeInnerText(TreeNode tNode, string innerText)
		{
			XmlElement xe = (XmlElement)tNode.Tag;
			xe.InnerText = innerText;
		}

		/// <summary>
		/// Gets the InnerText property of an Xml Element.
		/// </summary>
		public string GetTreeNodeInnerText(TreeNode tNode)
		{
			XmlElement xe = (XmlElement)tNode.Tag;
			return xe.InnerText;
		}

		/// <summary>
		/// Builds an Xml Document from the TreeView and saves it to disk at the specified path.
		/// </summary>
		/// <returns>True if successful, false if exeption was or doc creation raised.</returns>		
		public bool SaveXmlToDisk(string path)
		{
			System.IO.FileStream fs = null;
			try
			{
				// An empty tree gives no document, which fails before any file is touched.
				XmlDocument doc = this.GetXmlDocument();
				if (doc == null) throw new InvalidOperationException("The tree has no nodes to save.");

				// Creates an empty file first when none exists; StreamWriter then overwrites it,
				// truncating any existing content.
				if (System.IO.File.Exists(path) == false)
				{
					fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew);
					fs.Close();
				}

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path)) doc.Save(sw);
			}
			catch (Exception ex)
			{
				Error = ex;
				// The completion event fires on failure as well, so handlers must check Error to
				// tell the outcomes apart.
				if (saveCompleteHandler != null) saveCompleteHandler(this);
				return false;
			}

			if (saveCompleteHandler != null) saveCompleteHandler(this);
			return true;
		}
		
		/// <summary>
		/// Builds and returns an XmlDocument starting from the first node.
		/// </summary>
		/// <returns>An XmlDocument built from the TreeView nodes.</returns>
		public XmlDocument GetXmlDocument()
		{
			XmlDocument doc = new XmlDocument();

			// An empty tree yields null instead of an empty document.
			if (this.Nodes.Count == 0) return null;

			// Get elements from tree and create a parent node.
			XmlElement PRelement = GetTreeNodeXml(this.Nodes[0]);
			doc.AppendChild(doc.CreateElement(GetTreeNodeXml(this.Nodes[0]).Name));
			// Only a root without child elements takes its text; child elements are rebuilt
			// afterwards by AddXmlNode.
			if (this.Nodes[0].Nodes.Count == 0) doc.DocumentElement.InnerText = PRelement.InnerText;
			
			// Add attributes.
			for(int i=0; i<=PRelement.Attributes.Count-1; i++)
			{
				XmlAttribute newAtt = doc.DocumentElement.OwnerDocument.CreateAttribute(PRelement.Attributes[i].Name);
				newAtt.Value = PRelement.Attributes[i].Value;
				doc.DocumentElement.Attributes.Append(newAtt);
			}				
			
			// The root tree node is passed together with the new document element; only its
			// children are appended.
			AddXmlNode(this.Nodes[0], doc.DocumentElement);
			return doc;
		}

		/// <summary>
		/// Adds Xml Element recursively to Xml Document, raising onSaveNode for each node added.
		/// </summary>		
        private void AddXmlNode(TreeNode inTreeNode, XmlNode inXmlNode)
        {
			// Each child's element is copied under inXmlNode.
			if (inTreeNode.Nodes.Count > 0)
			{
				for(int i=0; i<=inTreeNode.Nodes.Count-1; i++)
				{
					TreeNode t = inTreeNode.Nodes[i];
					XmlElement xl = (XmlElement)t.Tag;
					XmlElement newElement = inXmlNode.OwnerDocument.CreateElement(xl.Name);
					XmlNode cn = inXmlNode.AppendChild(newElement);
					// Only an element without child elements takes its text, so a parent does not
					// repeat its descendants' text.
					if (t.Nodes.Count == 0) cn.InnerText = xl.InnerText;

					// Add attributes.
					for(int a=0; a<=xl.Attributes.Count-1; a++)
					{
						XmlAttribute newAtt = inXmlNode.OwnerDocument.CreateAttribute(xl.Attributes[a].Name);
						newAtt.Value = xl.Attributes[a].Value;
						cn.Attributes.Append(newAtt);
					}				

					// The handler may return a different node, and later child elements are added
					// under whatever it returns.
					if (saveNodeHandler != null) cn = saveNodeHandler(t, cn);

					if (t.Nodes.Count > 0) AddXmlNode(t, cn);
				}
			}
		}

        #endregion
	}

	public delegate void LoadCompleteHandler(XmlTreeview xtv);
	public delegate void SaveCompleteHandler(XmlTreeview xtv);
	public delegate TreeNode AddNodeHandler(XmlNode xNode, TreeNode tNode);
	/// <summary>
	/// Handlers may modify or replace the node they receive; the returned value takes its place in
	/// the rest of the build.
	/// </summary>
	public delegate XmlNode SaveNodeHandler(TreeNode tNode, XmlNode xNode);

	public enum TreeNodeTextSources
	{
		/// <summary>
		/// Values are explicit integers, so reordering members does not change stored or compared
		/// values.
		/// </summary>
		XmlNodeName = 0,
		XmlNodeInnerText = 1,
		XmlNodeAttribute = 2,
	}
}
