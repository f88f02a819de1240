/*
 * Loads the digest entries of a catalog file once at construction and checks other files against
 * them. IsValidXml looks up the entry whose name equals the file's name, hashes the whole file
 * with SHA-256 and compares the bytes in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DRAVEVIO.PCM.UpdateManager.SolleLix.ExceptionHandling;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.Utility
{
    public partial class CryptCatalogInfo
    {
        private readonly ExceptionHandler _exceptionHandler;
        private readonly string _catalogFilePath;
        private readonly List<CryptThumbPrintInfo> _cryptThumPrints;
        public string CatalogPath { get { return _catalogFilePath; } }
        public List<CryptThumbPrintInfo> CryptThumPrints { get { return _cryptThumPrints; } }

        public CryptCatalogInfo(string catalogFilePath)
        {
            // A path rejected by IsValidCatalogFile throws before any field is set, so no instance
            // is created for it.
            if (!IsValidCatalogFile(catalogFilePath))
                throw new CatalogFileValidationException(Dyn_UMEngineResource.InvalidOrMissingCatalogFile);

            _catalogFilePath = catalogFilePath;

            _exceptionHandler = new ExceptionHandler();
            _cryptThumPrints = new List<CryptThumbPrintInfo>();

            _cryptThumPrints = CryptCatalog.GetCryptMembers(catalogFilePath) as List<CryptThumbPrintInfo>;
        }

        public bool IsValidXml(string xmlFilePath)
        {
            if (!File.Exists(xmlFilePath))
                return false;

            // Names compare with ==, so case must match; a file absent from the catalog is
            // reported invalid, and with duplicate names the first entry is used.
            if (!CryptThumPrints.Any(s => s.FileName == Path.GetFileName(xmlFilePath)))
                return false;

            var checksum = CryptThumPrints.First(s => s.FileName == Path.GetFileName(xmlFilePath));
            var sha1 = new SHA256CryptoServiceProvider().ComputeHash(File.ReadAllBytes(xmlFilePath));
            // SequenceEqual needs equal length and identical bytes in the same order.
            return sha1.SequenceEqual(checksum.ThumbprintData);
        }
    }

    public class CryptThumbPrintInfo
    {
        private readonly string _fileName;
        private readonly byte[] _thumbprintData;

        public string FileName { get { return _fileName; } }
        public byte[] ThumbprintData { get { return _thumbprintData; } }

        public CryptThumbPrintInfo(string fileName, byte[] thumbprint)
        {
            _fileName = fileName;
            _thumbprintData = thumbprint;
        }
    }
}
