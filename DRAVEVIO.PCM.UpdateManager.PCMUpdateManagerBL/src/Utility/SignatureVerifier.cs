using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Security.WinTrust;
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// This is sip indirect data structure
    /// This is data of a file in catalog
    /// </summary>
    public struct SipIndirectData
    {
        /// <summary>
        /// Identifies what the digest covers; DigestAlgorithm names the hash used to compute the
        /// Digest.
        /// </summary>
        public CryptAttributeTypeValue Data;
        public CryptAlgorithmIdentifier DigestAlgorithm;
        //hash of the file
        public CryptHashBlob Digest;
    }

    /// <summary>
    /// This is the definition for member that is in the signed catalog
    /// </summary>
    public struct Cryptcatmember
    {
        /// <summary>
        /// Field order and types follow the native catalog member layout; reordering them breaks
        /// marshalling. cbStruct must hold the size of this structure.
        /// </summary>
        public int cbStruct;
        public IntPtr pwszReferenceTag;
        public IntPtr pwszFileName;
        public Guid gSubjectType;
        public int fdwMemberFlags;
        public IntPtr pIndirectData;
        public int dwCertVersion;
        public int dwReserved;
        public IntPtr hReserved;
        public CryptAttrBlob sEncodedIndirectData;
        public CryptAttrBlob sEncodedMemberInfo;
    }

    /// <summary>
    /// Mirrors the native catalog attribute layout, so field order must not change; pbValue points
    /// to cbValue bytes.
    /// </summary>
    public struct Cryptcatattribute
    {
        public int cbStruct;
        public IntPtr pwszReferenceTag;
        public int dwAttrTypeAndAction;
        public int cbValue;
        public IntPtr pbValue;
        public int dwReserved;
    }

    /// <summary>
    /// CryptographicAttributeTypeValue of the member or the signing files
    /// </summary>
    public struct CryptAttributeTypeValue
    {
        /// <summary>
        /// pszObjId points to a native object identifier string that stays owned by the native
        /// side.
        /// </summary>
        public IntPtr pszObjId;
        public CryptObjidBlob Value;
    }

    /// <summary>
    /// Internal Microsoft Structures
    /// </summary>
    public struct CryptAttrBlob
    {
        /// <summary>
        /// pbData points to cbData bytes of native memory that this structure does not own.
        /// </summary>
        public int cbData;
        public IntPtr pbData;
    }

    /// <summary>
    /// This is the Object Identifier binary large object
    /// </summary>
    public struct CryptObjidBlob
    {
        public int cbData;
        public IntPtr pbData;
    }

    public struct CryptAlgorithmIdentifier
    {
        public IntPtr pszObjId;
        public CryptObjidBlob Parameters;
    }
    
    /// <summary>
    /// This contains the hash of the image
    /// </summary>
    public struct CryptHashBlob
    {
        /// <summary>
        /// cbData is the length in bytes of the hash that pbData points to.
        /// </summary>
        public int cbData;
        public IntPtr pbData;
    }

    /// <summary>
    /// Reads the signer of a package whose Authenticode signature WinVerifyTrust trusts.
    /// </summary>
    public static class SignatureVerifier
    {
        private static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// The parts of the signer's subject (e.g. "CN=...", "L=..."), or null when the file's
        /// signature is missing or not trusted.
        /// </summary>
        public static string[] GetTrustedSignerSubject(string filePath)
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
                    return null;
                }

                IntPtr signer = WTHelperGetProvSignerFromChain(WTHelperProvDataFromStateData(data.StateData), 0, false, 0);
                IntPtr providerCert = signer == IntPtr.Zero ? IntPtr.Zero : WTHelperGetProvCertFromChain(signer, 0);
                if (providerCert == IntPtr.Zero)
                {
                    return null;
                }

                // CRYPT_PROVIDER_CERT.pCert is a CERT_CONTEXT: encoding type, DER bytes, their length.
                IntPtr certContext = Marshal.ReadIntPtr(providerCert, IntPtr.Size);
                byte[] der = new byte[Marshal.ReadInt32(certContext, 2 * IntPtr.Size)];
                Marshal.Copy(Marshal.ReadIntPtr(certContext, IntPtr.Size), der, 0, der.Length);
                return new X509Certificate2(der).Subject.Split(',').Select(part => part.Trim()).ToArray();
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
