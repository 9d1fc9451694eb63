using System;
using System.IO;

namespace PribeTor
{
    /// <summary>
    /// Class for extending DirectoryInfo.
    /// </summary>
    public static class DirectoryInfoex
    {
        /// <summary>
        /// Gets list of FileInfo's for the defined investigation path
        /// </summary>
        /// <param name="di">DirectoryInfo object that are calling extension method</param>
        /// <param name="searchPattern">Just like DirectoryInfo.GetFiles(searchPattern)</param>
        /// <param name="searchOption">Just like DirectoryInfo.GetFiles(searchOption)</param>
        public static FileInfo[] GetFilesExt(this DirectoryInfo di, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            try
            {
                if (di == null) return null;

                // Patterns are split on commas only, so surrounding spaces stay part of each
                // pattern. Files matching several patterns appear more than once.
                string[] words = searchPattern.Split(',');  // get list of patterns
                FileInfo[][] fileList = new FileInfo[words.Length][];  // create a FileInfo array for each pattern
                int i = 0;
                foreach (string pattern in words)
                {
                    fileList[i++] = di.GetFiles(pattern, searchOption);  // insert FileInfo array for each pattern
                }

                int totalFiles = 0;  // count up the total FileInfo's

                for (i = 0; i < fileList.Length; i++)
                {
                    totalFiles += fileList[i].Length;
                }

                // Create a new array big enough to contain the new combined FileInfo returns
                FileInfo[] fileInfos = new FileInfo[totalFiles];
                int k = 0, j = 0;
                for (i = 0; i < fileList.Length; i++)
                {
                    for (j = 0; j < fileList[i].Length; j++)
                    {
                        fileInfos[k++] = fileList[i][j];
                    }
                }
                return fileInfos;
            }
            catch (Exception ex) { throw ex; }
        }

       
     
    }
}
