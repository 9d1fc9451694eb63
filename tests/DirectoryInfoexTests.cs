/*
 * Checks that GetFilesExt matches a comma-separated list of patterns, searches only the top folder
 * unless told otherwise, and returns null for a null directory.
 */
using PribeTor;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class DirectoryInfoexTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() { Directory.Delete(_root, true); }

        [Fact]
        public void GetFilesExt_MatchesEveryPattern()
        {
            Directory.CreateDirectory(Path.Combine(_root, "sub"));
            foreach (string f in new[] { "a.txt", "b.log", "c.bin", "sub/d.txt" })
                File.WriteAllText(Path.Combine(_root, f), f);
            DirectoryInfo di = new DirectoryInfo(_root);

            // c.bin matches neither pattern and sub/d.txt lies below the top folder, so only two
            // names remain.
            string[] top = di.GetFilesExt("*.txt,*.log").Select(f => f.Name).OrderBy(n => n).ToArray();
            string[] all = di.GetFilesExt("*.txt,*.log", SearchOption.AllDirectories).Select(f => f.Name).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { "a.txt", "b.log" }, top);
            Assert.Equal(new[] { "a.txt", "b.log", "d.txt" }, all);
            // As an extension call it runs on a null receiver, and the test expects null rather
            // than an exception.
            Assert.Null(((DirectoryInfo)null).GetFilesExt("*"));
        }
    }
}
