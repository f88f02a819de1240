using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.InstallEngine
{
    /// <summary>
    /// The package signature check: WinVerifyTrust on the file, then the signer's subject against
    /// the DRAVEVIO subjects.
    /// </summary>
    public partial class InstallManager
    {
        #region Signature check

        /// <summary>
        /// True when the file's embedded signature is trusted and its signer is one of the
        /// DRAVEVIO subjects; DRAVEVIO Technology Ltd. counts only with the Zurich location.
        /// </summary>
        private bool VerifyEmbeddedSignature(string filePath)
        {
            string[] subject = SignatureVerifier.GetTrustedSignerSubject(filePath);
            if (subject == null)
            {
                return false;
            }
            if (subject.Contains(DRAVEVIOTechnologyLTDSubject))
            {
                return subject.Contains(DRAVEVIOSwitzlandLocation);
            }
            return new[] { DRAVEVIOAsOSubject, DRAVEVIOOySubject, DRAVEVIOAbSubject, HitchiDRAVEVIOPowerGrids, DraviriaEnergyLtd }.Any(subject.Contains);
        }

        #endregion
    }
}
