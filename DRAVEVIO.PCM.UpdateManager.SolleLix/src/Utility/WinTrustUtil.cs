/*
 * Declares sequential-layout structs whose field order and sizes match native memory, so they can
 * be passed to and read from unmanaged code. The three blob structs share one shape, a four-byte
 * count followed by a pointer-sized address; the identifier and attribute structs pair a pointer
 * with a nested blob, and SipIndirectData nests three of these by value. Cryptcatmember embeds a
 * Guid and two attribute blobs inline. The structs only carry addresses; nothing here allocates or
 * frees the memory they point to.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Policy;


namespace DRAVEVIO.PCM.UpdateManager.SolleLix.Utility
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptAlgorithmIdentifier
    {
        public IntPtr pszObjId;

        public CryptObjidBlob Parameters;
    }

    /// <summary>
    /// In a 64-bit process this is 16 bytes: cbData takes 4, then 4 bytes of padding align pbData,
    /// which takes 8; in a 32-bit process it is 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptAttrBlob
    {
        [MarshalAs(UnmanagedType.I4)]
        public int cbData;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pbData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CryptAttributeTypeValue
    {
        public IntPtr pszObjId;

        public CryptObjidBlob Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CryptHashBlob
    {
        [MarshalAs(UnmanagedType.I4)]
        public int cbData;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pbData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CryptObjidBlob
    {
        [MarshalAs(UnmanagedType.I4)]
        public int cbData;
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pbData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Cryptcatattribute
    {
        [MarshalAs(UnmanagedType.I4)]
        public int cbStruct;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pwszReferenceTag;

        [MarshalAs(UnmanagedType.I4)]
        public int dwAttrTypeAndAction;

        [MarshalAs(UnmanagedType.I4)]
        public int cbValue;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pbValue;

        [MarshalAs(UnmanagedType.I4)]
        public int dwReserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Cryptcatmember
    {
        [MarshalAs(UnmanagedType.I4)]
        public int cbStruct;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pwszReferenceTag;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pwszFileName;

        /// <summary>
        /// Marshalled as Struct, the Guid is copied inline as 16 bytes rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public Guid gSubjectType;

        [MarshalAs(UnmanagedType.I4)]
        public int fdwMemberFlags;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr pIndirectData;

        [MarshalAs(UnmanagedType.I4)]
        public int dwCertVersion;

        [MarshalAs(UnmanagedType.I4)]
        public int dwReserved;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr hReserved;

        [MarshalAs(UnmanagedType.Struct)]
        public CryptAttrBlob sEncodedIndirectData;

        [MarshalAs(UnmanagedType.Struct)]
        public CryptAttrBlob sEncodedMemberInfo;
    }

    /// <summary>
    /// Nested structs are stored inline, so in a 64-bit process the size is 24 + 24 + 16 = 64
    /// bytes, and 12 + 12 + 8 = 32 in a 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SipIndirectData
    {
        public CryptAttributeTypeValue Data;

        public CryptAlgorithmIdentifier DigestAlgorithm;

        public CryptHashBlob Digest;
    }
}
