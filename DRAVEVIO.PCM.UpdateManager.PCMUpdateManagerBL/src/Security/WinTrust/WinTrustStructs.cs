/*
 * Managed mirrors of the WinTrust enums and structs that WinVerifyTrust reads. A caller fills a
 * WinTrustFileInfo and points WinTrustData.FileInfoPtr at an unmanaged copy of it. It then calls
 * WinVerifyTrust with StateAction Verify and calls again with Close.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Security.WinTrust
{
    /// <summary>
    /// Structures to hold the WinTrust memory block.
    /// </summary>
    internal enum WinTrustDataChoice : uint
    {
        /// <summary>
        /// UnionChoice File makes WinVerifyTrust read FileInfoPtr as a WinTrustFileInfo; the type
        /// at that pointer follows this choice.
        /// </summary>
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Certificate = 5,
    }

    internal enum WinTrustDataUIChoice : uint { All = 1, None = 2, NoBad = 3, NoGood = 4 };

    internal enum WinTrustDataRevocationChecks : uint { None = 0, WholeChain = 1 };

    /// <summary>
    /// Bits combine; SignatureVerifier passes RevocationCheckNone alone, matching RevocationChecks
    /// None.
    /// </summary>
    [Flags]
    internal enum WinTrustDataProvFlags : uint
    {
        UseIe4TrustFlag = 0x00000001,
        NoIe4ChainFlag = 0x00000002,
        NoPolicyUsageFlag = 0x00000004,
        RevocationCheckNone = 0x00000010,
        RevocationCheckEndCert = 0x00000020,
        RevocationCheckChain = 0x00000040,
        RevocationCheckChainExcludeRoot = 0x00000080,
        SaferFlag = 0x00000100,
        HashOnlyFlag = 0x00000200,
        UseDefaultOsverCheck = 0x00000400,
        LifetimeSigningFlag = 0x00000800,
        CacheOnlyUrlRetrieval = 0x00001000,
        DisableMD2andMD4 = 0x00002000
    }

    internal enum WinTrustDataUIContext : uint { Execute = 0, Install = 1 };

    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0,
        Verify = 1,
        Close = 2,
        AutoCache = 3,
        AutoCacheFlush = 4
    }

    /// <summary>
    /// Backed by uint so HRESULTs with the high bit set fit; codes not listed still come back as
    /// raw values of this type.
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0,
        ProviderUnknown = 0x800B0001,
        ActionUnknown = 0x800B0002,
        SubjectFormUnknown = 0x800B0003,
        SubjectNotTrusted = 0x800B0004,

        FileNotSigned = 0x800B0100,
        SubjectExplicitlyDistrusted = 0x800B0111,
        SignatureOrFileCorrupt = 0x80096010,
        SubjectCertExpired = 0x800B0101,
        SubjectCertificateRevoked = 0x800B010C,
        UntrustedRoot = 0x800B0109
    }

    /// <summary>
    /// WINTRUST_FILE_INFO: the file WinVerifyTrust checks. FilePath points to a UTF-16 string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WinTrustFileInfo
    {
        /// <summary>
        /// Must hold Marshal.SizeOf of this struct, which differs between 32- and 64-bit processes
        /// because of the IntPtr fields.
        /// </summary>
        public uint StructSize;
        public IntPtr FilePath;
        public IntPtr FileHandle;
        public IntPtr KnownSubject;
    }

    /// <summary>
    /// WINTRUST_DATA: what WinVerifyTrust checks and how. With StateAction Verify, StateData holds
    /// the result until a call with Close.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WinTrustData
    {
        /// <summary>
        /// Sequential layout makes field order and widths set the native offsets, so reordering or
        /// retyping a field shifts every later one.
        /// </summary>
        public uint StructSize;
        public IntPtr PolicyCallbackData;
        public IntPtr SIPClientData;
        public WinTrustDataUIChoice UIChoice;
        public WinTrustDataRevocationChecks RevocationChecks;
        public WinTrustDataChoice UnionChoice;
        public IntPtr FileInfoPtr;
        public WinTrustDataStateAction StateAction;
        /// <summary>
        /// Filled by the Verify call; it must go back in a Close call to release the verification
        /// state.
        /// </summary>
        public IntPtr StateData;
        public IntPtr URLReference;
        public WinTrustDataProvFlags ProvFlags;
        public WinTrustDataUIContext UIContext;
    }
}
