/*
 * Holds the dependency-matrix configuration in memory as a list of IEDProducts, a link to a parent
 * configuration and a running total of selected product size, each exposed through a property over
 * a private field. Unlike the other configuration classes, it carries no serialization attributes.
 * Its constructor tags it with the PCMConnPackDependencyMatrix kind.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    public class PCMConnPackDependencyMatrixConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Upper configuration e.g. PCMConnPackDependencyMatrixConfiguration
        /// </summary>
        private UpdateManagerConfiguration _Configuration;

        /// <summary>
        /// List of Products
        /// </summary>
        private List<IEDProducts> _Products;

        /// <summary>
        /// Starts at 0 and changes only through the setter; this class never computes it from
        /// Products.
        /// </summary>
        private double _totalSelectedIEDProductsSize = 0;

        /// <summary>
        /// Upper configuration e.g. PCMConnPackDependencyMatrixConfiguration
        /// </summary>
        public override UpdateManagerConfiguration Configuration
        {
            get
            {
                return _Configuration;
            }
            set
            {
                _Configuration = value;
            }
        }

        /// <summary>
        /// List of Products
        /// </summary>
        public List<IEDProducts> Products
        {
            // Returns the list as it stands, with no copy; it stays null until a list is assigned,
            // because the class never creates one.
            get
            {
                return _Products;
            }
            set
            {
                _Products = value;
            }
        }

        public double TotalSelectedIEDProductsSize
        {

            get
            {
                return _totalSelectedIEDProductsSize;
            }
            set
            {
                _totalSelectedIEDProductsSize = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PCMConnPackDependencyMatrixConfiguration() :
            base(UpdateManagerConfigurationType.PCMConnPackDependencyMatrix)
        { }
    }
}
