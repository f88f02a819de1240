/*
 * Marks which connectivity package content should be installed. It walks the products of a
 * dependency matrix and sets selection flags on entries that are not yet installed. There are two
 * public SetSelectedConnpacks overloads: one matches plain name strings, and the other matches
 * UpdateManagerItem entries, attaches sub-items to them and copies download and install state back
 * onto them. For each matching product, both overloads call SelectPCM600ConnpackVersions, then a
 * pair of SelectVariantVersion overloads, then the language, documentation, pre-configuration and
 * ACT template selectors, in that order. The content selectors read their filters from the update
 * manager's Configuration, and private helpers rethrow so that only the public methods log
 * exceptions.
 */
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
   /// <summary>
   /// Holds the update manager and dependency matrix given at construction. Every selection method
   /// changes flags on objects reachable from the matrix, so the matrix passed in is modified in
   /// place.
   /// </summary>
   public class CommandSelectionManager
   {
      /// <summary>
      /// Supplies the Configuration filters. When it or its Configuration is null, the language,
      /// documentation, pre-configuration and ACT template selectors leave every entry untouched.
      /// </summary>
      private IUpdateManagerBL _updateManager;
      /// <summary>
      /// Product tree that is walked and flagged. When it or its Products is null, both
      /// SetSelectedConnpacks overloads return without changing anything.
      /// </summary>
      private PCMConnPackDependencyMatrixConfiguration _pcmConnPackDependencyMatrix;
      private bool _isNetworkAvailable;
      /// <summary>
      /// Logs exceptions caught by the two public entry points.
      /// </summary>
      private ExceptionHandler.ExceptionHandler _exceptionHandler = new ExceptionHandler.ExceptionHandler();
      // Internet availability, checked once when the manager is created.
      public bool IsNetworkAvailable { get { return _isNetworkAvailable; } }

      public CommandSelectionManager(IUpdateManagerBL updateManager, PCMConnPackDependencyMatrixConfiguration pcmConnPackDependecyMatrix)
      {
         // Runs before the fields are assigned, and nothing here catches a throw from it, so such
         // a throw aborts construction.
         _isNetworkAvailable = Helper.CheckInternetConnectionAccess();

         _updateManager = updateManager;

         _pcmConnPackDependencyMatrix = pcmConnPackDependecyMatrix;
      }

      /// <summary>
      /// Selects content for every product named in args for the given PCM600 version. A product
      /// matches by its own name (Protection and Control products only) or through any of its
      /// variants. No UpdateManagerItem is passed down, so this path only sets IsSelectedInConnPack
      /// and IsCPVariantSelected flags and never builds sub-items.
      /// </summary>
      public void SetSelectedConnpacks(IList<string> args, string pcmVersion)
      {
         // The try wraps the whole product loop, so the first exception is logged and every
         // product after it is left unprocessed.
         try
         {
            if (_pcmConnPackDependencyMatrix != null)
            {
               if (_pcmConnPackDependencyMatrix.Products != null)
               {
                  foreach (IEDProducts product in _pcmConnPackDependencyMatrix.Products)
                  {
                     if (product != null)
                     {
                        List<string> matchingProductArgs = new List<string>();
                        List<string> selectedVariants = new List<string>();
                        // Only Protection and Control products can match by product name. Other
                        // products can still match through a variant below.
                        if (product.TypeDataIntegrationType == KnownPlatforms.ProtectionAndControl)
                        {
                           // The registry key is preferred over the IED type when it is set.
                           string productType = !string.IsNullOrEmpty(product.RegistryKey) ? product.RegistryKey : product.IEDType;
                           // Both sides have RegexPattern.ProtAndCtrl matches removed and are
                           // lower-cased before comparison, so case and whatever that pattern
                           // removes do not affect the match.
                           matchingProductArgs = args.Where(version => Regex.Replace(version, RegexPattern.ProtAndCtrl, string.Empty).ToLower() == Regex.Replace(productType, RegexPattern.ProtAndCtrl, string.Empty).ToLower()).ToList();
                        }

                        // Names each variant by its registry key if set, otherwise by its type.
                        // The projection is lazy and is re-run by both Count and the foreach.
                        IEnumerable<string> variants = product.Variants.Select(e =>
                        {
                           if (!string.IsNullOrEmpty(e.VariantTypeRegistryKey))
                           {
                              return e.VariantTypeRegistryKey;
                           }
                           else
                           {
                              return e.VariantType;
                           }
                        });

                        if (variants.Count() > 0)
                        {
                           foreach (var variant in variants)
                           {
                              // A variant counts as selected when any arg equals its name after
                              // removing RegexPattern.Dra matches and lower-casing. The name
                              // recorded is the key-or-type value, not the arg.
                              if (args.Where(version => Regex.Replace(version, RegexPattern.Dra, string.Empty).ToLower() == Regex.Replace(variant, RegexPattern.Dra, string.Empty).ToLower()).Count() > 0)
                              {
                                 // Because these names prefer the registry key,
                                 // SelectVariantVersion has to try VariantType first and then fall
                                 // back to the key.
                                 selectedVariants.Add(variant);
                              }
                           }
                        }

                        // A product is processed when its own name or at least one variant
                        // matched. Unmatched products keep whatever flags they already had.
                        if (matchingProductArgs.Count > 0 || selectedVariants.Count > 0)
                        {
                           // Called without an item, so the matched connpack and its languages are
                           // only flagged.
                           SelectPCM600ConnpackVersions(product, pcmVersion);

                           SelectVariantVersion(product, selectedVariants, pcmVersion);

                           SelectLanguages(product.Languages);
                           SelectDocumentation(product.DocumentationItems);
                           SelectPreConfigs(product.PreConfigurationItems);
                           SelectActTemplates(product.ACTTemplateItems);
                           
                        }
                     }
                  }
               }
            }
         }
         catch (Exception e)
         {
            // The exception is logged and swallowed, so the caller gets no signal that selection
            // stopped early.
            _exceptionHandler.LogMessage(e, ConstString.Constructor, e.StackTrace, ErrorSeverity.Error);
         }
      }

      /// <summary>
      /// Method to select the variants of a product whose type matches one of the selected variant names
      /// </summary>
      private void SelectVariantVersion(IEDProducts product, List<string> selectedVariants, string pcmVersion)
      {
         // The catch rethrows unchanged, so any error reaches the logger in the public
         // SetSelectedConnpacks.
         try
         {
            if (product.Variants != null)
            {
               foreach (string selectedVariant in selectedVariants)
               {
                  // Tries VariantType first, ignoring case. The fallback below catches variants
                  // whose registry key was used as the selected name.
                  IEnumerable<IEDVariants> matchingVariants = product.Variants.Where(e => !string.IsNullOrEmpty(e.VariantType) && string.Equals(e.VariantType, selectedVariant, StringComparison.OrdinalIgnoreCase));

                  if (!matchingVariants.Any())
                  {
                     matchingVariants = product.Variants.Where(e => !string.IsNullOrEmpty(e.VariantTypeRegistryKey) && string.Equals(e.VariantTypeRegistryKey, selectedVariant, StringComparison.OrdinalIgnoreCase));
                  }

                  // Called even when nothing matched, in which case the overload does nothing.
                  SelectVariantVersion(matchingVariants);
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Method to select the supported hardware versions of the variants and their not installed variant versions
      /// </summary>
      private void SelectVariantVersion(IEnumerable<IEDVariants> variants)
      {
         // Count enumerates the lazy query once, and the foreach enumerates it a second time.
         if (variants.Count() > 0)
         {
            foreach (IEDVariants variant in variants)
            {
               if (variant != null)
               {
                  foreach (IEDHardware hardware in variant.HardwareVersion)
                  {
                     if (hardware != null)
                     {
                        // Unsupported hardware is skipped entirely, including its documentation,
                        // pre-configurations and templates.
                        if (hardware.IsSupported)
                        {
                           // No item is passed, so these calls only set flags.
                           SelectDocumentation(hardware.DocumentationItems);
                           SelectPreConfigs(hardware.PreConfigurationItems);
                           SelectActTemplates(hardware.ACTTemplateItems);

                           foreach (IEDVariantsVersion varVer in hardware.VariantVersions)
                           {
                              if (varVer != null)
                              {
                                 // Overwrites the flag rather than only raising it. For example,
                                 // versions with IsInstalled true and false get
                                 // IsCPVariantSelected false and true.
                                 varVer.IsCPVariantSelected = varVer.IsInstalled == false ? true : false;

                                 // Hardware and variant flags are only ever raised here, never
                                 // cleared. One uninstalled version is enough to mark both.
                                 if (varVer.IsCPVariantSelected)
                                 {
                                    hardware.IsSelectedInConnPack = true;
                                    variant.IsCPVariantSelected = true;
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
      }

      private void SelectPCM600ConnpackVersions(IEDProducts product, string pcmVersion, UpdateManagerItem pcmItem = null)
      {
         // Finds the dedicated connpack for pcmVersion and selects it when it is supported and not
         // installed. When pcmItem is given, it receives the connpack's language sub-items. The
         // catch rethrows to the public caller.
         try
         {
            if (product.PCM600ConnPackVersionSupported != null)
            {
               // Mappings match only on exact equality of PCM600RegistryVersion with pcmVersion.
               IEnumerable<Configurations.PCM600ConnPackVersionMapping> pcmVersions = product.PCM600ConnPackVersionSupported.Where(cp => cp.PCM600RegistryVersion == pcmVersion);

               if (pcmVersions.Count() > 0)
               {
                  // Only the first matching mapping counts. Later mappings for the same PCM600
                  // version are ignored.
                  string connpackVersion = pcmVersions.FirstOrDefault().DedicatedConnPack;

                  if (!string.IsNullOrEmpty(connpackVersion))
                  {
                     // Looks up the connpack whose Version equals the mapping's DedicatedConnPack.
                     // If several match, only the first is used below.
                     IEnumerable<IEDConnPack> ied = product.IEDConnPack.Where(e => e.Version == connpackVersion);

                     if (ied.Count() > 0)
                     {
                        IEDConnPack item = ied.FirstOrDefault();

                        // An unsupported or already installed connpack is left untouched, and so
                        // are its languages.
                        if (item.IsSupported)
                        {
                           if (item.IsInstalled == false)
                           {
                              item.IsSelectedInConnPack = true;
                              // The connpack's languages pass through the same Configuration
                              // language filter as product languages.
                              SelectLanguages(item.Languages, pcmItem);
                           }
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Item-based counterpart of the string overload. Besides setting flags, it adds connpack
      /// language sub-items to the product item and documentation, pre-configuration and ACT
      /// template sub-items to variant items. It also copies download and install state onto
      /// matching variant version sub-items.
      /// </summary>
      public void SetSelectedConnpacks(List<UpdateManagerItem> listOfCPToInstall, string pcmVersion)
      {
         // Declared outside the try but replaced with a fresh list for each product.
         List<UpdateManagerItem> selectedVariantItems = null;

         try
         {
            if (_pcmConnPackDependencyMatrix != null)
            {
               if (_pcmConnPackDependencyMatrix.Products != null)
               {
                  foreach (IEDProducts product in _pcmConnPackDependencyMatrix.Products)
                  {
                     if (product != null)
                     {
                        // Stays null for products that are not Protection and Control or whose
                        // name is not found in the list.
                        UpdateManagerItem productItem = null;
                        selectedVariantItems = new List<UpdateManagerItem>();

                        #region Protection and Control Product
                        if (product.TypeDataIntegrationType == KnownPlatforms.ProtectionAndControl)
                        {
                           string productType = !string.IsNullOrEmpty(product.RegistryKey) ? product.RegistryKey : product.IEDType;

                           // The presence test uses ProtAndCtrlPattern, but the item is then
                           // fetched with ProductItemNamePattern; if the two strip differently,
                           // productItem can stay null even though the test passed.
                           if (listOfCPToInstall.Any(e => Regex.Replace(e.Name, RegexPattern.ProtAndCtrlPattern, string.Empty).ToLower() == Regex.Replace(productType, RegexPattern.ProtAndCtrlPattern, string.Empty).ToLower()))
                           {
                              // FirstOrDefault takes the earliest item when several names
                              // normalise to the same value.
                              productItem = listOfCPToInstall.Where(e => Regex.Replace(e.Name, ConstString.ProductItemNamePattern, string.Empty).ToLower() == Regex.Replace(productType, ConstString.ProductItemNamePattern, string.Empty).ToLower()).FirstOrDefault();
                           }
                        }

                        #endregion
                        IEnumerable<string> variants = product.Variants.Select(e =>
                        {
                           if (!string.IsNullOrEmpty(e.VariantTypeRegistryKey))
                           {
                              return e.VariantTypeRegistryKey;
                           }
                           else
                           {
                              return e.VariantType;
                           }
                        });

                        if (variants.Count() > 0)
                        {
                           foreach (var v in variants)
                           {
                              // Presence is tested with whitespace stripped, and the item is
                              // fetched with the Dra pattern, which also strips underscores; so an
                              // item is always found, though it may be an earlier one whose name
                              // differs only in underscores.
                              if (listOfCPToInstall.Any(e => Regex.Replace(e.Name, RegexPattern.WhiteSpaces, string.Empty).ToLower() == Regex.Replace(v, RegexPattern.WhiteSpaces, string.Empty).ToLower()))
                              {
                                 UpdateManagerItem item = (listOfCPToInstall.Where(e => Regex.Replace(e.Name, RegexPattern.DraPattern, string.Empty).ToLower() == Regex.Replace(v, RegexPattern.DraPattern, string.Empty).ToLower())).FirstOrDefault();
                                 selectedVariantItems.Add(item);
                              }
                           }
                        }

                        // The product is processed if its own item was found or at least one
                        // variant item was.
                        if (productItem != null || selectedVariantItems.Count > 0)
                        {
                           // productItem may be null here. In that case the connpack's languages
                           // are flagged without any sub-items being added.
                           SelectPCM600ConnpackVersions(product, pcmVersion, productItem);
                           SelectVariantVersion(product, selectedVariantItems, pcmVersion);

                           // Product-level content gets no item, so it is only flagged and never
                           // added as sub-items.
                           SelectLanguages(product.Languages);
                           SelectDocumentation(product.DocumentationItems);
                           SelectPreConfigs(product.PreConfigurationItems);
                           SelectActTemplates(product.ACTTemplateItems);
                        }
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Logged and swallowed like the string overload, so a failure in one product stops the
            // rest without notifying the caller.
            _exceptionHandler.LogMessage(ex, ConstString.ErrorMessage, ex.StackTrace, ErrorSeverity.Error);
         }
      }

      /// <summary>
      /// method to select the variants of a product that match the update manager items
      /// </summary>
      private void SelectVariantVersion(IEDProducts product, List<UpdateManagerItem> variants, string pcmVersion)
      {
         // The catch rethrows so that the public caller logs the error.
         try
         {
            if (product.Variants != null)
            {
               foreach (var variant in variants)
               {
                  // Matches on the item's Name, trying VariantType first and the registry key as
                  // the fallback, as in the string overload.
                  IEnumerable<IEDVariants> matchingVariants = product.Variants.Where(e => !string.IsNullOrEmpty(e.VariantType) && string.Equals(e.VariantType, variant.Name, StringComparison.OrdinalIgnoreCase));

                  if (!matchingVariants.Any())
                  {
                     matchingVariants = product.Variants.Where(e => !string.IsNullOrEmpty(e.VariantTypeRegistryKey) && string.Equals(e.VariantTypeRegistryKey, variant.Name, StringComparison.OrdinalIgnoreCase));
                  }

                  // Passes the item along so that the next overload can filter by its Version and
                  // fill in its sub-items.
                  SelectVariantVersion(matchingVariants, variant);
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// method to select version variant
      /// </summary>
      private void SelectVariantVersion(IEnumerable<IEDVariants> variants, UpdateManagerItem variant)
      {
         // Count enumerates the lazy query once, and the loop enumerates it again.
         if (variants.Count() > 0)
         {
            foreach (IEDVariants item in variants)
            {
               if (item != null)
               {
                  foreach (IEDHardware hardware in item.HardwareVersion)
                  {
                     if (hardware != null)
                     {
                        if (hardware.IsSupported)
                        {
                           // Only hardware whose HardwareVersion equals the item's Version is
                           // used, so one item selects a single hardware version of its variant.
                           if (hardware.HardwareVersion == variant.Version)
                           {
                              // Passing the item makes each selector add a sub-item for every
                              // entry it newly selects.
                              SelectDocumentation(hardware.DocumentationItems, variant);
                              SelectPreConfigs(hardware.PreConfigurationItems, variant);
                              SelectActTemplates(hardware.ACTTemplateItems, variant);

                              foreach (var varVer in hardware.VariantVersions)
                              {
                                 if (varVer != null)
                                 {
                                    // Same rule as the flag-only overload: selected exactly when
                                    // the version is not installed.
                                    varVer.IsCPVariantSelected = varVer.IsInstalled == false ? true : false;

                                    if (varVer.IsCPVariantSelected)
                                    {
                                       hardware.IsSelectedInConnPack = true;
                                       item.IsCPVariantSelected = true;
                                    }

                                    // Finds the sub-item with the same version and mirrors the
                                    // matrix state onto it. This also runs for installed versions,
                                    // a missing sub-item is skipped, and the first match wins when
                                    // versions repeat.
                                    UpdateManagerItem updateVariantItem = variant.SubItems.Where(e => e.Version == varVer.VariantVersion).FirstOrDefault();
                                    if (updateVariantItem != null)
                                    {
                                       updateVariantItem.IsDownloaded = varVer.IsDownloaded;
                                       updateVariantItem.IsInstalled = varVer.IsInstalled;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
      }
   
      /// <summary>
      /// method to select the not installed ACT templates
      /// </summary>
      /// <param name="actTemplateCollection"></param>
      /// <param name="item"></param>
      private void SelectActTemplates(IEDACTTemplate[] actTemplateCollection, UpdateManagerItem item = null)
      {
         // Flags each template as selected when it is not installed, and adds a sub-item to item
         // for each selected one when item is given. The catch rethrows to the public caller.
         try
         {
            if (actTemplateCollection != null)
            {
               if (_updateManager != null)
               {
                  if (_updateManager.Configuration != null)
                  {
                     // Templates are processed only when the configuration enables ACT template
                     // download. Otherwise their flags keep earlier values.
                     if (_updateManager.Configuration.ACTTemplateDownload == true)
                     {
                        foreach (var v in actTemplateCollection)
                        {
                           // Unlike the other selectors, no language filter applies here; every
                           // template is flagged by its installed state alone.
                           v.IsSelectedInConnPack = v.IsInstalled == false ? true : false;

                           if (v.IsSelectedInConnPack)
                           {
                              if (item != null)
                              {
                                 // The sub-item is named by the template language and versioned by
                                 // hardware version, and IsDownloaded is copied from the matrix
                                 // entry.
                                 UpdateManagerItem actTemplate = new UpdateManagerItem()
                                 {
                                    Name = v.Language,
                                    Version = v.HardwareVersion,
                                    ItemType = UpdateManagerItemType.ActTemplate,
                                    DownloadID = v.ACTTemplate.DownloadID,
                                    IsDownloaded = v.IsDownloaded,
                                 };

                                 // The chained assignment sets both IsInstalled and
                                 // IsRequiredToCreateObjectInPCM600 to false on the new sub-item.
                                 actTemplate.IsInstalled = actTemplate.IsRequiredToCreateObjectInPCM600 = false;

                                 item.AddSubItem(actTemplate);
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// method to select preconfiguration
      /// </summary>
      private void SelectPreConfigs(IEDPreConfiguration[] configurationCollection, UpdateManagerItem item = null)
      {
         // Same pattern as the template selector, but filtered by the configured pre-configuration
         // selection instead of the download switch.
         try
         {
            if (configurationCollection != null)
            {
               if (_updateManager != null)
               {
                  if (_updateManager.Configuration != null)
                  {
                     // An empty SelectedPreConfigurations list skips every entry and leaves their
                     // flags unchanged.
                     if (_updateManager.Configuration.SelectedPreConfigurations.Any())
                     {
                        foreach (var v in configurationCollection)
                        {
                           // The helper decides for each entry against the configured list.
                           // Entries it rejects keep their previous flag.
                           if (Helper.CheckIfPreConfigLanguageIsSelected(_updateManager.Configuration.SelectedPreConfigurations, v))
                           {
                              // Overwrites the flag: true only for entries that are not installed.
                              v.IsSelectedInConnPack = v.IsInstalled == false ? true : false;

                              if (v.IsSelectedInConnPack)
                              {
                                 if (item != null)
                                 {
                                    // When the entry has no Language, the name lists its supported
                                    // languages. For example, SupportedLanguages en and de give
                                    // "RIO/BRIO (en, de)".
                                    UpdateManagerItem preConfig = new UpdateManagerItem()
                                    {
                                       Name = string.IsNullOrEmpty(v.Language) ? string.Format("RIO/BRIO ({0})", string.Join(", ", v.SupportedLanguages.ToArray())) : v.Language,
                                       Version = v.HardwareVersion,
                                       ItemType = UpdateManagerItemType.ActTemplate,
                                       DownloadID = v.PreConfiguration.DownloadID,
                                       IsDownloaded = v.IsDownloaded,
                                    };

                                    // Both state flags on the new sub-item start as false.
                                    preConfig.IsInstalled = preConfig.IsRequiredToCreateObjectInPCM600 = false;

                                    item.AddSubItem(preConfig);
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// method to select language
      /// </summary>
      private void SelectLanguages(IEDVersionLanguages[] items, UpdateManagerItem item = null)
      {
         // Selects language add-ons that pass the configured language filter and are not
         // installed. Callers pass an item only from SelectPCM600ConnpackVersions.
         try
         {
            if (items != null)
            {
               if (_updateManager != null)
               {
                  if (_updateManager.Configuration != null)
                  {
                     // An empty SelectedLanguages list skips every entry and leaves their flags
                     // unchanged.
                     if (_updateManager.Configuration.SelectedLanguages.Any())
                     {
                        foreach (var v in items)
                        {
                           // Entries the helper rejects are not touched, so their flags keep
                           // earlier values.
                           if (Helper.CheckIfIEDVersionLanguageIsSelected(_updateManager.Configuration.SelectedLanguages, v))
                           {
                              v.IsSelectedInConnPack = v.IsInstalled == false ? true : false;

                              if (v.IsSelectedInConnPack)
                              {
                                 if (item != null)
                                 {
                                    // Takes its DownloadID from the LanguageAddOn, and uses the
                                    // same comma-joined fallback name as pre-configurations.
                                    UpdateManagerItem language = new UpdateManagerItem()
                                    {
                                       Name = string.IsNullOrEmpty(v.Language) ? string.Format("RIO/BRIO ({0})", string.Join(", ", v.SupportedLanguages.ToArray())) : v.Language,
                                       Version = v.HardwareVersion,
                                       ItemType = UpdateManagerItemType.ActTemplate,
                                       DownloadID = v.LanguageAddOn.DownloadID,
                                       IsDownloaded = v.IsDownloaded,
                                    };

                                    // Both state flags on the new sub-item start as false.
                                    language.IsInstalled = language.IsRequiredToCreateObjectInPCM600 = false;

                                    item.AddSubItem(language);
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// method to select documentation
      /// </summary>
      private void SelectDocumentation(IEDDocumentation[] items, UpdateManagerItem item = null)
      {
         // Selects documentation that passes the configured documentation language filter and is
         // not installed, adding sub-items only when item is given.
         try
         {
            if (items != null)
            {
               if (_updateManager != null)
               {
                  if (_updateManager.Configuration != null)
                  {
                     // An empty SelectedDocumentationLanguages list skips every entry and leaves
                     // their flags unchanged.
                     if (_updateManager.Configuration.SelectedDocumentationLanguages.Any())
                     {
                        foreach (var v in items)
                        {
                           // Entries the helper rejects keep their previous flag.
                           if (Helper.CheckIfDocumentationLanguageIsSelected(_updateManager.Configuration.SelectedDocumentationLanguages, v))
                           {
                              v.IsSelectedInConnPack = v.IsInstalled == false ? true : false;

                              if (v.IsSelectedInConnPack)
                              {
                                 if (item != null)
                                 {
                                    // Unlike the other selectors, the fallback name joins
                                    // languages with a slash. For example, en and de give
                                    // "RIO/BRIO (en/de)".
                                    UpdateManagerItem documentation = new UpdateManagerItem()
                                    {
                                       Name = string.IsNullOrEmpty(v.Language) ? string.Format("RIO/BRIO ({0})", string.Join("/", v.SupportedLanguages.ToArray())) : v.Language,
                                       Version = v.HardwareVersion,
                                       ItemType = UpdateManagerItemType.ActTemplate,
                                       DownloadID = v.Documentation.DownloadID,
                                       IsDownloaded = v.IsDownloaded,
                                    };

                                    // Both state flags on the new sub-item start as false.
                                    documentation.IsInstalled = documentation.IsRequiredToCreateObjectInPCM600 = false;

                                    item.AddSubItem(documentation);
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch
         {
            // Rethrows so that the public caller logs the error.
            throw;
         }
      }
   }
}
