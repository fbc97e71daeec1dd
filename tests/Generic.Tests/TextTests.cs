// Tests share an X display and one SQL Server stand-in, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Generic.Tests {
	using System.Collections;
	using GenericNS;
	using Xunit;

	public class TextTests {
		[Fact]
		public void PaymentCodesDecodeToNames() {
			// The tests run against the real PaymentType constants.
			Assert.Equal("Cash", StringUtilities.doDecodePaymentType(PaymentType.Cash));
			Assert.Equal("Cheque", StringUtilities.doDecodePaymentType(PaymentType.Cheque));
			Assert.Equal("Card", StringUtilities.doDecodePaymentType(PaymentType.CreditCard));
			Assert.Equal("Tab", StringUtilities.doDecodePaymentType(PaymentType.Tab));
			Assert.Equal("In Shop", StringUtilities.doDecodePaymentType(PaymentType.InShop));
			Assert.Equal("Voucher", StringUtilities.doDecodePaymentType(PaymentType.Voucher));
			// The code "c" decodes to an empty string rather than a name.
			Assert.Equal("", StringUtilities.doDecodePaymentType("c"));
		}

		[Fact]
		public void ModeFlagsComeFromAppConfigAndAreTrueOnlyForY() {
			// The three mode flags come from the test project's app config.
			Assert.True(StaticManager.mbLIVEMODE);
			Assert.False(StaticManager.mbDEBUGMODE);
			Assert.False(StaticManager.mbInAudioMode);
		}

		[Fact]
		public void StringAndArrayHelpers() {
			Assert.Equal("cba", StringUtilities.doReverseString("abc"));
			// A null string reverses to an empty string.
			Assert.Equal("", StringUtilities.doReverseString(null));
			// Matches ignore case and may overlap: "AA" is found at index 1 and again at index 2
			// of "xAAA", giving 2.
			Assert.Equal(2, StringUtilities.GetOccuranceOf("aa", "xAAA"));
			// The separator is matched regardless of case, and LEFT gives the text before its
			// first occurrence.
			Assert.Equal("a", StringUtilities.GetValuesOn(StringUtilities.SideOfText.LEFT, "a OR b OR c", " or "));
			// RIGHT gives everything after the first occurrence, so later separators stay in the
			// result.
			Assert.Equal("b OR c", StringUtilities.GetValuesOn(StringUtilities.SideOfText.RIGHT, "a OR b OR c", " OR "));
			// A separator that is absent throws exactly System.Exception, since Assert.Throws
			// rejects derived types.
			Assert.Throws<System.Exception>(() => StringUtilities.GetValuesOn(StringUtilities.SideOfText.LEFT, "a", ">"));
			// The element at index 1 is removed and the rest close up.
			Assert.Equal(new[] { "a", "c" }, StringUtilities.RemoveAnElementFromAnArray(new[] { "a", "b", "c" }, 1));
		}

		[Fact]
		public void DateText() {
			// The date and the seconds are dropped, leaving hours and minutes.
			Assert.Equal("11:33", StringUtilities.StripDateTimeStringToTimeOnly("12-Apr-2008 11:33:55"));
			// Text without a time part gives an empty string.
			Assert.Equal("", StringUtilities.StripDateTimeStringToTimeOnly("12-Apr"));
			Assert.Equal("12-04-2008", StringUtilities.Convert3CharacterMonthToNumeric("12-Apr-2008"));
			// An unknown month abbreviation leaves the whole string unchanged.
			Assert.Equal("12-Abc-2008", StringUtilities.Convert3CharacterMonthToNumeric("12-Abc-2008"));
			Assert.Equal("12-Dec-2008", StringUtilities.ConvertNumericMonthToCharacter("12-12-2008"));
		}

		[Fact]
		public void FormulaEvaluatesOrAndNot() {
			string sStatus = "Status: 'Payment Taken'";
			// Each quoted term is true when it occurs in the status text, and OR, AND and NOT
			// combine the bracketed groups.
			Assert.True(StringUtilities.RecursivelyEvaluateFormula("(('Payment Taken') OR ('Account Removed'))", sStatus));
			Assert.False(StringUtilities.RecursivelyEvaluateFormula("(('Refunded') OR ('Account Removed'))", sStatus));
			Assert.True(StringUtilities.RecursivelyEvaluateFormula("(('Payment Taken') AND (NOT 'Refunded'))", sStatus));
			Assert.False(StringUtilities.RecursivelyEvaluateFormula("(('Payment Taken') AND ('Refunded'))", sStatus));
			// NOT also works on a bare quoted term without brackets.
			Assert.False(StringUtilities.RecursivelyEvaluateFormula("NOT 'Payment Taken'", sStatus));
		}

		[Fact]
		public void EmailAddressesAreExtracted() {
			Assert.Equal("fred@example.com", StringUtilities.ExtractTheEmailAddressFromThisString("<fred@example.com>"));
			// The second argument splits the text into words, and the word holding the address is
			// cleaned of its angle brackets.
			Assert.Equal("fred@example.com", StringUtilities.ExtractTheEmailAddressFromThisString("Fred Bloggs <fred@example.com>", " "));
			// The third argument picks which piece to use, counted from 0, so 2 takes the third
			// address.
			Assert.Equal("c@z.com", StringUtilities.ExtractTheEmailAddressFromThisString("a@x.com,b@y.com,c@z.com", ",", 2));
			Assert.Equal("", StringUtilities.ExtractTheEmailAddressFromThisString("no address here"));
			// Even this short, well-formed seven-character address gives an empty string.
			Assert.Equal("", StringUtilities.ExtractTheEmailAddressFromThisString("ab@c.de"));
		}

		[Fact]
		public void RemoveCommonIllegalEmailCharactersCleansOrBlanks() {
			// The quotes are replaced by spaces rather than removed.
			Assert.Equal(" fred@example.com ", StringUtilities.RemoveCommonIllegalEmailCharacters("'fred@example.com'"));
			// Text without an at sign comes back as a single space.
			Assert.Equal(" ", StringUtilities.RemoveCommonIllegalEmailCharacters("no address here"));
			Assert.Equal(" ", StringUtilities.RemoveCommonIllegalEmailCharacters("a@b.com"));
			// An address with a 40-character local part comes back empty, not as a space.
			Assert.Equal("", StringUtilities.RemoveCommonIllegalEmailCharacters(new string('a', 40) + "@example.com"));
		}

		[Fact]
		public void SqlText() {
			Hashtable htValues = new Hashtable();
			htValues["Name"] = "Fred";
			htValues["Age"] = 30;
			string sInsert = StringUtilities.BuildInsertStatement("T", htValues);
			// Hashtable order is not fixed, so either column order is accepted, with the
			// placeholders always in the same order as the names.
			Assert.Contains(sInsert, new[] { "INSERT INTO T (Name,Age) VALUES (@Name,@Age)", "INSERT INTO T (Age,Name) VALUES (@Age,@Name)" });
			Assert.Equal("a = @a,b = @b", StringUtilities.InsertSetStatementFromStringArray(new[] { "a", "b" }));
			Assert.Equal("@a,@b", StringUtilities.StringArrayInDelimiteredStringOut(new[] { "a", "b" }, "@", ","));
			// Only items starting with the prefix, matched regardless of case, lose it, gain "@"
			// and are wrapped in the two given strings. "Name" has no prefix and stays bare.
			Assert.Equal("x(@Id)y,Name", StringUtilities.StringArrayInDelimiteredStringOut(new[] { "P_Id", "Name" }, "", ",", "p_", "x(", ")y"));
		}

		[Fact]
		public void XmlInnerTextOfFirstTag() {
			// Only the first matching tag's text is returned.
			Assert.Equal("x", StringUtilities.doGetInnerTextFromXMLStringUsingTagName("<r><a>x</a><a>y</a></r>", "a"));
		}
	}
}
