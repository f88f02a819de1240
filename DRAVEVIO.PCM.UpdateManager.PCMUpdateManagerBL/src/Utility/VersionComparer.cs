using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Comparer Class to compare versions like 1.2.1 and get the sorted output 
    /// </summary>
    internal class VersionComparer : IComparer<string>
    {
        /// <summary>
        /// Compares two elements of the list.
        /// </summary>
        /// <param name="x">The v1.</param>
        /// <param name="y">The v2.</param>
        /// <returns>System.Int32.</returns>
        public int Compare(string x, string y)
        {
            // If either string fails to parse, the pair counts as equal, so unparsable versions
            // keep no defined order when sorted. Parsed versions compare numerically, so "1.10"
            // sorts after "1.9".
            if (Version.TryParse(x, out Version v1) && Version.TryParse(y, out Version v2))
            {
                return v1.CompareTo(v2);
            }

            return 0;
        }
    }
}
