using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
	/// <summary>
	/// Signature check of the packages the install manager runs.
	/// </summary>
	public partial class InstallManager
	{
		/// <summary>
		/// True when the file's Authenticode signature is trusted (WinVerifyTrust) and its signer's
		/// subject names one of the allowed publishers: DRAVEVIO Technology Ltd. in Zurich, or one
		/// of the other allowed company names.
		/// </summary>
		/// <param name="filePath">Package to check</param>
		/// <returns>true if the package may be installed</returns>
		public static bool Validate(string filePath)
		{
			string[] subjectParts = SignatureVerifier.GetTrustedSignerSubject(filePath);
			return subjectParts != null
				&& ((subjectParts.Contains(TechnologyLtdSubject) && subjectParts.Contains(ZurichLocation))
					|| subjectParts.Contains(AsseaBrownBoverLtdSubject)
					|| subjectParts.Contains(OyLtdSubject)
					|| subjectParts.Contains(DRAVEVIO_AB_Subject)
					|| subjectParts.Contains(GenericSubject)
					|| subjectParts.Contains(NewSubject));
		}
	}
}
