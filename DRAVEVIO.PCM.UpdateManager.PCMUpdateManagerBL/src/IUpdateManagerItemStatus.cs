/*
 * Contract for a holder of update manager items: a PCM version, an item list grown through
 * AddItem, and saving or loading at a path.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public interface IUpdateManagerItemStatus
    {
        string PCMVersion { get; set; }  // Applicable if PCMItem

        List<UpdateManagerItem> UMItems { get; set; }

        void AddItem(UpdateManagerItem umItem);

        void SerializeUmItemsInfo(IUpdateManagerItemStatus umInfo, string filePath);
        IUpdateManagerItemStatus DeserializeUmItemsInfo(string filePath);
    }
}
