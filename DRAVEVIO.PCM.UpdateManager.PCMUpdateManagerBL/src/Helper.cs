/*
 * Static helpers for the update manager that read the local machine registry and XML files to
 * decide whether a connectivity package may be installed, and that map and resolve installed
 * package versions. CheckForOldVersions takes the tool's registry key (its Common and Path
 * values), applies fixed name and version rules, then scans bin/ConnPack.xml and bin/Config.xml
 * under that path. The registry readers each walk Definitions.connPacksRegistryKeyPaths in order,
 * and GetSeparateConnpackActualVersion combines the per-version name and product code lookups. The
 * remaining methods are independent checks: internet reachability, browser version, language
 * selection, running processes, the offline folder and download and validation of the update
 * server catalog. No state is kept between calls, and every registry key is opened read-only.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    #region Helper Class
    /// <summary>
    /// Holds only static methods and constants, so it is used without creating an instance.
    /// </summary>
    public class Helper
    {
        // Default IED/Connpack Directory Removal:
        private const string _tempConnPackXmlPath = @"bin/ConnPack.xml";
        /// <summary>
        /// Like the ConnPack.xml path above, this is resolved against the Path value of the tool's
        /// registry key; it names the Config.xml read in the second scan of CheckForOldVersions.
        /// </summary>
        private const string _tempConfigXmlPath = @"bin/Config.xml";
        private const string _defineTypesXmlPath = @"ObjectTypes.xml";
        private const string _productName = @"ProductName";
        private const string _productVersion = @"ProductVersion";
        private const string _productCode = @"ProductCode";
        private const string _common = @"Common";

        /// <summary>
        /// Returns false to refuse the package and true to let it go ahead. Fixed rules on the
        /// tool's Common version can decide first; otherwise a matching or in-range defaultIED
        /// entry in ConnPack.xml clears the result, and then, if Config.xml leads to an installed
        /// package's own Config.xml, that file's answer is returned instead. With no registry key
        /// for the tool the result is true.
        /// </summary>
        public static bool CheckForOldVersions(string toolname, string conpackname, string conpackversion)
        {
            // Checking Tool version & ConnPack versions

            // Check whether the new Tool and ConnPack is de same or not
            string[] TempConpackversion = { "" };
            float NewConpackversion = 0;
            string[] tempStr = { "" };
            char[] conpackVersion = { ' ' };
            float OldConpackVersion = 0;
            string[] mainTempStr = { "" };
            float OldConpackVersion2 = 0;
            // Check whether the old Tool is available in the system or not
            RegistryKey rk = null;

            bool versionFound = true;
            string oldToolVersion = string.Empty;
            // Opened read-only in the native registry view; rk stays null when the tool has no
            // key, which leaves oldToolVersion empty and skips both XML scans below.
            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE", false).OpenSubKey(toolname, false);
            if (rk != null)
            {
                // The Common value holds the installed tool version; a missing value gives an
                // empty string.
                oldToolVersion = rk.GetValue("Common", "").ToString();
            }

            if (oldToolVersion == "1.0.0.0")
            {
                // Contains is a case-sensitive substring test, so longer names that include one of
                // these also qualify.
                if (conpackname.Contains("CNT650ConnPack") || conpackname.Contains("RET650ConnPack")
                    || conpackname.Contains("REC650ConnPack") || conpackname.Contains("REF630ConnPack"))
                {
                    if (conpackversion != "1.3-Release")
                    {
                        return false;
                    }
                }
            }

            // In the field, we are facing an issue with unsupported display message on Update Manager UI.
            // Whenever, P&P validation is successful, then we wanted to skip this validation.
            //  We have decided to update _common with string "_v650.670.20200624".
            //  Status : Technically different version value is not possible. Since Updator team and KCA establishment team is same.

            if ((toolname.ToUpper(CultureInfo.InvariantCulture).Equals("IED_CONNECTIVITY_PACKAGE")))
            {
                // The tool name is compared ignoring case, but the Common prefix and the package
                // names and version below are exact, case-sensitive matches. Once the prefix
                // matches, this block decides the result: only the two named packages at version
                // _v650.670. pass, and every other package is refused.
                if (oldToolVersion.StartsWith("_v650.670.") == true)
                {
                    if ((conpackname.Equals("OMS_ConnPack") && conpackversion.Equals("_v650.670.")) ||
                        (conpackname.Equals("OMS_SharedConnPack") && conpackversion.Equals("_v650.670.")))
                    {
                        return true;
                    }
                    return false;
                }
            }

            if (toolname.ToUpper(CultureInfo.InvariantCulture).Equals("Update_Tool".ToUpper(CultureInfo.InvariantCulture)))
            {
                // Same rule as the block above, but the installed Update_Tool must carry this full
                // Common value, not just its prefix.
                if (oldToolVersion.Equals("_v650.670.20200624"))
                {
                    if ((conpackname.Equals("OMS_ConnPack") && conpackversion.Equals("_v650.670.")) ||
                        (conpackname.Equals("OMS_SharedConnPack") && conpackversion.Equals("_v650.670.")))
                    {
                        return true;
                    }
                    return false;
                }
            }

            if (conpackname.ToUpper(CultureInfo.InvariantCulture).Equals("OMS_ConnPack"))
            {
                if (conpackversion.Equals("_v650.670."))
                {
                    if ((toolname.Equals("Update_Tool".ToUpper(CultureInfo.InvariantCulture)) &&
                       oldToolVersion.Equals("_v650.670.20200624")) ||
                       (toolname.ToUpper(CultureInfo.InvariantCulture).Equals("IED_CONNECTIVITY_PACKAGE") &&
                       oldToolVersion.StartsWith("_v650.670.")))
                    {
                        return true;
                    }
                    return false;
                }
            }

            if (conpackname.ToUpper(CultureInfo.InvariantCulture).Equals("OMS_SharedConnPack"))
            {
                if (conpackversion.Equals("_v650.670."))
                {
                    if ((toolname.Equals("Update_Tool".ToUpper(CultureInfo.InvariantCulture)) &&
                       oldToolVersion.Equals("_v650.670.20200624")) ||
                       (toolname.ToUpper(CultureInfo.InvariantCulture).Equals("IED_CONNECTIVITY_PACKAGE") &&
                       oldToolVersion.StartsWith("_v650.670.")))
                    {
                        return true;
                    }
                    return false;
                }
            }

            // Each defaultIED element with both conpackname and conpackversion attributes is
            // checked, and elements lacking either are skipped. The first element that refuses the
            // package stops the scan.
            if (rk != null)
            {
                if (File.Exists(Path.Combine(rk.GetValue("Path", "").ToString(), _tempConnPackXmlPath)))
                {
                    XmlDocument tempConnPackXml = new XmlDocument();
                    try
                    {
                        tempConnPackXml.Load(Path.Combine(rk.GetValue("Path", "").ToString(), _tempConnPackXmlPath));
                        foreach (XmlNode conpacknode in tempConnPackXml.GetElementsByTagName("defaultIED"))
                        {
                            if (conpacknode.Attributes != null)
                            {
                                if (conpacknode.Attributes["conpackname"] != null)
                                {
                                    if (conpacknode.Attributes["conpackversion"] != null)
                                    {
                                        // Name and version equal when case is ignored means this
                                        // exact package is already listed.
                                        if ((string.Compare(conpacknode.Attributes["conpackname"].Value, conpackname, true, CultureInfo.InvariantCulture) == 0) && (string.Compare(conpacknode.Attributes["conpackversion"].Value, conpackversion, true, CultureInfo.InvariantCulture) == 0))
                                        {
                                            // Conpack is already installed in the system. Return false to the caller functiion.
                                            versionFound = false;
                                            break;
                                        }

                                        try
                                        {
                                            char ZeroCharDivisor = '0';
                                            // Converting Conpack verson number to single value
                                            TempConpackversion = conpackversion.Split('.');
                                            // Integer division yields zero here, so the minor part
                                            // adds nothing when it is not zero; e.g. "2.1" gives 2 +
                                            // 1/'0'. The character '0' converts to 48, so this is not
                                            // a division by zero. With a minor part of 0 the sum is 2
                                            // + 0/48 = 2. A version without a dot throws
                                            // IndexOutOfRange, and a minor part that isn't numeric
                                            // throws FormatException; the catch below skips this
                                            // node and the scan continues.
                                            NewConpackversion = float.Parse(TempConpackversion[0]) + (float.Parse(TempConpackversion[1]) / ZeroCharDivisor);

                                            // The stored version may be a range written low-high,
                                            // such as 1.3-2.1: the part before the first hyphen is
                                            // the low bound and the part after it, if any, the
                                            // high bound. A value with no hyphen gives a single
                                            // part.
                                            tempStr = conpacknode.Attributes["conpackversion"].Value.Split('-');
                                            conpackVersion = tempStr[0].ToCharArray();

                                            // A stored version that starts with a hyphen leaves an
                                            // empty low bound, which for the same package name
                                            // refuses the package. This is reached only after the
                                            // new version has parsed without error.
                                            if ((String.Compare(conpacknode.Attributes["conpackname"].Value, conpackname, true, CultureInfo.InvariantCulture) == 0))
                                            {
                                                if ((conpackVersion.Length == 0))
                                                {
                                                    versionFound = false;
                                                    break;
                                                }
                                            }

                                            if ((conpackVersion.Length != 0))
                                            {
                                                // Converting Older conpack version to single value
                                                string[] oldVersionParts = tempStr[0].Split('.');
                                                // Same conversion as for the new version: float
                                                // division by the character '0', which is 48 as a
                                                // number, so 1.3 gives 1 + 3/48 = 1.0625 and 2.1
                                                // gives 2 + 1/48, about 2.0208. Minor parts below 48
                                                // keep their order, so comparisons follow major and
                                                // then minor.
                                                OldConpackVersion = float.Parse(oldVersionParts[0]) + (float.Parse(oldVersionParts[1]) / ZeroCharDivisor);

                                                // Only a stored range can refuse a version that
                                                // differs in text; a single stored version refuses
                                                // only through the exact match above. A high part
                                                // that is not major.minor, such as Release, throws
                                                // and the node is skipped.
                                                if ((tempStr.Length > 1))
                                                {
                                                    mainTempStr = tempStr[1].Split('.');
                                                    OldConpackVersion2 = float.Parse(mainTempStr[0]) + (float.Parse(mainTempStr[1]) / ZeroCharDivisor);

                                                    // The new version and both bounds are parsed before
                                                    // this name test, so a malformed version on another
                                                    // package's node still throws; the empty catch below
                                                    // only skips that node.
                                                    if (String.Compare(conpacknode.Attributes["conpackname"].Value, conpackname, true, CultureInfo.InvariantCulture) == 0)
                                                    {
                                                        // Worked case: stored 1.3-2.1 gives bounds 1.0625
                                                        // and about 2.0208; a new 1.6 gives 1.125, which
                                                        // lies strictly between them, so the package is
                                                        // refused, as it is at either bound. A new 2.2,
                                                        // about 2.0417, passes.
                                                        if ((NewConpackversion == OldConpackVersion2) || (NewConpackversion == OldConpackVersion))
                                                        {
                                                            versionFound = false;
                                                            break;
                                                        }
                                                        else if ((NewConpackversion < OldConpackVersion2) && (NewConpackversion > OldConpackVersion))
                                                        {
                                                            // If newer version lies within the installed version range then return false.
                                                            versionFound = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    tempConnPackXml = null;
                }
            }

            // Check in configuration file for the new tool
            if (rk != null)
            {
                // Runs even when the ConnPack.xml scan has already cleared versionFound; a result
                // returned from this block replaces it.
                if (File.Exists(Path.Combine(rk.GetValue("Path", "").ToString(), _tempConfigXmlPath)))
                {
                    XmlDocument tempConfigXml = new XmlDocument();
                    bool isOlder = false;
                    // Compare the value within the configuration file
                    try
                    {
                        tempConfigXml.Load(Path.Combine(rk.GetValue("Path", "").ToString(), _tempConfigXmlPath));
                        // Each application element must carry integer majorversion and
                        // minorversion attributes; a missing or non-numeric one throws into the
                        // outer empty catch, which ends this scan and leaves versionFound as it
                        // was.
                        foreach (XmlNode conpacknode in tempConfigXml.GetElementsByTagName("application"))
                        {
                            int conPackMajorVersion = int.Parse(conpacknode.Attributes["majorversion"].Value);
                            int conPackMinorVersion = int.Parse(conpacknode.Attributes["minorversion"].Value);
                            // Version compares major first, then minor, so 2.10 is newer than 2.9.
                            Version newConPackVersion = new Version(conPackMajorVersion, conPackMinorVersion);
                            RegistryKey productKey = null;

                            #region Support for Separate connpacks in W10 64-bit machines
                            // Looks for the package's name and version subkeys under each known
                            // connpack registry path and keeps the first path where the version
                            // subkey exists.
                            foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
                            {
                                RegistryKey connPackKey = Registry.LocalMachine.OpenSubKey(Path.Combine(connPacksRegistryKeyPath, conpackname), false);
                                if (connPackKey != null)
                                {
                                    if (connPackKey.OpenSubKey(conpackversion, false) != null)
                                    {
                                        productKey = connPackKey.OpenSubKey(conpackversion, false);
                                        break;
                                    }
                                }
                            }
                            #endregion
                            XmlDocument conpackConfig = new XmlDocument();

                            // W10 migration check
                            if (productKey != null)
                            {
                                // Only a registered package whose InstallerPath folder holds a
                                // Config.xml gets here; the method then returns from inside this
                                // block, so later application elements are never examined.
                                if (File.Exists(Path.Combine(productKey.GetValue("InstallerPath", "").ToString(), "Config.xml")))
                                {
                                    XmlNodeList keyElements = null;
                                    isOlder = false;
                                    conpackConfig.Load(Path.Combine(productKey.GetValue("InstallerPath", "").ToString(), "Config.xml"));
                                    // Entries with this element name each list a major and minor
                                    // version, and optionally a keyLocation.
                                    keyElements = conpackConfig.GetElementsByTagName("CRYPT_Verify_SIPDispatch");

                                    // Highest qualifying entry seen so far; because it starts at
                                    // 0.0, an entry of exactly 0.0 never counts.
                                    Version existingConPackVersion = new Version(0, 0);

                                    foreach (XmlNode innerKey in keyElements)
                                    {
                                        int existMajorVersion = int.Parse(innerKey.Attributes["majorversion"].Value);
                                        int existMinorVersion = int.Parse(innerKey.Attributes["minorversion"].Value);
                                        Version innerKeyVersion = new Version(existMajorVersion, existMinorVersion);

                                        bool isStandardKeyLocation = true;

                                        var keyLocationAttribute = innerKey.Attributes["keyLocation"];
                                        string keyLocation = keyLocationAttribute?.Value;

                                        // Compared ignoring case; a missing keyLocation compares
                                        // as null, which differs, so that entry counts as
                                        // standard.
                                        if (String.Compare(keyLocation, "standaloneGPGPrivateKey", true, CultureInfo.InvariantCulture) == 0)
                                        {
                                            isStandardKeyLocation = false;
                                        }

                                        // An exact match ends the scan and sets the answer from
                                        // that entry alone: true at the standard location, false
                                        // otherwise, overriding any earlier entry.
                                        if (innerKeyVersion == newConPackVersion)
                                        {
                                            isOlder = isStandardKeyLocation;
                                            break;
                                        }

                                        if (isStandardKeyLocation)
                                        {
                                            // Only standard entries no newer than the application
                                            // version count, and any one of them above 0.0 makes
                                            // the answer true. Example: application 2.1 with
                                            // entries 1.0 and 3.0 returns true through 1.0, while
                                            // a single entry of 3.0 returns false.
                                            if (!(innerKeyVersion > newConPackVersion))
                                            {
                                                if (innerKeyVersion > existingConPackVersion)
                                                {
                                                    existingConPackVersion = innerKeyVersion;
                                                    isOlder = isStandardKeyLocation;
                                                }
                                            }
                                        }
                                    }
                                    // False when no entry qualifies or the file lists none.
                                    return isOlder;
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
            }

            // True unless the ConnPack.xml scan refused the package, which includes the case where
            // the tool has no registry key.
            return versionFound;
        }

        /// <summary>
        /// Builds one table of two mappings, each from a configuration ID or version string to its
        /// registry folder name, keyed by the registry entry it was read from. Any exception
        /// returns whatever has been added so far.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Get650670RegEntryMappings()
        {
            Dictionary<string, Dictionary<string, string>> regEntryMappings = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                Dictionary<string, string> pnpKCAMappings = new Dictionary<string, string>();
                Dictionary<string, string> connpackKCAMappings = new Dictionary<string, string>();
                pnpKCAMappings = getMappingsForRegEntry("ProtectionandControl_IED_Library");
                connpackKCAMappings = getMappingsForRegEntry("ConnPack_IED_Library");
                // The entry is left out only when its own mapping contains a key equal to the
                // entry name.
                if (!pnpKCAMappings.ContainsKey("ProtectionandControl_IED_Library"))
                {
                    regEntryMappings.Add("ProtectionandControl_IED_Library", pnpKCAMappings);
                }
                if (!pnpKCAMappings.ContainsKey("ConnPack_IED_Library"))
                {
                    regEntryMappings.Add("ConnPack_IED_Library", connpackKCAMappings);
                }
            }
            catch
            { }

            return regEntryMappings;
        }

        /// <summary>
        /// Resolves the registry folder name for connPack: a version subkey matches when its
        /// display-based name equals connPack.Version or its RuntimeProductCode equals the
        /// package's MSI ID. Falls back to connPack.Version when nothing matches.
        /// </summary>
        public static string GetSeparateConnpackActualVersion(string connpackRegEntryName, IEDConnPack connPack)
        {
            string separateActualVersion;
            Guid actualMsiPackageId;
            string actualVersionName = connPack.Version;
            try
            {
                foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey connPackRegKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connpackRegEntryName, false);
                    if (connPackRegKey != null)
                    {
                        string[] connPackVersionArray = connPackRegKey.GetSubKeyNames();
                        for (int i = 0; i < connPackVersionArray.Length; i++)
                        {
                            string conpackVersion = connPackVersionArray[i];
                            // Both lookups search every registry path again, so the name and
                            // product code come from the first path holding this version with
                            // those values, which need not be the path being walked.
                            separateActualVersion = GetActualVersionNameForSeparateIEDs(connpackRegEntryName, conpackVersion);
                            actualMsiPackageId = GetActualProductCodeForSeparateIEDs(connpackRegEntryName, conpackVersion);

                            if (connPack.Version != separateActualVersion)
                            {
                                if (!(connPack.ConnPack.MsiPackageID == actualMsiPackageId))
                                {
                                    continue;
                                }
                            }
                            actualVersionName = conpackVersion;
                            // This break leaves only the subkey loop, so a match under a later
                            // registry path replaces one found under an earlier path.
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            // An exception, such as a product code that is not a valid GUID, ends the search and
            // returns the latest match, or connPack.Version if there is none.
            return actualVersionName;
        }

        /// <summary>
        /// Reads RuntimeProductCode from the first registry path whose entry has this version
        /// subkey with that value; with none found the default Guid is returned. A value not in
        /// GUID format throws to the caller, since nothing here catches it.
        /// </summary>
        public static Guid GetActualProductCodeForSeparateIEDs(string connPackRegName, string connPackVersion)
        {
            Guid productCode = new Guid();
            foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
            {
                RegistryKey connPackRegKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connPackRegName, false);
                if (connPackRegKey != null)
                {
                    string[] connpackVersions = connPackRegKey.GetSubKeyNames();
                    if (connpackVersions != null)
                    {
                        RegistryKey connPackFolderKey = connPackRegKey.OpenSubKey(connPackVersion, false);
                        if (connPackFolderKey != null)
                        {
                            object productCodeValue = connPackFolderKey.GetValue(@"RuntimeProductCode");
                            if (productCodeValue != null)
                            {
                                productCode = new Guid(productCodeValue.ToString());
                                break;
                            }
                        }
                    }
                }
            }
            return productCode;
        }

        /// <summary>
        /// Returns DisplayName in full when present, otherwise the last whitespace-separated word
        /// of DisplayVersion, from the first registry path that has either; an empty string when
        /// none does.
        /// </summary>
        public static string GetActualVersionNameForSeparateIEDs(string connPackRegName, string connPackVersion)
        {
            object actName = null;
            object ver = null;
            string connpackversion = string.Empty;
            foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
            {
                RegistryKey connPackRegKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connPackRegName, false);
                if (connPackRegKey != null)
                {
                    var versionsArray = connPackRegKey.GetSubKeyNames();
                    // Contains uses case-sensitive string equality, so a version whose case
                    // differs from the registry subkey name is not found.
                    if (versionsArray != null && versionsArray.Contains(connPackVersion))
                    {
                        RegistryKey productKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connPackRegName + @"\" + connPackVersion, false);
                        if (productKey != null)
                        {
                            actName = productKey.GetValue("DisplayName", null);
                            ver = productKey.GetValue("DisplayVersion", null);
                            if (actName != null)
                            {
                                connpackversion = actName.ToString();
                                break;
                            }
                            else if (ver != null)
                            {
                                // Split() with no arguments splits on white space: "Release 2.1"
                                // gives 2.1, and a value ending in a space gives an empty string.
                                connpackversion = ver.ToString().Split().Last();
                                break;
                            }
                        }
                    }

                }
            }

            return connpackversion;
        }

        /// <summary>
        /// Maps each version folder under regEntryName to a key: its ConfigurationID value when
        /// set, otherwise the last word of its DisplayName. The first folder to claim a key keeps
        /// it across all registry paths, and an exception returns the partial map.
        /// </summary>
        private static Dictionary<string, string> getMappingsForRegEntry(string regEntryName)
        {
            Dictionary<string, string> mappings = new Dictionary<string, string>();
            try
            {
                foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey ied_libraryKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + regEntryName, false);
                    if (ied_libraryKey != null)
                    {
                        string[] IED_FolderArray = ied_libraryKey.GetSubKeyNames();
                        if (IED_FolderArray != null)
                        {
                            for (int j = 0; j < IED_FolderArray.Length; j++)
                            {
                                string folderName = IED_FolderArray[j];
                                RegistryKey IED_FolderKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + regEntryName + @"\" + folderName, false);
                                if (IED_FolderKey != null)
                                {
                                    object configurationId = IED_FolderKey.GetValue("ConfigurationID");
                                    if (configurationId != null)
                                    {
                                        if (!mappings.ContainsKey(configurationId.ToString()))
                                        {
                                            mappings.Add(configurationId.ToString(), folderName);
                                        }
                                    }
                                    else
                                    {
                                        object displayNameValue = IED_FolderKey.GetValue("DisplayName");
                                        if (displayNameValue != null)
                                        {
                                            // For example, a DisplayName of "REF630 2.1" yields
                                            // the key 2.1; an empty DisplayName yields an empty
                                            // word, which is skipped.
                                            string[] displayNames = displayNameValue.ToString().Split();
                                            string ied_Version = displayNames[displayNames.Length - 1];
                                            if (!string.IsNullOrEmpty(ied_Version))
                                            {
                                                if (!mappings.ContainsKey(ied_Version))
                                                {
                                                    mappings.Add(ied_Version, folderName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return mappings;
        }

        /// <summary>
        /// Maps display names to registry folder names for one connpack entry. Folders without a
        /// DisplayName, or whose DisplayName equals the folder name case-sensitively, are left out,
        /// and the first folder keeps a duplicated display name.
        /// </summary>
        public static Dictionary<string,string> GetConnpackMappings(string connpackRegEntryName)
        {
            Dictionary<string, string> displayNameToFolder = new Dictionary<string, string>();
            try
            {
                foreach (string connPacksRegistryKeyPath in Definitions.connPacksRegistryKeyPaths)
                {
                    RegistryKey ied_connpackKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connpackRegEntryName, false);
                    if (ied_connpackKey != null)
                    {
                        string[] IED_connpackArray = ied_connpackKey.GetSubKeyNames();
                        if (IED_connpackArray != null)
                        {
                            for (int j = 0; j < IED_connpackArray.Length; j++)
                            {
                                string folderName = IED_connpackArray[j];
                                RegistryKey IED_connpackKey = Registry.LocalMachine.OpenSubKey(connPacksRegistryKeyPath + @"\" + connpackRegEntryName + @"\" + folderName, false);
                                if (IED_connpackKey != null)
                                {
                                    object displayNameValue = IED_connpackKey.GetValue("DisplayName");
                                    if (displayNameValue != null)
                                    {
                                        if (displayNameValue.ToString() != folderName)
                                        {
                                            if (!displayNameToFolder.ContainsKey(displayNameValue.ToString()))
                                            {
                                                displayNameToFolder.Add(displayNameValue.ToString(), folderName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return displayNameToFolder;
        }

        /// <summary>
        /// Any failure of the blocking download, whether a network, name lookup or HTTP error,
        /// counts as not connected.
        /// </summary>
        public static NewtworkStatus GetInternetConnectionStatus()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadString("http://google.com");
                    return NewtworkStatus.Connected;
                }
            }
            catch
            {
                return NewtworkStatus.NotConnected;
            }
        }
        /// <summary>
        /// Same probe as GetInternetConnectionStatus, reported as a bool.
        /// </summary>
        public static bool CheckInternetConnectionAccess()
        {
            bool isConnected = false;
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadString("http://google.com");
                    isConnected = true;
                    return isConnected;
                }
            }
            catch
            {
                return isConnected;
            }
        }

        /// <summary>
        /// WebBrowser reports the version of the installed Internet Explorer engine; creating the
        /// control needs an STA thread.
        /// </summary>
        public static bool IsIEVersionSupported()
        {
            using (WebBrowser wb = new WebBrowser())
            {
                return wb.Version.Major >= 11;
            }
        }

        /// <summary>
        /// Without an add-on name the text is built from version; for example, version 2.1 with
        /// language DE gives "2.1 - IED - Touch Package (Load [DE])". With a name, that name is
        /// shown, followed on a new line by the load hint when a language is set.
        /// </summary>
        public static string GetDisplayTextForLanguageAddOn(string version, IEDVersionLanguages languageAddOn)
        {
            if (string.IsNullOrEmpty(languageAddOn.LanguageAddOn.Name))
            {
                if (!string.IsNullOrEmpty(languageAddOn.Language))
                {
                    return string.Format("{0} - IED - Touch Package (Load [{1}])", version, languageAddOn.Language);
                }
                else
                {
                    return string.Format("{0} - IED - Touch Package", version);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(languageAddOn.Language))
                {
                    return string.Format("{0}\n(Load [{1}])", languageAddOn.LanguageAddOn.Name, languageAddOn.Language);
                }
                else
                {
                    return languageAddOn.LanguageAddOn.Name;
                }
            }
        }

        /// <summary>
        /// A null or empty language maps to the folder Language_IND.
        /// </summary>
        public static string GetDirectoryNameForAddOn(string language)
        {
            if (!string.IsNullOrEmpty(language))
            {
                return language;
            }
            else
            {
                return "Language_IND";
            }
        }

        /// <summary>
        /// A package tied to one language counts as selected only if that language is selected;
        /// otherwise any overlap between the selection and its supported languages counts. Matching
        /// is case-sensitive.
        /// </summary>
        public static bool CheckIfIEDVersionLanguageIsSelected(IEnumerable<string> selectedLanguages, IEDVersionLanguages languageAddOn)
        {
            if (!string.IsNullOrEmpty(languageAddOn.Language))
            {
                return selectedLanguages.Contains(languageAddOn.Language);
            }
            else
            {
                return selectedLanguages.Intersect(languageAddOn.SupportedLanguages).Any();
            }
        }
        /// <summary>
        /// Same rule as the add-on check, applied to a document.
        /// </summary>
        public static bool CheckIfDocumentationLanguageIsSelected(IEnumerable<string> selectedLanguages, IEDDocumentation document)
        {
            if (!string.IsNullOrEmpty(document.Language))
            {
                return selectedLanguages.Contains(document.Language);
            }
            else
            {
                return selectedLanguages.Intersect(document.SupportedLanguages).Any();
            }
        }

        /// <summary>
        /// Same rule as the add-on check, applied to a pre-configuration.
        /// </summary>
        public static bool CheckIfPreConfigLanguageIsSelected(IEnumerable<string> selectedLanguages, IEDPreConfiguration preConfig)
        {
            if (!string.IsNullOrEmpty(preConfig.Language))
            {
                return selectedLanguages.Contains(preConfig.Language);
            }
            else
            {
                return selectedLanguages.Intersect(preConfig.SupportedLanguages).Any();
            }
        }

        /// <summary>
        /// This is a substring match, so "app" also matches "myapp2". A process that exits after it
        /// was listed has no name any more and is skipped.
        /// </summary>
        public static bool IsProcessOpen(string processName)
        {
            //here we're going to get a list of all running processes on
            //the computer
            Process[] Processes = Process.GetProcesses();
            for (int i = 0; i < Processes.Length; i++)
                //now we're going to see if any of the running processes
                //contains the name provided
                try
                {
                    // ProcessName has no file extension and Contains is case-sensitive, so a
                    // search for notepad.exe finds nothing.
                    if (Processes[i].ProcessName.Contains(processName))
                    {
                        //if the process is found to be running then we
                        //return a true
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                }
            //otherwise we return a false
            return false;
        }

        /// <summary>
        /// The appSettings value is the fallback. A DRAVEVIO registry Path whose bin folder exists
        /// takes precedence, and the 32-bit registry view is tried when the native view lacks the
        /// key.
        /// </summary>
        public static string GetOfflineDirectoryPath()
        {
            // Null when appSettings has no OfflineDirectoryPath and no registry path qualifies.
            string offlineDirPath = System.Configuration.ConfigurationManager.AppSettings.Get("OfflineDirectoryPath");
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DRAVEVIO", false);
            if (rk == null)
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\DRAVEVIO", false);
            }

            if (rk != null)
            {
                object defaultOfflineDirPath = rk.GetValue("Path");
                if (defaultOfflineDirPath != null)
                {
                    string path = Path.Combine(defaultOfflineDirPath.ToString(), @"bin");
                    if (Directory.Exists(path))
                    {
                        offlineDirPath = path;
                    }
                }
            }
            return offlineDirPath;
        }

        /// <summary>
        /// Downloads UpdateServer.catalog from the server into a temporary file and returns whether
        /// CryptCatalogInfo reports it valid. Download errors propagate to the caller, and the
        /// temporary file is deleted either way.
        /// </summary>
        public static bool ValidateUpdateServerCatalog(string updateServerAddress, ProxySettings proxySettings, string proxyAddress)
        {
            // A temporary file of its own: under one fixed name, two processes checking at once
            // overwrite and delete each other's copy.
            string tempCatalogFile = Path.GetTempFileName();
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    // Manual uses proxyAddress and Automatic uses the system default proxy; any
                    // other setting leaves the WebClient's own proxy unchanged.
                    if (proxySettings == ProxySettings.ManualProxyConfiguration)
                    {
                        WebProxy webProxy = new WebProxy(proxyAddress);
                        webClient.Proxy = webProxy;
                    }
                    if (proxySettings == ProxySettings.Automatic)
                    {
                        webClient.Proxy = System.Net.WebRequest.DefaultWebProxy;
                    }
                    // The catalog name is appended after a slash, so an address ending in a slash
                    // yields a double slash in the URL.
                    webClient.DownloadFile(updateServerAddress + "/UpdateServer.catalog", tempCatalogFile);
                }
                if (File.Exists(tempCatalogFile))
                {
                    CryptCatalogInfo catalogInfo = new CryptCatalogInfo(tempCatalogFile);
                    return catalogInfo.IsCatalogValid;
                }

            }
            finally
            {
                // Runs after the return value has been computed, so the catalog is read before it
                // is deleted.
                File.Delete(tempCatalogFile);
            }

            return false;
        }
    }
    #endregion
}
