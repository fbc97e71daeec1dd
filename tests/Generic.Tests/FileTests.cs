namespace Generic.Tests {
	using System;
	using System.IO;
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
			Assert.Equal("one\r\ntwo\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
			StringUtilities.SaveStringToFile("three", sFile);
			Assert.Equal("three\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
		}

		[Fact]
		public void ContentsLeaveOutTheBlockAndRemoveChunkRewritesTheFile() {
			string sFile = Path.Combine(msDirectory, "b.txt");
			File.WriteAllText(sFile, "keep\nBEGIN x\nskip\nend x\nlast\n");
			Assert.Equal("keep\r\nlast\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile, "begin", "END"));
			Assert.Equal("keep\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile, "begin", "never"));
			StringUtilities.RemoveChunkFromFile(sFile, "begin", "end");
			Assert.Equal("keep\r\nlast\r\n\r\n", StringUtilities.GetAFileNameReturnTheContentsAsText(sFile));
			Assert.Throws<FileNotFoundException>(() => StringUtilities.GetAFileNameReturnTheContentsAsText(sFile + ".no"));
		}

		[Fact]
		public void SearchFileAndListNames() {
			string sFile = Path.Combine(msDirectory, "c.xml");
			File.WriteAllText(sFile, "first\nSecond line\n");
			File.WriteAllText(Path.Combine(msDirectory, "d.txt"), "");
			Assert.True(StringUtilities.GetAFileNameAndStringReturnTrueIfFound(sFile, "Second"));
			Assert.False(StringUtilities.GetAFileNameAndStringReturnTrueIfFound(sFile, "second"));
			Assert.Equal(new[] { "c" }, StringUtilities.GetFileNamesOnly(msDirectory, "*.xml"));
		}
	}
}
