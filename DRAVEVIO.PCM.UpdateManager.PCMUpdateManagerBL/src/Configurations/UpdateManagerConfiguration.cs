/*
 * Holds the shared pieces of the update catalogs. The abstract base stores a type tag set by each
 * derived constructor and requires derived classes to supply a Configuration property.
 * UpdateManagerDownloadItem describes one downloadable package and is the leaf of both the PCM and
 * SAB trees. SerializableDictionary adds IXmlSerializable to Dictionary, because XmlSerializer
 * cannot handle types that implement IDictionary. It writes each pair as item, key and value
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// No parameterless constructor, so only derived classes that supply one can be created by
    /// XmlSerializer.
    /// </summary>
    [Serializable()]
    public abstract class UpdateManagerConfiguration
    {
        /// <summary>
        /// Public with a setter, so XmlSerializer writes it as an element and, on reading, replaces
        /// the value set by the constructor.
        /// </summary>
        public UpdateManagerConfigurationType ProductType { get; set; }

        public UpdateManagerConfiguration(UpdateManagerConfigurationType type)
        {
            ProductType = type;
        }
        /// <summary>
        /// Derived classes must override this; the PCM and SAB catalog types mark their overrides
        /// XmlIgnore as well.
        /// </summary>
        [XmlIgnore]
        public abstract UpdateManagerConfiguration Configuration { get; set; }
    }

    /// <summary>
    /// XmlInclude registers HelpLink as a type the serializer must know when it handles this item.
    /// </summary>
    [Serializable()]
    [XmlType("UpdateManagerDownloadItem")]
    [XmlInclude(typeof(HelpLink))]
    public class UpdateManagerDownloadItem
    {
        public Guid DownloadID
        {
            get;
            set;
        }

        public UpdateType Type
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public Guid MsiPackageID
        {
            get;
            set;
        }

        public string RemoteFilePath
        {
            get;
            set;
        }

        public string InstallableFileName
        {
            get;
            set;
        }

        /// <summary>
        /// An int, while the selected-size totals on products are doubles; nothing here converts
        /// between them.
        /// </summary>
        public int Size
        {
            get;
            set;
        }
        
        public bool SilentUninstallationSupported
        {
            get;
            set;
        }

        public string[] AdditionalFiles
        {
            get;
            set;
        }

        public string ReadMeLink
        {
            get;
            set;
        }

        public string InstallHelpLink
        {
            get;
            set;
        }

        public string ProductWebPageLink
        {
            get;
            set;
        }

        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }

        public bool IsAutoRestartOfUMRequired
        {
            get;
            set;
        }

        public bool IsUpdateWithSameName
        {
            get;
            set;
        }

        public string InstallableHashCode
        {
            get;
            set;
        }

        /// <summary>
        /// Uses SerializableDictionary because a plain Dictionary cannot be handled by
        /// XmlSerializer.
        /// </summary>
        public SerializableDictionary<string, string> InstallOptionalParameters
        {
            get;
            set;
        }

        public SerializableDictionary<string, string> UninstallOptionalParameters
        {
            get;
            set;
        }

        /// <summary>
        /// This property indicates whether the instance of item is retired or not
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool Retired { get; set; }
    }

    /// <summary>
    /// XmlRoot applies only when a dictionary is the document root; as a property it takes the
    /// property's element name, such as InstallOptionalParameters.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
   : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region IXmlSerializable Members
        /// <summary>
        /// Returns null, so no schema is supplied for this type.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the wrapper element holding item elements. For string pairs, one entry looks like
        /// item, key containing string a, value containing string b.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Must be captured before Read moves past the start tag. An empty element such as
            // InstallOptionalParameters with no content has no end tag, so the method returns with
            // nothing to consume.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty) return;

            // Loops until the wrapper's end tag; each pass consumes exactly one item.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();


                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Dictionary.Add throws ArgumentException on a duplicate key, so a document that
                // repeats a key fails to load.
                this.Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace so the loop check sees the next item or the wrapper's end tag.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, leaving the reader after this element as the caller
            // expects.
            reader.ReadEndElement();
        }

        /// <summary>
        /// The serializer has already opened the wrapper element, so only item elements are written
        /// here.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Items are written in the dictionary's enumeration order, and each value is fetched
            // by a separate indexer lookup on its key.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
