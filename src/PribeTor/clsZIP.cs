/*
 * Writes and reads zip archives through SharpZipLib in two ways. An instance opens a new archive
 * when it is built, takes entries one at a time through the instance AddFile, and is finished with
 * close(). The static methods extract an archive, zip a folder, or add or remove one entry in an
 * existing archive. ZipFolder sets the static counters and sets any existing archive aside, then
 * passes the folder down the CreateZipFile overloads to GetFilesToZip, which walks it and raises
 * OnZipProgress after each file it adds.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Linq;
using System.IO;

namespace PribeTor
{
    public class clsZip
    {

        /// <summary>
        /// Receives the running count of added files and the file total that ZipFolder counted
        /// before zipping.
        /// </summary>
        public delegate void ZipProgressHandler(int progress, int Total);
 
        public static event ZipProgressHandler OnZipProgress;

        private String _zip_path;
        private ICSharpCode.SharpZipLib.Zip.ZipOutputStream _zip_out_stream;
        private ZipInputStream _zip_in_stream;
        private FileStream _fs;
        /// <summary>
        /// Index of the file about to be reported; ZipFolder resets it to 1 and GetFilesToZip
        /// increments it after each event.
        /// </summary>
        private static int progress;
        /// <summary>
        /// Counts every file under the folder, including ones the exclusion list or addRootFiles
        /// later skip, so progress can end below it.
        /// </summary>
        private static int total;

        public clsZip(String ZipPath)
        {
            try
            {
                _zip_path = ZipPath;
                // FileMode.Create truncates an existing file at ZipPath, so its old contents are
                // lost before any entry is written.
                _fs = File.Open(ZipPath, FileMode.Create);
                _zip_out_stream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(_fs);
            }
            catch (Exception ex) { throw ex;}
        }
        public clsZip()
        {

        }
        ~clsZip()
        {
            // Exceptions are swallowed, so a null or already closed stream ends the cleanup
            // without escaping the finalizer, and the Close calls after it in the block are
            // skipped.
            try
            {
                _zip_out_stream.Close();
                _fs.Close();
                _zip_in_stream.Close();
            }
            catch (Exception ex)
            {
               
            }
        }

        public static bool Unzip(String file, String dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // The full path with a trailing separator is the prefix each extracted path must start
            // with; without the separator, "C:\out" would also admit "C:\output\x".
            String root = Path.GetFullPath(dir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            ZipInputStream zip = new ZipInputStream(File.OpenRead(file));

            ZipEntry entry;
            // The archive is closed even when an entry fails to extract.
            using (zip)
            while ((entry = zip.GetNextEntry()) != null)
            {
                // entries resolving outside the target directory are not extracted
                String target = Path.GetFullPath(dir + Path.DirectorySeparatorChar + entry.Name);
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    continue;

                // An entry "sub/a.txt" gives directory "sub" and file "a.txt"; a folder entry
                // "sub/" gives an empty file name, so only its directory is created.
                String directory = Path.GetDirectoryName(entry.Name);
                String filename = Path.GetFileName(entry.Name);

                // create directory
                if (directory != string.Empty)
                    Directory.CreateDirectory(dir + Path.DirectorySeparatorChar + directory);

                if (filename != string.Empty)
                {
                    using (FileStream streamWriter = File.Create(dir + Path.DirectorySeparatorChar + entry.Name))
                    {

                        int size = 32768;
                        byte[] data = new byte[size];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, not of the archive,
                            // which ends the copy for this file.
                            size = zip.Read(data, 0, data.Length);
                            if (size > 0)
                                streamWriter.Write(data, 0, size);
                            else
                                break;
                        }
                        streamWriter.Close();
                    }
                }
            }

            zip.Close();
            return true;
        }
        /// <summary>
        /// Returns false when the folder does not exist and true once the archive is written; other
        /// failures propagate after the previous archive is restored.
        /// </summary>
        public static bool ZipFolder(String fileZipName, String dirToZip, bool addRootFiles, string exludedExtensions = "")
        {
            string zip_temp_name = fileZipName + "_temp";

            // The folder must end with a separator: entry names are cut from the full paths at its
            // length, and an archive beside the folder must not pass the test below.
            if (!dirToZip.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dirToZip += Path.DirectorySeparatorChar;

            // Both paths are made full, so a relative one is compared by where it points. A
            // different case will not be caught.
            if (Path.GetFullPath(fileZipName).StartsWith(Path.GetFullPath(dirToZip), StringComparison.Ordinal)) throw new Exception("Destination Zip file, is located into the directory you want to zip.");

            try
            {
                DirectoryInfo dir = new DirectoryInfo(dirToZip);
                FileInfo fzip = new FileInfo(fileZipName);

                if (!dir.Exists) return false;

                total = dir.GetFiles("*", SearchOption.AllDirectories).Length;
                progress =1;
                
                // An existing archive is moved aside rather than deleted, so the catch block can
                // put it back if zipping fails.
                if (fzip.Exists)
                {
                    if (File.Exists(zip_temp_name))File.Delete(zip_temp_name);
                    fzip.MoveTo(zip_temp_name);
                }
                
                // A trailing separator is added because CreateZipFile joins the folder and the
                // file name by plain concatenation. The full path gives a bare file name its folder.
                CreateZipFile(Path.GetDirectoryName(Path.GetFullPath(fileZipName)) + Path.DirectorySeparatorChar, Path.GetFileName(fileZipName), dir, addRootFiles, exludedExtensions);
                return true;
            }
            catch (Exception ex)
            {
                // Copying with overwrite replaces any partial archive the failed run left at
                // fileZipName.
                if (File.Exists(zip_temp_name))
                {
                    File.Copy(zip_temp_name, fileZipName, true);
                    File.Delete(zip_temp_name);
                }
                throw ex;
            }
            finally 
            {
                if (File.Exists(zip_temp_name)) File.Delete(zip_temp_name);
            }

        }

        /// <summary>
        /// The buffer is sized from s.Length, so the stream must support Length; bytes are read
        /// from its current position into one entry named FileName.
        /// </summary>
        public void AddFile(String FileName, Stream s)
        {
            try
            {
                ZipEntry ZippinFile = new ZipEntry(FileName);
                _zip_out_stream.PutNextEntry(ZippinFile);
                byte[] buffer = new byte[s.Length];
                s.Read(buffer, 0, buffer.Length);
                _zip_out_stream.Write(buffer, 0, buffer.Length);
            }
            catch (Exception ex) { throw ex;}

        }

        public static void AddFile(String FileZip, String FileToAdd)
        {
             ZipFile uzip =null;
             try
             {
                 // Returns without error when either file is missing, so a caller cannot tell a
                 // skipped add from a done one.
                 if (!File.Exists(FileZip) || !File.Exists(FileToAdd)) return;

                 uzip = new ZipFile(File.Open(FileZip, FileMode.Open));
                 uzip.BeginUpdate();
                 // The entry gets only the file name, so it lands at the archive root whatever
                 // folder FileToAdd is in.
                 uzip.Add(FileToAdd, Path.GetFileName(FileToAdd));
                 uzip.CommitUpdate();
           
            }
            catch (Exception ex) { throw ex;}
            finally
            {
                if (uzip != null) uzip.Close();
            }
 
        }

        public static void RemoveFile(String FileZip, String FileToRemove)
        {
            ZipFile uzip = null;
            try
            {
                if (!File.Exists(FileZip)) return;
                uzip = new ZipFile(File.Open(FileZip, FileMode.Open));
                uzip.BeginUpdate();
                // FileToRemove is matched as an entry name inside the archive, not as a path on
                // disk.
                uzip.Delete(FileToRemove);
                uzip.CommitUpdate();
            }
            catch (Exception ex) { throw ex; }
            finally { if (uzip != null) uzip.Close(); }

        }

        public void close()
        {
            try
            {
                if (_zip_out_stream != null) _zip_out_stream.Close();
                if (_zip_in_stream != null) _zip_in_stream.Close();
            }
            catch (Exception ex) { throw ex;}

        }


        private static void CreateZipFile(string zipFileStoragePath, string zipFileName, string fileToCompress)
        {
            // The storage path and file name are joined by plain concatenation, so the path must
            // already end in a separator.
            ZipFile zip = ZipFile.Create(zipFileStoragePath + zipFileName);
            zip.BeginUpdate();
            zip.Add(fileToCompress);
            zip.CommitUpdate();
            zip.Close();
        }
        private static bool CreateZipFile(string zipFileStoragePath, string zipFileName, System.IO.FileInfo fileToZip, string rootFolder, bool addRootFiles, string exludedExtensions)
        {
            return CreateZipFile(zipFileStoragePath, zipFileName, (System.IO.FileSystemInfo)fileToZip, rootFolder, addRootFiles,exludedExtensions);
        }
        /// <summary>
        /// Uses the directory's own full name as the root that entry names are cut from, then
        /// narrows to the array overload.
        /// </summary>
        private static bool CreateZipFile(string zipFileStoragePath, string zipFileName, System.IO.DirectoryInfo directoryToZip, bool addRootFiles, string exludedExtensions)
        {
            return CreateZipFile(zipFileStoragePath, zipFileName, directoryToZip, directoryToZip.FullName, addRootFiles, exludedExtensions);
        }
        private static bool CreateZipFile(string zipFileStoragePath, string zipFileName, System.IO.FileSystemInfo fileSystemInfoToZip, string rootFolder, bool addRootFiles, string exludedExtensions)
        {
            return CreateZipFile(zipFileStoragePath, zipFileName, new System.IO.FileSystemInfo[] { fileSystemInfoToZip }, rootFolder, addRootFiles, exludedExtensions);
        }
        /// <summary>
        /// Returns true when every item is added; any exception is rethrown after the using block
        /// disposes the archive.
        /// </summary>
        private static bool CreateZipFile(string zipFileStoragePath, string zipFileName, System.IO.FileSystemInfo[] fileSystemInfosToZip, string rootFolder, bool addRootFiles, string exludedExtensions)
        {
            bool rtn = false;

            ZipFile z = null;

            try
            {

                using (z = ZipFile.Create(zipFileStoragePath + zipFileName))
                {
                    GetFilesToZip(fileSystemInfosToZip, z, rootFolder, addRootFiles, exludedExtensions);
                }
                rtn = true;
            }
            catch (Exception ex)
            {
                rtn = false;
                throw ex;
            }
            finally
            {
                if (z != null) z.Close();
            }
            return rtn;
        }
        /// <summary>
        /// Walks the items depth first, adding a directory entry for each subfolder and a file
        /// entry for each file, each in its own update committed before the next.
        /// </summary>
        private static void GetFilesToZip(System.IO.FileSystemInfo[] fileSystemInfosToZip, ZipFile z, string rootFolder = "", bool addRootFiles = false, string excludedExtensions = "")
        {
            try
            {
                if (fileSystemInfosToZip != null && z != null)
                {
                    string entryName;

                    foreach (System.IO.FileSystemInfo fileSystemInfo in fileSystemInfosToZip)
                    {
                        entryName = "";
                        if (fileSystemInfo is System.IO.DirectoryInfo)
                        {
                            System.IO.DirectoryInfo directory = (System.IO.DirectoryInfo)fileSystemInfo;
                            // With rootFolder "C:\data\", "C:\data\sub" gives entry "sub", while
                            // the root itself gives an empty name, so no entry is made for it.
                            if (fileSystemInfo.FullName.Contains(rootFolder)) entryName = System.IO.Path.GetFullPath(fileSystemInfo.FullName).Substring(rootFolder.Length);
                            if (entryName!="") {z.BeginUpdate();z.AddDirectory(entryName);z.CommitUpdate(); }
                            GetFilesToZip(directory.GetFileSystemInfos(), z, rootFolder, addRootFiles, excludedExtensions);
                        }
                        else 
                        {
                            // Extensions are matched as ".ext;" inside a semicolon list, ignoring
                            // case. For example, ".log;.tmp;" excludes "a.TMP", but ".tmp" without
                            // a trailing ';' excludes nothing. A file with no extension is never excluded.
                            if (fileSystemInfo.Extension != "" && excludedExtensions.ToLower().Contains(fileSystemInfo.Extension.ToLower() + ";")) continue;
                            // The directory name lacks the trailing separator, hence Length - 1:
                            // for rootFolder "C:\data\", "C:\data\sub\a.txt" gives "\sub", while a
                            // root file gives "" and is added only when addRootFiles is true.
                            if (fileSystemInfo.FullName.Contains(rootFolder)) entryName = System.IO.Path.GetDirectoryName(fileSystemInfo.FullName).Substring(rootFolder.Length -1);
                            // The event carries the count before this file's increment, so the
                            // first file reports 1.
                            if (entryName != "" || addRootFiles) { z.BeginUpdate(); z.Add(fileSystemInfo.FullName, System.IO.Path.Combine(entryName, fileSystemInfo.Name)); z.CommitUpdate(); if (OnZipProgress != null) OnZipProgress(progress, total);  progress++; }
                        }
                    }
                }
            }
            catch (Exception ex) { throw ex;}
        }
    }
}
