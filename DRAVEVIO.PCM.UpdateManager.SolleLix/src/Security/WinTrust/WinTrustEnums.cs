/*
 * Gives each trust-check setting a fixed uint value, so the numbers stay put if members are
 * reordered; being internal, only this assembly can use them.
 */
namespace Security.WinTrust
{
    internal enum WinTrustDataChoice : uint
    {
        File = 0x00000001,
        Catalog = 0x00000002,
        Blob = 0x00000003,
        Signer = 0x00000004,
        Certificate = 0x00000005
    }

    internal enum WinTrustDataRevocationChecks : uint
    {
        None = 0x00000000,
        WholeChain = 0x00000001
    }

    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0x00000000,
        Verify = 0x00000001,
        Close = 0x00000002,
        AutoCache = 0x00000003,
        AutoCacheFlush = 0x00000004
    }

    /// <summary>
    /// Numbering starts at 1, so default(WinTrustDataUIChoice) is 0 and matches no member; the same
    /// holds for WinTrustDataChoice.
    /// </summary>
    internal enum WinTrustDataUIChoice : uint
    {
        All = 1,
        None = 2,
        NoBad = 3,
        NoGood = 4
    }

    internal enum WinTrustDataUIContext : uint
    {
        Execute = 0,
        Install = 1
    }
}
