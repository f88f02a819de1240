/*
 * Adds extension helpers for DownloadAndInstallViewModel rows: typed reads of a row's Tag, a null
 * test usable on any type, a walk over a row's Children tree, and a blank-string test. The typed
 * readers accept a null row, but ForEachRow reads row.Children at once, so its row must not be
 * null.
 */
using System;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public static class DownloadAndInstallViewModelExtensions
    {
        /// <summary>
        /// Each of these readers returns the row's Tag cast to one item type, or null when the row
        /// is null or the Tag holds a different type.
        /// </summary>
        public static IEDDocumentation IsIEDDocumentationType(this DownloadAndInstallViewModel iedDoc)
        {
            return iedDoc.IsObjReferenceNull() == true ? null : iedDoc.Tag as IEDDocumentation;
        }

        public static IEDPreConfiguration IsIEDPreConfigurationType(this DownloadAndInstallViewModel iedDoc)
        {
            return iedDoc.IsObjReferenceNull() == true ? null : iedDoc.Tag as IEDPreConfiguration;
        }

        public static IEDVersionLanguages IsIEDVersionLanguagesType(this DownloadAndInstallViewModel iedDoc)
        {
            return iedDoc.IsObjReferenceNull() == true ? null : iedDoc.Tag as IEDVersionLanguages;
        }

        public static IEDACTTemplate IsIEDACTTemplateType(this DownloadAndInstallViewModel iedDoc)
        {
            return iedDoc.IsObjReferenceNull() == true ? null : iedDoc.Tag as IEDACTTemplate;
        }

        public static IEDVariantsVersion IsIEDVariantsVersionType(this DownloadAndInstallViewModel iedDoc)
        {
            return iedDoc.IsObjReferenceNull() == true ? null : iedDoc.Tag as IEDVariantsVersion;
        }

        /// <summary>
        /// Casting to object lets the test compile for any T; for a non-nullable value type the
        /// boxed value is never null, so the result is always false.
        /// </summary>
        public static bool IsObjReferenceNull<T>(this T obj)
        {
            return (object)obj == null;
        }

        /// <summary>
        /// Runs the action for the row and every row below it; the rows below a row come first,
        /// so a row is reached when its children are done.
        /// </summary>
        public static void ForEachRow(this DownloadAndInstallViewModel row, Action<DownloadAndInstallViewModel> action)
        {
            foreach (DownloadAndInstallViewModel childRow in row.Children)
            {
                childRow.ForEachRow(action);
            }

            action(row);
        }

        public static bool IsNullEmptyOrWhiteSpace(this string str)
        {
            // string.IsNullOrWhiteSpace already returns true for null and empty, so the first test
            // only ends early on those cases.
            return string.IsNullOrEmpty(str) == true ? true : string.IsNullOrWhiteSpace(str);
        }
    }
}
