/*
 * Builds throwaway temp folders, each with a sub folder, and checks the two file helpers: removing
 * a tree that holds read-only entries, and deleting files whose whole name matches a pattern.
 */
using System;
using System.IO;
using Xunit;

namespace LorlaDor.Tests
{
	public class JIOTests
	{
		private static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(Path.Combine(path, "sub"));
			return path;
		}

		[Fact]
		public void DeleteFolderWithContentDeletesReadOnlyFilesAndFolders()
		{
			string folder = NewFolder();
			string file = Path.Combine(folder, "sub", "addon.lua");
			File.WriteAllText(file, "x");
			File.SetAttributes(file, FileAttributes.ReadOnly);
			// Making the folder read-only as well covers the attribute reset on directories, not
			// just on files.
			new DirectoryInfo(Path.Combine(folder, "sub")).Attributes = FileAttributes.ReadOnly;

			JIO.DeleteFolderWithContent(folder);

			Assert.False(Directory.Exists(folder));
		}

		[Fact]
		public void SearchAndDeleteFilesDeletesOnlyMatchingNamesInSubfoldersToo()
		{
			string folder = NewFolder();
			// The .bak name starts with the pattern but must survive, because the match is
			// anchored to the whole name.
			foreach (var name in new[] { "DugisGuideViewerZ.lua", @"sub/DugisGuideViewerZ.lua", "DugisGuideViewerZ.lua.bak", "Other.lua" }) {
				File.WriteAllText(Path.Combine(folder, name), "x");
			}

			// The dot is escaped because the pattern is a regular expression.
			JIO.SearchAndDeleteFiles(folder, "DugisGuideViewerZ\\.lua");

			Assert.False(File.Exists(Path.Combine(folder, "DugisGuideViewerZ.lua")));
			Assert.False(File.Exists(Path.Combine(folder, "sub", "DugisGuideViewerZ.lua")));
			Assert.True(File.Exists(Path.Combine(folder, "DugisGuideViewerZ.lua.bak")));
			Assert.True(File.Exists(Path.Combine(folder, "Other.lua")));
			Directory.Delete(folder, true);
		}
	}
}
