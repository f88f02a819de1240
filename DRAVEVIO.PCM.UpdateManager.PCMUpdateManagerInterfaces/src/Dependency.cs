

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Dependency class
    /// </summary>
    public class Dependency
    {
        /// <summary>
        /// A plain holder. Name and Version start null, and Type starts at default(UpdateItemType)
        /// until it is set.
        /// </summary>
        private string m_name;
        private string m_version;
        private UpdateItemType m_type;


        /// <summary>
        /// version attribute
        /// </summary>
        public string Version
        {
            get { return this.m_version; }
            set { this.m_version = value; }
        }


        /// <summary>
        /// name attribute
        /// </summary>
        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }


        /// <summary>
        /// Type of product
        /// </summary>
        public UpdateItemType Type
        {
            get { return this.m_type; }
            set { this.m_type = value; }
        }


    }
}
