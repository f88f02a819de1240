using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Security.WinTrust;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.InstallEngine
{
    /// <summary>
    /// The package signature check: WinVerifyTrust on the file, then the signer's subject against
    /// the DRAVEVIO subjects.
    /// </summary>
    public partial class InstallManager
    {
        #region WinTrust interop

        private static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, uint idxSigner, bool fCounterSigner, uint idxCounterSigner);

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, uint idxCert);

        #endregion

        #region Signature check

        /// <summary>
        /// True when the file's embedded signature is trusted and its signer is one of the
        /// DRAVEVIO subjects; DRAVEVIO Technology Ltd. counts only with the Zurich location.
        /// </summary>
        private bool VerifyEmbeddedSignature(string filePath)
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
                string[] subject = new X509Certificate2(der).Subject.Split(delimiter).Select(part => part.Trim()).ToArray();
                if (subject.Contains(DRAVEVIOTechnologyLTDSubject))
                {
                    return subject.Contains(DRAVEVIOSwitzlandLocation);
                }
                return new[] { DRAVEVIOAsOSubject, DRAVEVIOOySubject, DRAVEVIOAbSubject, HitchiDRAVEVIOPowerGrids, DraviriaEnergyLtd }.Any(subject.Contains);
            }
            finally
            {
                data.StateAction = WinTrustDataStateAction.Close;
                WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data);
                Marshal.FreeHGlobal(fileInfoPtr);
                Marshal.FreeHGlobal(path);
            }
        }

        #endregion
    }
}
