/*
 * Defines an in-memory tree of installed product versions with no XML attributes or logic. The
 * root holds three arrays of version entries: PCMVersion, SABVersion and OtherProductVersion. Each
 * entry pairs a registry name and a ConfigurationItem with CompatibleIEDProductInstalled series
 * entries. Each series records installed version strings and an active version, either directly or
 * per variant through IEDProductGroupInstalled. Every member is a plain get/set with no
 * validation, so null and empty arrays pass through unchanged and readers must check for them.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    public class PCMConnPackManagerConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Backing field for the overridden Configuration property; the constructor never sets it,
        /// so it is null until a caller assigns it.
        /// </summary>
        private UpdateManagerConfiguration configuration;
        /// <summary>
        /// Passes PCMConnPackManagerConfigurationType to the base constructor, which stores it in
        /// ProductType; the three version arrays start out null.
        /// </summary>
        public PCMConnPackManagerConfiguration()
            : base(UpdateManagerConfigurationType.PCMConnPackManagerConfigurationType)
        {
        }
        public override UpdateManagerConfiguration Configuration { get => configuration; set => configuration = value; }

        private PCMVersion[] pcmVersions;
        private SABVersion[] sabVersions;
        private OtherProductVersion[] otherProductVersions;
        /// <summary>
        /// The getter returns the stored array reference itself, so a caller that changes elements
        /// changes this configuration's data too.
        /// </summary>
        public PCMVersion[] PCMVersions
        {
            get
            {
                return pcmVersions;
            }
            set
            {
                pcmVersions = value;
            }
        }

        public SABVersion[] SABVersions
        {
            get
            {
                return sabVersions;
            }
            set
            {
                sabVersions = value;
            }
        }

        public OtherProductVersion[] OtherSupportedProductVersions
        {
            get
            {
                return otherProductVersions;
            }
            set
            {
                otherProductVersions = value;
            }
        }
    }

    /// <summary>
    /// One version entry keyed by its registry name, holding its data item and the series entries
    /// found for it; SABVersion and OtherProductVersion repeat this shape.
    /// </summary>
    public class PCMVersion
    {
        private string pcmVersionNameInRegistry;
        private ConfigurationItem pcmData;
        private CompatibleIEDProductInstalled[] iedProducts;
        private bool expanded;

        public string PCMVersionNameInRegistry { get => pcmVersionNameInRegistry; set => pcmVersionNameInRegistry = value; }
        public ConfigurationItem PCMData { get => pcmData; set => pcmData = value; }
        public CompatibleIEDProductInstalled[] IEDProduct { get => iedProducts; set => iedProducts = value; }
        /// <summary>
        /// View state carried on the data object; it is false until set.
        /// </summary>
        public bool isExpanded { get => expanded; set => expanded = value; }
    }

    public class SABVersion
    {
        private string sabVersionNameInRegistry;
        private ConfigurationItem sabData;
        private CompatibleIEDProductInstalled[] iedProducts;
        private bool expanded;

        public string SABVersionNameInRegistry { get => sabVersionNameInRegistry; set => sabVersionNameInRegistry = value; }
        public ConfigurationItem SABData { get => sabData; set => sabData = value; }
        public CompatibleIEDProductInstalled[] IEDProduct { get => iedProducts; set => iedProducts = value; }
        public bool isExpanded { get => expanded; set => expanded = value; }
    }

    public class OtherProductVersion
    {
        private string productVersionNameInRegistry;
        private ConfigurationItem productData;
        private CompatibleIEDProductInstalled[] iedProducts;
        private bool expanded;

        public string ProductVersionNameInRegistry { get => productVersionNameInRegistry; set => productVersionNameInRegistry = value; }
        public ConfigurationItem ProductData { get => productData; set => productData = value; }
        public CompatibleIEDProductInstalled[] IEDProduct { get => iedProducts; set => iedProducts = value; }
        public bool isExpanded { get => expanded; set => expanded = value; }
    }
    /// <summary>
    /// One series entry holding a display name, a registry name and installed versions. The
    /// versions sit either in VersionInstalled or per variant in IEDProductGroup; IsGrouped is
    /// stored beside them, but nothing here ties it to which array is filled.
    /// </summary>
    public class CompatibleIEDProductInstalled
    {
        private string iedSeriesName;
        private string iedSeriesNameInRegistry;
        private bool isGrouped;
        private IEDProductGroupInstalled[] iedProductGroup;
        private string[] versionInstalled;
        private string activeVersion;
        private bool expanded;


        public string IEDSeriesName { get => iedSeriesName; set => iedSeriesName = value; }
        public string IEDSeriesNameInRegistry { get => iedSeriesNameInRegistry; set => iedSeriesNameInRegistry = value; }
        public bool IsGrouped { get => isGrouped; set => isGrouped = value; }
        public IEDProductGroupInstalled[] IEDProductGroup { get => iedProductGroup; set => iedProductGroup = value; }
        public string[] VersionInstalled { get => versionInstalled; set => versionInstalled = value; }
        /// <summary>
        /// Stored apart from VersionInstalled and not checked to be one of its entries.
        /// </summary>
        public string ActiveVersion { get => activeVersion; set => activeVersion = value; }
        public bool isExpanded { get => expanded; set => expanded = value; }
    }

    /// <summary>
    /// Per-variant version data under a series entry, using the same installed-list and
    /// active-version pair as the series.
    /// </summary>
    public class IEDProductGroupInstalled
    {
        private string iedVarientName;
        private string[] versionInstalled;
        private string activeVersion;

        public string IEDVarientName { get => iedVarientName; set => iedVarientName = value; }
        public string[] VersionInstalled { get => versionInstalled; set => versionInstalled = value; }
        public string ActiveVersion { get => (activeVersion); set => activeVersion = value; }
    }
}
