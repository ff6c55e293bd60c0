/*
 * Tests for FileOperator, which works on an "operated" folder under the test root through a
 * PathResolver rooted there. They cover a filtered recursive copy into another folder, clearing
 * files that match a predicate, deleting a file given relative to the operated folder, and
 * comparing files. A file that is overwritten, cleared or deleted is expected to move into
 * temp/fileop rather than vanish. The delete is also expected to remove leftovers already in that
 * folder.
 */
using System.IO;
using System.Linq;
using Enterprise.Common.IO;
using Enterprise.Common.Logging;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class FileOperatorTests
	{
		[Fact]
		public void CopyKeepsTheFilterRecursesAndMovesAsideAFileInTheWay()
		{
			using (var folder = new TestFolder())
			{
				folder.Write("operated/a.txt", "new");
				folder.Write("operated/skip.txt", "skip");
				folder.Write("operated/sub/b.txt", "b");
				folder.Write("target/a.txt", "old");

				// The filter gets each path and rejects skip.txt. The copy is expected to recurse
				// into sub and overwrite target/a.txt.
				CreateOperator(folder).CopyFromOperatedToDirectory(folder["target"], path => !path.EndsWith("skip.txt"));

				Assert.Equal("new", folder.Read("target/a.txt"));
				Assert.Equal("b", folder.Read("target/sub/b.txt"));
				Assert.False(File.Exists(folder["target/skip.txt"]));
				// The old target/a.txt must now sit in temp/fileop, under a name starting "a." and
				// with its old contents.
				var movedAside = Directory.GetFiles(folder["temp/fileop"]).Single();
				Assert.StartsWith("a.", Path.GetFileName(movedAside));
				Assert.Equal("old", File.ReadAllText(movedAside));
			}
		}

		[Fact]
		public void ClearMovesOnlyMatchingFilesReadOnlyOnesAndThoseInSubfoldersIncluded()
		{
			using (var folder = new TestFolder())
			{
				// Write returns the new file's path. Making it read-only checks that clearing
				// still moves such a file.
				File.SetAttributes(folder.Write("operated/a.dat", "a"), FileAttributes.ReadOnly);
				folder.Write("operated/keep.txt", "keep");
				folder.Write("operated/sub/b.dat", "b");

				CreateOperator(folder).ClearOperatedFolder(path => path.EndsWith(".dat"));

				Assert.Equal(new[] { folder["operated/keep.txt"] }, Directory.GetFiles(folder["operated"]));
				Assert.Empty(Directory.GetFiles(folder["operated/sub"]));
				// Both .dat files, from the top folder and from sub, end up in temp/fileop. The
				// emptied sub folder itself stays, as does keep.txt.
				Assert.Equal(2, Directory.GetFiles(folder["temp/fileop"]).Length);
			}
		}

		[Fact]
		public void DeleteTakesAPathRelativeToTheOperatedFolderAndRemovesEarlierLeftovers()
		{
			using (var folder = new TestFolder())
			{
				folder.Write("operated/x64/kas.dll", "module");
				// This file stands for an earlier leftover. After the delete, temp/fileop should
				// hold only the moved module.
				folder.Write("temp/fileop/kas.leftover", "left over");

				// The path is relative and resolves to operated/x64/kas.dll.
				CreateOperator(folder).DeleteFilePossiblyLockedByProcess(Path.Combine("x64", "kas.dll"));

				Assert.False(File.Exists(folder["operated/x64/kas.dll"]));
				Assert.Equal("module", File.ReadAllText(Directory.GetFiles(folder["temp/fileop"]).Single()));
			}
		}

		[Fact]
		public void FilesAreEqualOnlyWhenBothExistWithTheSameBytes()
		{
			using (var folder = new TestFolder())
			{
				var fileOperator = CreateOperator(folder);
				var first = folder.Write("first", "abc");

				Assert.True(fileOperator.AreFilesEqual(first, folder.Write("same", "abc")));
				Assert.False(fileOperator.AreFilesEqual(first, folder.Write("other", "abd")));
				// "abd" has the same length but one different byte, and "abcd" only adds a byte;
				// both count as different.
				Assert.False(fileOperator.AreFilesEqual(first, folder.Write("longer", "abcd")));
				// A missing file gives false rather than an exception.
				Assert.False(fileOperator.AreFilesEqual(first, folder["missing"]));
			}
		}

		private static FileOperator CreateOperator(TestFolder folder)
		{
			return new FileOperator(new PathResolver(folder.Root), new TextWriterLogger(TextWriter.Null, "files"), "operated");
		}
	}
}
