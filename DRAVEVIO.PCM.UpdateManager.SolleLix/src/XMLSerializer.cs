/*
 * Reads and writes the update manager's two XML configuration files with XmlSerializer. The
 * updates configuration is parsed only after a catalog check of the file succeeds, while the
 * settings configuration is read and written with no check. Null arguments make the write methods
 * and the settings read do nothing, with the read returning null.
 */
using DRAVEVIO.PCM.UpdateManager.SolleLix.ExceptionHandling;
using DRAVEVIO.PCM.UpdateManager.SolleLix.UMSettings;
using DRAVEVIO.PCM.UpdateManager.SolleLix.Utility;
using System;
using System.IO;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    /// <summary>
    /// This class is used to serializer and deserializer xml files
    /// </summary>
    public class XMLSerializer
    {
        #region Methods

        public UpdateManagerUpdatesConfiguration DeserializeUMUpdatesConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            UpdateManagerUpdatesConfiguration umUpdateConfig = null;
            // The file is held open with read-only sharing so it cannot be written or replaced
            // between the catalog check and parsing.
            using (FileStream fs = filePath != null ? File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read) : null)
            {
                // The file is already open at this point, so a missing file throws from File.Open
                // before the catalog check; a failed check throws CatalogFileValidationException
                // and nothing is parsed.
                ValidateCatalogBeforeProcessFile(filePath, catalogInfo);
                // A null path only gets this far if the catalog check accepted it, and the method
                // then returns null.
                if (filePath != null)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(UpdateManagerUpdatesConfiguration));
                    umUpdateConfig = xmlSerializer.Deserialize(fs) as UpdateManagerUpdatesConfiguration;
                }
            }
            return umUpdateConfig;
        }


        protected void SerializeUMUpdatesConfig(UpdateManagerUpdatesConfiguration umUpdateConfig, string filePath)
        {
            if (umUpdateConfig != null)
            {
                if (filePath != null)
                {
                    XmlSerializer serialize = new XmlSerializer(typeof(UpdateManagerUpdatesConfiguration));
                    // File.CreateText creates or truncates the file and writes UTF-8, so the
                    // previous content is lost even if serialization fails partway.
                    using (StreamWriter streamWriter = File.CreateText(filePath))
                    {
                        serialize.Serialize(streamWriter, umUpdateConfig);
                        streamWriter.Flush();
                    }
                }
            }
        }

        public UpdateManagerConfiguration DeserializeUpdateManagerSettingsConfig(String filePath)
        {
            UpdateManagerConfiguration umUpdateSettingsConfig = null;
            if (filePath != null)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(UpdateManagerConfiguration));
                // Unlike the updates configuration, this file is parsed with no catalog check
                // first.
                using (FileStream fs = File.OpenRead(filePath))
                {
                    umUpdateSettingsConfig = xmlSerializer.Deserialize(fs) as UpdateManagerConfiguration;
                }
            }
            return umUpdateSettingsConfig;
        }

        /// <summary>
        /// Update Manager settings configuration file serialize
        /// </summary>
        /// <param name="updateManagerSettingConfig"></param>
        /// <param name="filePath"></param>
        public void SerializeUpdateManagerSettingsConfig(UpdateManagerConfiguration updateManagerSettingConfig, string filePath)
        {
            // A null argument skips writing and leaves any existing file untouched.
            if (updateManagerSettingConfig != null)
            {
                if (filePath != null)
                {
                    XmlSerializer serialize = new XmlSerializer(typeof(UpdateManagerConfiguration));
                    using (StreamWriter streamWriter = File.CreateText(filePath))
                    {
                        serialize.Serialize(streamWriter, updateManagerSettingConfig);
                        streamWriter.Flush();
                    }
                }
            }
        }

        private void ValidateCatalogBeforeProcessFile(string filePath, CryptCatalogInfo catalogInfo)
        {
            // Both failures raise the same exception type, with the path formatted into a resource
            // message; a null catalog is rejected before any hash check.
            if (catalogInfo == null)
            {
                throw new CatalogFileValidationException(String.Format(Dyn_UMEngineResource.InvalidCatalogFileValidation, filePath));
            }

            if (!catalogInfo.IsValidXml(filePath))
            {
                throw new CatalogFileValidationException(String.Format(Dyn_UMEngineResource.FileHasInvalidHashValidation, filePath));
            }
        }
        #endregion
    }
}
