using System;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Below are the classes to make unit testing in update manager code dependant on registry to atleast analyse the flow of the code
    /// Do not change these files unless required
    /// </summary>
    public interface IRegistryManager { IRegKey OpenLocalMachineKey(string name, bool writable); }
    /// <summary>
    /// Wraps a registry key so that code reading the registry can run against a test double;
    /// release it through Dispose.
    /// </summary>
    public interface IRegKey : IDisposable
    {
        /// <summary>
        /// Opens read-only unless writable is passed as true.
        /// </summary>
        IRegKey OpenSubKey(string name, bool writable = false);
        string[] GetSubKeyNames();
        string[] GetValueNames();
        Object GetValue(string name);
        int SubKeyCount { get; }
        int ValueCount { get; }
    }
}
