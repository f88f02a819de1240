namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI {
    
    
    /// <summary>
    ///   The license agreement text the LicenseAgreementForm shows (Dyn_DRAVEVIOLicenseAgreement.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Dyn_DRAVEVIOLicenseAgreement {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Dyn_DRAVEVIOLicenseAgreement() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Resources.Dyn_DRAVEVIOLicenseAgreement", typeof(Dyn_DRAVEVIOLicenseAgreement).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up the license agreement text.
        /// </summary>
        public static string LicenseAgreementText {
            get {
                return ResourceManager.GetString("LicenseAgreementText");
            }
        }
    }
}
