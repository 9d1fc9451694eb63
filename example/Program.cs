/*
 * Zips the first argument's folder into the second argument's archive, printing progress, then
 * extracts that archive into the third folder and lists every file found there.
 */
using PribeTor;
using System;
using System.IO;

namespace Example
{
    // Usage: dotnet run --project example -- FOLDER ZIP OUTDIR
    public static class Program
    {
        public static void Main(string[] args)
        {
            clsZip.OnZipProgress += (progress, Total) => Console.WriteLine("zipped " + progress + " of " + Total);
            clsZip.ZipFolder(args[1], args[0], true);
            clsZip.Unzip(args[1], args[2]);
            foreach (FileInfo f in new DirectoryInfo(args[2]).GetFilesExt("*", SearchOption.AllDirectories))
                Console.WriteLine(f.FullName);
        }
    }
}
