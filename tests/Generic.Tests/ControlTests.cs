/*
 * Checks StringUtilities helpers on Windows Forms list boxes and on ASP.NET drop-down lists and
 * text boxes. The constructor runs StaticManager's static setup before either test builds a
 * control.
 */
namespace Generic.Tests {
	using System;
	using System.Collections;
	using System.IO;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Xunit;

	public class ControlTests {
		// Mono's System.Web puts its own configuration system in place once a Page is made, so
		// StaticManager reads the test project's app config before that.
		public ControlTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GenericNS.StaticManager).TypeHandle);
		}

		[Fact]
		public void WindowsListBoxes() {
			System.Windows.Forms.ListBox lbList = new System.Windows.Forms.ListBox();
			lbList.Items.AddRange(new object[] { "pear", " ", "Apple", "apple ", "plum" });
			string sFile = Path.GetTempFileName();
			// All five items count as saved, yet the whitespace-only item " " is not written to
			// the file, as the next assertion shows.
			Assert.Equal("Done updated : 5 of 5", StringUtilities.SaveListBoxToFile(ref lbList, sFile));
			Assert.Equal("pear\nApple\napple \nplum\n", File.ReadAllText(sFile).Replace("\r", ""));
			File.Delete(sFile);
			// "Apple" and "apple " count as duplicates, so case and trailing spaces are ignored
			// when comparing, and the later one is kept. The survivors come back sorted: " "
			// before "apple " before "pear" before "plum".
			StringUtilities.RemoveDuplicatesFromListBox(lbList);
			Assert.Equal(new object[] { " ", "apple ", "pear", "plum" }, new ArrayList(lbList.Items).ToArray());
			// "P" matches "apple ", "pear" and "plum" regardless of case, so 3 of the 4 items go
			// and only " " remains.
			Assert.Equal("3 of 4", StringUtilities.ClearFromListBox(ref lbList, "P"));
			Assert.Equal(new object[] { " " }, new ArrayList(lbList.Items).ToArray());
		}

		[Fact]
		public void WebDropDownsAndTextBoxes() {
			DropDownList ddlList = new DropDownList();
			// Values count up from the given start: "Today" gets 5 and "Week" gets 6.
			StringUtilities.LoadUpDropDownListBoxFromStringArray(new[] { "Today", "Week" }, ref ddlList, 5);
			Hashtable htValues = new Hashtable();
			htValues["Month"] = 30;
			// Each hashtable key becomes an item's text and its value the item's value, appended
			// after the two items already there.
			StringUtilities.LoadUpDropDownListBoxFromHashTable(htValues, ref ddlList);
			Assert.Equal(3, ddlList.Items.Count);
			Assert.Equal("6", ddlList.Items.FindByText("Week").Value);
			Assert.Equal("30", ddlList.Items.FindByText("Month").Value);

			Page pPage = new Page();
			Control cForm = new Control();
			TextBox tbTop = new TextBox { Text = "a" }, tbInForm = new TextBox { Text = "b" }, tbNested = new TextBox { Text = "c" };
			Control cNested = new Control();
			pPage.Controls.Add(tbTop);
			pPage.Controls.Add(cForm);
			cForm.Controls.Add(tbInForm);
			cForm.Controls.Add(cNested);
			cNested.Controls.Add(tbNested);
			// Only "b" is cleared; it sits one level below the page. The text box directly on the
			// page and the one two levels down keep their text.
			StringUtilities.ClearAllTextControlsInPage(pPage);
			Assert.Equal(new[] { "a", "", "c" }, new[] { tbTop.Text, tbInForm.Text, tbNested.Text });
		}
	}
}
