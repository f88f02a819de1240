/*
 * Describes the update file listing read from an UpdateManagerFiles root. It holds the update
 * packages, the connection pack updates, the supported language, documentation and
 * pre-configuration lists, and the latest news entries. A new instance reports version "v2.0".
 * Assigning an empty or whitespace FileVersion stores "v1.0" instead.
 */
using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    [Serializable]
    [XmlRoot("UpdateManagerFiles")]
    public class UpdateManagerUpdateFilesConfiguration : UpdateManagerConfiguration
    {
        public UpdateManagerUpdateFilesConfiguration()
            : base(UpdateManagerConfigurationType.UpdateFiles)
        {
            updateFileVersion = "v2.0";
        }

        private string updateFileVersion;

        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        public string FileVersion 
        {
            get
            {
                return updateFileVersion;
            }
            set
            {
                // If the FileVersion element holds "  ", the result is "v1.0". If the element is
                // absent, the setter is never called and the constructor's "v2.0" remains.
                if(string.IsNullOrWhiteSpace(value))
                {
                    this.updateFileVersion = "v1.0";
                }
                else
                {
                    this.updateFileVersion = value;
                }
                
            }
        }
        
        public UpdateFileInformation[] UpdateFiles { get; set; }

        public ConnPackUpdateFileInformation[] ConnPackUpdateFiles { get; set; }

        public string[] SupportedLanguages { get; set; }

        public string[] SupportedDocumentationLanguages { get; set; }

        public string[] SupportedPreConfigurations { get; set; }

        public LatestUpdateNewsInformation[] LatestUpdateNews { get; set; }
    }
}
