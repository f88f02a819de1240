/*
 * Loads a catalog's name and digest entries once at construction and checks other files against
 * them. The constructor requires the catalog file to exist, collects entries through
 * CryptCatalog.GetCryptMembers, and sets IsCatalogValid by scanning the catalog's text for a line
 * starting with Resources.SHA256. IsValidXml hashes a file with SHA-256 and compares that hash
 * with the entry whose name equals the file's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Contains information about the required catalog file
    /// and its members.
    /// </summary>
    public class CryptCatalogInfo
    {
        public string CatalogPath { get; }
        public List<CryptThumbPrintInfo> CryptThumPrints { get; }
        public bool IsCatalogValid { get; }

        public CryptCatalogInfo(string catalogFilePath)
        {
            if (!File.Exists(catalogFilePath))
                throw new CatalogFileValidationException(Dyn_PCMUpdateManagerBL.InvalidOrMissingCatalogFile);

            CatalogPath = catalogFilePath;
            CryptThumPrints = new List<CryptThumbPrintInfo>();

            // GetCryptMembers builds a List, so the as cast yields that same list.
            CryptThumPrints = CryptCatalog.GetCryptMembers(catalogFilePath) as List<CryptThumbPrintInfo>;

            // Reads the catalog as text lines; any line whose trimmed text starts with the
            // resource value sets the flag, and a file with no such line leaves it false.
            IsCatalogValid = File.ReadLines(CatalogPath).Any(x => x.Trim().StartsWith(Resources.SHA256));
        }

        /// <summary>
        /// Checks if the hash in the catalog for the corresponding file matches
        /// with the thumbprint of the updatexml.
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        public bool IsValidXml(string xmlFilePath)
        {
            if (File.Exists(xmlFilePath))
                if (CryptThumPrints.Any(e => e.FileName == Path.GetFileName(xmlFilePath)))
                {
                    var sha256 = new SHA256CryptoServiceProvider();
                    CryptThumbPrintInfo thumbPrint =
                        CryptThumPrints.First(e => e.FileName == Path.GetFileName(xmlFilePath));
                    // The whole file is hashed and compared byte by byte with the first matching
                    // entry's digest, so a single differing byte or a different length gives
                    // false.
                    return
                        sha256.ComputeHash(File.ReadAllBytes(xmlFilePath)).SequenceEqual(thumbPrint.ThumbprintData);
                }
            return false;
        }
    }
}
