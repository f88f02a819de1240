// Stand-in for the obfuscator's string helper that PCMUpdateManagerBL's Dyn_PCMUpdateManagerBL calls. The real helper
// returns hidden strings by number; this one returns the number itself as text and decodes nothing.
// Built into the BL assembly (see the BL csproj) together with Dyn_PCMUpdateManagerBL.hidden.resx.
using System.Globalization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    internal static class cs
    {
        /// <summary>
        /// Returns the id of a hidden string as text.
        /// </summary>
        internal static string bec(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
