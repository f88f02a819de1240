/*
 * Serializable tree node describing one update item, written to XML under the type name
 * UpdateManagerItem. SubItems stays null until the first AddSubItem call, and the nullable flags
 * allow an unset state beside true and false.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
  [Serializable]
  [XmlType(TypeName = "UpdateManagerItem")]
  public class UpdateManagerItem
  {
    public UpdateManagerItem()
    {
    }

    #region public methods

    /// <summary>
    /// Creates the list lazily, so an item with no children keeps SubItems null; duplicates and
    /// null are added as given.
    /// </summary>
    public void AddSubItem(UpdateManagerItem umSubItem)
    {
      if (SubItems == null)
      {
        SubItems = new List<UpdateManagerItem>();
      }

      SubItems.Add(umSubItem);
    }

    #endregion public methods

    #region public properties

    public List<UpdateManagerItem> SubItems { get; set; }

    public UpdateManagerItemType ItemType { get; set; }

    public string Name { get; set; }

    public string Version { get; set; }

    public bool? IsActivated { get; set; }

    public bool? IsInstalled { get; set; }

    public bool? IsDownloaded { get; set; }

    public bool? IsRequiredToCreateObjectInPCM600 { get; set; }

    public Guid DownloadID { get; set; }
    #endregion public properties

    public String Message { get; set; }
  }
}
