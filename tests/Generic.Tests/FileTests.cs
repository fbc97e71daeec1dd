/*
 * Tests StringUtilities file helpers on plain text, Word and XML files, each test working in its
 * own temporary directory. xUnit builds a new FileTests for every test, so the constructor gives
 * each test a fresh directory. Dispose deletes it with all its contents afterwards.
 */
namespace Generic.Tests {
	using System;
	using System.IO;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Packaging;
	using DocumentFormat.OpenXml.Wordprocessing;
	using Xunit;

	public class FileTests : IDisposable {
		private string msDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public FileTests() {
			Directory.CreateDirectory(msDirectory);
		}

		public void Dispose() {
			Directory.Delete(msDirectory, true);
		}

		[Fact]
		public void SaveStringToFileReplacesOrAppends() {
			string sFile = Path.Combine(msDirectory, "a.txt");
			StringUtilities.SaveStringToFile("one", sFile);
			StringUtilities.SaveStringToFile("two", sFile, true);
			// Every saved string ends in CRLF. The second call appends, and the call below without
			// the flag replaces the file.
			Assert.Equal("one\r\ntwo\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
			StringUtilities.SaveStringToFile("three", sFile);
			Assert.Equal("three\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
		}

		[Fact]
		public void ContentsLeaveOutTheBlockAndRemoveChunkRewritesTheFile() {
			string sFile = Path.Combine(msDirectory, "b.txt");
			File.WriteAllText(sFile, "keep\nBEGIN x\nskip\nend x\nlast\n");
			// Markers match lines regardless of case, and both marker lines go with the text
			// between them. Here that drops "BEGIN x", "skip" and "end x".
			Assert.Equal("keep\r\nlast\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile, "begin", "END"));
			// When the end marker never appears, everything from the start marker to the end of
			// the file is dropped.
			Assert.Equal("keep\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile, "begin", "never"));
			// The file itself is rewritten without the block, so a plain read afterwards gives the
			// two kept lines.
			StringUtilities.RemoveChunkFromFile(sFile, "begin", "end");
			Assert.Equal("keep\r\nlast\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
			Assert.Throws<FileNotFoundException>(() => StringUtilities.GetAFileNameReturnTheContentsAsText(sFile + ".no"));
		}

		[Fact]
		public void WordDocumentTextOneLineAParagraph() {
			string sDocument = Path.Combine(msDirectory, "e.docx"), sText = Path.Combine(msDirectory, "e.txt");
			using (WordprocessingDocument wdDocument = WordprocessingDocument.Create(sDocument, WordprocessingDocumentType.Document)) {
				wdDocument.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("First"))), new Paragraph(new Run(new Text("Second")))));
			}
			// Paragraphs are joined by CRLF with none after the last. The text file written below
			// gains a closing CRLF because reading it back ends every line that way.
			Assert.Equal("First\r\nSecond", StringUtilities.ReadAWordFileAndReturnInAString(sDocument));
			StringUtilities.ConvertWordFileToTextFile(sDocument, sText);
			Assert.Equal("First\r\nSecond\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sText));
			// A missing Word file throws FileNotFoundException, as the text reader does.
			Assert.Throws<FileNotFoundException>(() => StringUtilities.ReadAWordFileAndReturnInAString(sText + ".docx"));
		}

		[Fact]
		public void SearchFileAndListNames() {
			string sFile = Path.Combine(msDirectory, "c.xml");
			File.WriteAllText(sFile, "first\nSecond line\n");
			File.WriteAllText(Path.Combine(msDirectory, "d.txt"), "");
			Assert.True(StringUtilities.GetAFileNameAndStringReturnTrueIfFound(sFile, "Second"));
			// The search is case-sensitive, so "second" is not found in "Second line".
			Assert.False(StringUtilities.GetAFileNameAndStringReturnTrueIfFound(sFile, "second"));
			// Only files matching the pattern are listed, by name without folder or extension.
			Assert.Equal(new[] { "c" }, StringUtilities.GetFileNamesOnly(msDirectory, "*.xml"));
		}
	}
}
