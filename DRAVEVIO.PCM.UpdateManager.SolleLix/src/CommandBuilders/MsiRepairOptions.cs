/*
 * Ten repair choices numbered 0 to 9; without a Flags attribute, several choices need a
 * collection, not a bitwise OR.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MsiRepairOptions
    {
        FileMissing,
        OlderVersionInstalled,
        EqualOlderVersionInstalled,
        DifferentVersionInstalled,
        Checksum,
        ForceAll,
        ForceUserRegistery,
        ForceComputerRegistery,
        ShortCut,
        RunSource
    }
}
