using System;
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
}
