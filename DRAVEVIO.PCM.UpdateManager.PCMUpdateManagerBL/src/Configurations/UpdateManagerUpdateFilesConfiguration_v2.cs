/*
 * Uses the same UpdateManagerFiles root and members as the listing class without the suffix, minus
 * the latest news array. News elements in the XML are therefore skipped when reading into this
 * type.
 */
using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    [Serializable]
    [XmlRoot("UpdateManagerFiles")]
    public class UpdateManagerUpdateFilesConfiguration_v2 : UpdateManagerConfiguration
    {
        public UpdateManagerUpdateFilesConfiguration_v2()
            : base(UpdateManagerConfigurationType.UpdateFiles)
        {
            // The default is "2.0" with no "v" prefix, while the blank fallback below is "v1.0".
            // String comparisons treat these two forms as distinct.
            updateFileVersion = "2.0";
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
                // Null, empty or whitespace values become "v1.0". Any other text is kept
                // untrimmed, so " 2.1 " stays " 2.1 ".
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

    }
}
