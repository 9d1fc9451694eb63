/*
 * Extension methods that replace only the last or only the first match of a substring, and return
 * the source unchanged when it is absent.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public static class StringEx
    {
        public static string ReplaceLastOccurance(this string Source, string Find, string Replace)
        {
            int Place = Source.LastIndexOf(Find);
            if (Place < 0) return Source;
            // Remove then Insert at the same index splices the replacement in: "a.b.c" with "."
            // and "-" gives "a.b-c".
            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }

        public static string ReplaceFirstOccurance(this string Source, string Find, string Replace)
        {
            int Place = Source.IndexOf(Find);
            if (Place < 0) return Source;
            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }
    }
}
