/*
 * Runs clsZip against real files in a per-test temp folder. Archives are built with ZipFolder or
 * with an instance's AddFile and close, then read back through SharpZipLib's ZipFile as
 * name=content strings. The tests check which entries exist, progress reports, extension
 * exclusion, path checks and extraction.
 */
using ICSharpCode.SharpZipLib.Zip;
using PribeTor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    // clsZip's progress counters and event are static: its tests stay in this one class, which
    // xunit runs one test at a time.
    public class ZipTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() { Directory.Delete(_root, true); }

        /// <summary>
        /// Each file's text is its own relative path, so an entry's content shows which source file
        /// it came from.
        /// </summary>
        private string MakeFolder(params string[] files)
        {
            string src = Path.Combine(_root, "src");
            foreach (string f in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(src, f)));
                File.WriteAllText(Path.Combine(src, f), f);
            }
            return src;
        }

        /// <summary>
        /// Entries come from memory streams, and close is called after the last AddFile, before the
        /// archive is read.
        /// </summary>
        private string WriteZip(params string[] names)
        {
            string zip = Path.Combine(_root, "w.zip");
            clsZip z = new clsZip(zip);
            foreach (string n in names)
                z.AddFile(n, new MemoryStream(Encoding.UTF8.GetBytes(n)));
            z.close();
            return zip;
        }

        /// <summary>
        /// Directory entries appear as bare names ending in a slash, and ordinal sorting puts
        /// uppercase names such as Makefile before lowercase ones.
        /// </summary>
        private static string[] Entries(string zip)
        {
            using (ZipFile z = new ZipFile(zip))
                return z.Cast<ZipEntry>().Select(e => e.Name + (e.IsFile ? "=" + new StreamReader(z.GetInputStream(e)).ReadToEnd() : ""))
                    .OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ZipFolder_ArchivesFolderBesideIt()
        {
            string src = MakeFolder("a.txt", "Makefile", "sub/c.txt", "sub/d.LOG");
            Directory.CreateDirectory(Path.Combine(src, "empty"));
            string zip = src + ".zip";
            File.WriteAllText(zip, "old");
            List<string> reports = new List<string>();
            clsZip.ZipProgressHandler h = (p, t) => reports.Add(p + "/" + t);
            clsZip.OnZipProgress += h;
            // The exclusion list is semicolon-separated, and d.LOG is dropped although the list
            // has .log, so matching ignores case; the stale zip holding "old" is replaced.
            try { Assert.True(clsZip.ZipFolder(zip, src, true, ".tmp;.log;")); }
            finally { clsZip.OnZipProgress -= h; }

            Assert.Equal(new[] { "Makefile=Makefile", "a.txt=a.txt", "empty/", "sub/", "sub/c.txt=sub/c.txt" }, Entries(zip));
            Assert.False(File.Exists(zip + "_temp"));
            // The total counts all four files, while only three reports arrive because d.LOG is
            // excluded.
            Assert.Equal(new[] { "1/4", "2/4", "3/4" }, reports);
        }

        [Fact]
        public void ZipFolder_LeavesOutRootFilesAndRejectsBadFolders()
        {
            string src = MakeFolder("a.txt", "sub/c.txt");
            string bak = Directory.CreateDirectory(Path.Combine(_root, "bak", "src")).FullName;
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(_root);
            try
            {
                // With the third argument false, a.txt at the folder root is left out and only sub
                // and its file are archived; the trailing separator is accepted.
                Assert.True(clsZip.ZipFolder("out.zip", "src" + Path.DirectorySeparatorChar, false));
                // Putting the archive in a different folder that is also named src still succeeds.
                Assert.True(clsZip.ZipFolder(Path.Combine(bak, "out.zip"), "src", false));
            }
            finally { Directory.SetCurrentDirectory(cwd); }

            string zip = Path.Combine(_root, "out.zip");
            Assert.Equal(new[] { "sub/", "sub/c.txt=sub/c.txt" }, Entries(zip));
            // A missing folder returns false, whereas an archive path inside the folder being
            // zipped throws.
            Assert.False(clsZip.ZipFolder(zip, Path.Combine(_root, "missing"), true));
            Assert.Throws<Exception>(() => clsZip.ZipFolder(Path.Combine(src, "in.zip"), src, true));
        }

        [Fact]
        public void Unzip_ExtractsSubfoldersAndSkipsEntriesOutsideTheFolder()
        {
            // The ../x.txt entry would resolve to out/x.txt, outside the target, and must not be
            // written; the target out/x does not exist beforehand.
            string zip = WriteZip("a.txt", "sub/c.txt", "../x.txt");
            string dir = Path.Combine(_root, "out", "x");

            Assert.True(clsZip.Unzip(zip, dir));
            Assert.Equal("a.txt", File.ReadAllText(Path.Combine(dir, "a.txt")));
            Assert.Equal("sub/c.txt", File.ReadAllText(Path.Combine(dir, "sub", "c.txt")));
            Assert.False(File.Exists(Path.Combine(_root, "out", "x.txt")));
        }

        [Fact]
        public void AddFile_Streams_WritesNewArchive()
        {
            Assert.Equal(new[] { "a.txt=a.txt", "sub/b.txt=sub/b.txt" }, Entries(WriteZip("a.txt", "sub/b.txt")));
        }

        [Fact]
        public void AddFile_AddsAtRootUnlessMissing()
        {
            string zip = WriteZip("a.txt");
            string file = Path.Combine(MakeFolder("sub/b.txt"), "sub", "b.txt");

            // The static overload stores the file under its bare name, so sub/b.txt becomes b.txt;
            // a missing file or missing archive changes nothing and creates no file.
            clsZip.AddFile(zip, file);
            clsZip.AddFile(zip, file + ".missing");
            clsZip.AddFile(zip + ".missing", file);

            Assert.Equal(new[] { "a.txt=a.txt", "b.txt=sub/b.txt" }, Entries(zip));
            Assert.False(File.Exists(zip + ".missing"));
        }

        [Fact]
        public void RemoveFile_KeepsOtherEntries()
        {
            string zip = WriteZip("a.txt", "b.txt");

            clsZip.RemoveFile(zip, "a.txt");

            Assert.Equal(new[] { "b.txt=b.txt" }, Entries(zip));
        }
    }
}
