using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Security.WinTrust;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
	/// <summary>
	/// Signature check of the packages the install manager runs.
	/// </summary>
	public partial class InstallManager
	{
		private static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

		/// <summary>
		/// True when the file's Authenticode signature is trusted (WinVerifyTrust) and its signer's
		/// subject names one of the allowed publishers: DRAVEVIO Technology Ltd. in Zurich, or one
		/// of the other allowed company names.
		/// </summary>
		/// <param name="filePath">Package to check</param>
		/// <returns>true if the package may be installed</returns>
		public static bool Validate(string filePath)
		{
			IntPtr path = Marshal.StringToHGlobalUni(filePath);
			WinTrustFileInfo fileInfo = new WinTrustFileInfo { StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = path };
			IntPtr fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
			WinTrustData data = new WinTrustData
			{
				StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
				UIChoice = WinTrustDataUIChoice.None,
				RevocationChecks = WinTrustDataRevocationChecks.None,
				UnionChoice = WinTrustDataChoice.File,
				FileInfoPtr = fileInfoPtr,
				StateAction = WinTrustDataStateAction.Verify,
				ProvFlags = WinTrustDataProvFlags.RevocationCheckNone
			};
			try
			{
				if (WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data) != WinVerifyTrustResult.Success)
				{
					return false;
				}

				IntPtr signer = WTHelperGetProvSignerFromChain(WTHelperProvDataFromStateData(data.StateData), 0, false, 0);
				IntPtr providerCert = signer == IntPtr.Zero ? IntPtr.Zero : WTHelperGetProvCertFromChain(signer, 0);
				if (providerCert == IntPtr.Zero)
				{
					return false;
				}

				// CRYPT_PROVIDER_CERT.pCert is a CERT_CONTEXT: encoding type, DER bytes, their length.
				IntPtr certContext = Marshal.ReadIntPtr(providerCert, IntPtr.Size);
				byte[] der = new byte[Marshal.ReadInt32(certContext, 2 * IntPtr.Size)];
				Marshal.Copy(Marshal.ReadIntPtr(certContext, IntPtr.Size), der, 0, der.Length);
				string[] subjectParts = new X509Certificate2(der).Subject.Split(CommaDelimiter).Select(part => part.Trim()).ToArray();

				return (subjectParts.Contains(TechnologyLtdSubject) && subjectParts.Contains(ZurichLocation))
					|| subjectParts.Contains(AsseaBrownBoverLtdSubject)
					|| subjectParts.Contains(OyLtdSubject)
					|| subjectParts.Contains(DRAVEVIO_AB_Subject)
					|| subjectParts.Contains(GenericSubject)
					|| subjectParts.Contains(NewSubject);
			}
			finally
			{
				data.StateAction = WinTrustDataStateAction.Close;
				WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data);
				Marshal.FreeHGlobal(fileInfoPtr);
				Marshal.FreeHGlobal(path);
			}
		}

		[DllImport("wintrust.dll", ExactSpelling = true)]
		private static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

		[DllImport("wintrust.dll", ExactSpelling = true)]
		private static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

		[DllImport("wintrust.dll", ExactSpelling = true)]
		private static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, uint idxSigner, bool fCounterSigner, uint idxCounterSigner);

		[DllImport("wintrust.dll", ExactSpelling = true)]
		private static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, uint idxCert);
	}
}
