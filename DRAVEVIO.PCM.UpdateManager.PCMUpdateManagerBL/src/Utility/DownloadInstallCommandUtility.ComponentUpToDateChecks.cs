/*
 * Decides whether an IED product's components are up to date. It does this by comparing the
 * version fields of connection-pack languages, product languages, documentation, preconfiguration
 * and ACT template items against the product's LatestVersion. In the non-UTD checks, finding an
 * item at LatestVersion makes the answer true. The two product-level checks,
 * IsAnySupportedComponentNonUTD and IsAnyComponentNonUTD, first scan the product's own
 * collections. They then hand off to IsNonUTDinDeltaOrFull, which walks Variants, then
 * HardwareVersion, then VariantVersions. The two checks differ only in which connection packs they
 * examine.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System;
using System.Linq;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Returns false as soon as one connection pack fails IsConnPackUptoDate, so every
        /// pack must be up to date; otherwise the answer rests on
        /// HardwareVariantsLanguageAvailable. A null product skips the pack loop and still reaches
        /// that call with null.
        /// </summary>
        private bool AreAllComponentsUptoDate(IEDProducts iedProduct)
        {
            if (iedProduct != null && iedProduct.IEDConnPack != null)
            {
                foreach (IEDConnPack iedConn in iedProduct.IEDConnPack)
                {
                    if (!this.IsConnPackUptoDate(iedConn.Languages))
                    {
                        return false;
                    }
                }
            }
            if (this.HardwareVariantsLanguageAvailable(iedProduct))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only packs with IsSupported set are scanned here. iedProduct itself is dereferenced
        /// without a null check, so callers must pass a non-null product.
        /// </summary>
        private bool IsAnySupportedComponentNonUTD(IEDProducts iedProduct, bool IsDelta)
        {
            if (iedProduct.IEDConnPack != null)
            {
                // A single supported pack with any language entry at LatestVersion is enough to
                // return true. The remaining packs and collections are then skipped.
                foreach (IEDConnPack iedConn in iedProduct.IEDConnPack.Where(i => i.IsSupported))
                {
                    if (iedConn.Languages != null && iedConn.Languages.Where(i => i.Version == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                }
            }
            // The else-if chain returns on the first hit, so it behaves as an OR evaluated in this
            // order. The variant-tree walk only runs when every product-level collection is null
            // or has no entry at LatestVersion.
            if (iedProduct.Languages != null && iedProduct.Languages.Where(i => i.Version == iedProduct.LatestVersion).Count() > 0)
            {
                return true;
            }
            else if ((iedProduct.DocumentationItems != null && iedProduct.DocumentationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if ((iedProduct.PreConfigurationItems != null && iedProduct.PreConfigurationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if ((iedProduct.ACTTemplateItems != null && iedProduct.ACTTemplateItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if (this.IsNonUTDinDeltaOrFull(iedProduct, IsDelta))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same order and result rules as IsAnySupportedComponentNonUTD, except for the
        /// connection-pack step. That step goes through IsConnectionPackNonRecommended, which looks
        /// at recommended packs and the packs mapped to them, instead of filtering on IsSupported.
        /// </summary>
        private bool IsAnyComponentNonUTD(IEDProducts iedProduct, bool IsDelta)
        {
            if (iedProduct.IEDConnPack != null && IsConnectionPackNonRecommended(iedProduct))
            {
                return true;
            }
            else if (iedProduct.Languages != null && iedProduct.Languages.Where(i => i.Version == iedProduct.LatestVersion).Count() > 0)
            {
                return true;
            }
            else if ((iedProduct.DocumentationItems != null && iedProduct.DocumentationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if ((iedProduct.PreConfigurationItems != null && iedProduct.PreConfigurationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if ((iedProduct.ACTTemplateItems != null && iedProduct.ACTTemplateItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0))
            {
                return true;
            }
            else if (this.IsNonUTDinDeltaOrFull(iedProduct, IsDelta))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Called only after the caller has checked that IEDConnPack is non-null. Each recommended
        /// pack is tested in two ways: first on its own languages, then through the hardware
        /// mapping. For example, if recommended pack R has a mapping whose InstalledConnPacks lists
        /// the versions of packs A and B, then a language at LatestVersion in A or B also returns
        /// true.
        /// </summary>
        private bool IsConnectionPackNonRecommended(IEDProducts iedProduct)
        {
            foreach (IEDConnPack recommendedConnPack in iedProduct.IEDConnPack.Where(i => i.IsRecommended))
            {
                if (recommendedConnPack.Languages != null && recommendedConnPack.Languages.Where(i => i.Version == iedProduct.LatestVersion).Count() > 0)
                {
                    return true;
                }
                // Without a ConnPackHardwareVersionSupported list, only the recommended pack's own
                // languages count.
                if (iedProduct.ConnPackHardwareVersionSupported != null)
                {
                    // This is a deferred query, so Count and each ElementAt(0) inside the loop
                    // below run the Where filter again. When several mappings share the pack's
                    // version, only the first one is used.
                    var listSupportedMapping = iedProduct.ConnPackHardwareVersionSupported.Where(i => i.ConnPackVersion == recommendedConnPack.Version);
                    if (listSupportedMapping.Count() > 0)
                    {
                        // Every pack of the product is considered here, including non-recommended
                        // and unsupported ones, provided its Version is listed as installed for
                        // the mapping.
                        foreach (IEDConnPack iedConn in iedProduct.IEDConnPack)
                        {
                            if (listSupportedMapping.ElementAt(0).InstalledConnPacks.Contains(iedConn.Version))
                            {
                                if (iedConn.Languages != null && iedConn.Languages.Where(i => i.Version == iedProduct.LatestVersion).Count() > 0)
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Both branches call methods with identical bodies. The flag's real effect is where they
        /// forward it on to IsAnyComponentNonUTDDocumentation.
        /// </summary>
        private bool IsNonUTDinDeltaOrFull(IEDProducts iedProduct, bool IsDelta)
        {
            if (IsDelta)
                return this.IsAnyComponnetsNonUTDinDelta(iedProduct, IsDelta);
            else
                return this.IsAnyComponnetsNonUTDinFull(iedProduct, IsDelta);
        }

        private bool IsAnyComponnetsNonUTDinFull(IEDProducts iedProduct, bool IsDelta)
        {
            // Variants, HardwareVersion and VariantVersions are enumerated without null checks, so
            // each must be non-null. Empty collections simply lead to false.
            foreach (IEDVariants variant in iedProduct.Variants)
            {
                foreach (IEDHardware hardwareVersion in variant.HardwareVersion)
                {
                    if (hardwareVersion.DocumentationItems != null && hardwareVersion.DocumentationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else if (hardwareVersion.PreConfigurationItems != null && hardwareVersion.PreConfigurationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else if (hardwareVersion.ACTTemplateItems != null && hardwareVersion.ACTTemplateItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        // A hardware version's VariantVersions are only examined when none of its
                        // own three collections holds an item at LatestVersion. The first variant
                        // version that reports non-UTD ends the whole walk.
                        foreach (IEDVariantsVersion variantVersion in hardwareVersion.VariantVersions)
                        {
                            if (IsAnyComponentNonUTDDocumentation(variantVersion, IsDelta))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        private bool IsAnyComponnetsNonUTDinDelta(IEDProducts iedProduct, bool IsDelta)
        {
            // The walk order and return rules match the full walk exactly. Any change to one
            // should be mirrored in the other, or delta and full checks will start to disagree.
            foreach (IEDVariants variant in iedProduct.Variants)
            {
                foreach (IEDHardware hardwareVersion in variant.HardwareVersion)
                {
                    if (hardwareVersion.DocumentationItems != null && hardwareVersion.DocumentationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else if (hardwareVersion.PreConfigurationItems != null && hardwareVersion.PreConfigurationItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else if (hardwareVersion.ACTTemplateItems != null && hardwareVersion.ACTTemplateItems.Where(i => i.FileVersion == iedProduct.LatestVersion).Count() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        foreach (IEDVariantsVersion variantVersion in hardwareVersion.VariantVersions)
                        {
                            if (IsAnyComponentNonUTDDocumentation(variantVersion, IsDelta))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This hardware-level overload takes no product, so it has no LatestVersion to compare
        /// against. The decision for each collection rests entirely on the HasNonUTD helpers, and
        /// the first helper that reports true short-circuits the rest.
        /// </summary>
        private bool IsAnyComponentNonUTD(IEDHardware iedHardware)
        {
            if (HasNonUTDDocumentationItems(iedHardware.DocumentationItems))
            {
                return true;
            }
            else if (HasNonUTDPreConfigurationItems(iedHardware.PreConfigurationItems))
            {
                return true;
            }
            else if (HasNonUTDACTTemplateItems(iedHardware.ACTTemplateItems))
            {
                return true;
            }
            return false;
        }
    }
}
