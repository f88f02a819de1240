using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// Result file written after installation, with one entry for each connpack.
    /// </summary>
    [XmlRoot("InstallReport")]
    [Serializable()]
    [System.Xml.Serialization.XmlInclude(typeof(ConnpackDetails))]
    public class InstallReport
    {
        /// <summary>
        /// Gets or sets the connpack list.
        /// </summary>
        /// <value>The connpack list.</value>
        public List<ConnpackDetails> ConnpackList { get; set; }
    }

    /// <summary>
    /// Class ConnpackDetails.
    /// </summary>
    [Serializable()]
    public class ConnpackDetails
    {
        /// <summary>
        /// Gets or sets the name of the connpack.
        /// </summary>
        /// <value>The name of the connpack.</value>
        public string ConnpackName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath { get; set; }
    }
}
