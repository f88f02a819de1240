/*
 * Holds a PCM version string and a list of UpdateManagerItem entries, and reads or writes that
 * whole set as one XML file through XmlSerializer. Callers fill the list with AddItem and then
 * pass the instance to SerializeUmItemsInfo. DeserializeUmItemsInfo returns a new instance built
 * from the file rather than filling the current one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.CodeDom.Compiler;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    [XmlType(TypeName = "UpdateManagerItemInfo")]
    [Serializable]
    public class UpdateManagerItems : IUpdateManagerItemStatus
    {
        /// <summary>
        /// Name of PCM version
        /// </summary>
        public string PCMVersion { get; set; }

        /// <summary>Implements IUpdateManagerItemStatus.UMItems
        /// Wraps list of UpdateManagerItem objects
        /// </summary>
        [XmlElement("UpdateManagerItems")]
        public List<UpdateManagerItem> UMItems { get; set; }

        public UpdateManagerItems()
        {
            // Creating the list here lets AddItem work on a fresh instance, and XmlSerializer also
            // calls this constructor before filling properties.
            UMItems=new List<UpdateManagerItem>();
        }        

        /// <summary> 
        /// Adds new UpdateManagerItem object to internal list
        /// </summary>
        public void AddItem(UpdateManagerItem umItem)
        {
            UMItems.Add(umItem);
        }

        /// <summary> Implementation of IUpdateManagerItemStatus.DeserializeUmItemsInfo method 
        /// </summary>
        public IUpdateManagerItemStatus DeserializeUmItemsInfo(string filePath)
        {
            XmlSerializer deserializer = null;
            UpdateManagerItems deserializedItem = null;
            Type[] extraTypes = null;
            // A null path returns null without an exception, while a missing file makes
            // File.OpenRead throw.
            if (filePath != null)
            {
                extraTypes = new Type[] { typeof(UpdateManagerItem) };
                deserializer = new XmlSerializer(typeof(UpdateManagerItems), extraTypes);
                using (FileStream fs = File.OpenRead(filePath))
                {
                    deserializedItem = deserializer.Deserialize(fs) as UpdateManagerItems;
                }
            }
            return deserializedItem;
        }

        /// <summary> Implementation of IUpdateManagerItemStatus.SerializeUmItemsInfo method 
        /// </summary>
        public void SerializeUmItemsInfo(IUpdateManagerItemStatus umInfo, string filePath)
        {
            Type[] extraTypes = null;
            XmlSerializer serializer = null;
            // A null umInfo or null path writes nothing and reports nothing.
            if (umInfo != null)
            {
                if (filePath != null)
                {
                    extraTypes = new Type[] { typeof(UpdateManagerItem) };

                    serializer = new XmlSerializer(typeof(UpdateManagerItems), extraTypes);
                    // File.CreateText replaces any existing file at the path.
                    using (StreamWriter sw = File.CreateText(filePath))
                    {
                        // umInfo must be an UpdateManagerItems at runtime; any other
                        // implementation makes Serialize throw.
                        serializer.Serialize(sw, umInfo);
                        sw.Flush();
                    }
                }
            }
        }
    }
}
