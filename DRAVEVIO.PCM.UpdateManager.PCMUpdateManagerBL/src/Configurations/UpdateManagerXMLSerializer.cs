/*
 * Reads and writes the update manager's XML configuration files, with one read and one write
 * method for each configuration type. Most pairs hand the file to an XmlSerializer built for the
 * root type plus any extra types. The v2 update-file configuration is instead mapped element by
 * element with LINQ to XML. Most readers first pass the path and a CryptCatalogInfo to
 * VerifyCatalogFileConsistency, which throws CatalogFileValidationException unless the catalog
 * accepts the file, so parsing starts only after that check returns. The class keeps no state
 * between calls: every method creates its own serializer and stream, and each writer replaces the
 * target file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// Has no fields, so instances are interchangeable and calls share nothing. Most writers are
    /// protected and can only be reached from a derived class; the news, settings and
    /// install-report writers are public.
    /// </summary>
    public class UpdateManagerXMLSerializer
    {
        /// <summary>
        /// DeserializeUpdateFile_v2InformationConfig
        /// </summary>
        public UpdateManagerUpdateFilesConfiguration_v2 DeserializeUpdateFile_v2InformationConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // The catalog check runs before XDocument.Load opens the file. A path the catalog
            // rejects, or a null catalogInfo, throws CatalogFileValidationException and the XML is
            // never parsed.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            // Stays null when the document holds no UpdateManagerFiles element, and the caller
            // then receives null rather than an exception.
            UpdateManagerUpdateFilesConfiguration_v2 retVal = null;

            // XDocument.Load reads and parses the whole file now, but Descendants and Select are
            // deferred, so the configuration objects are built only when the query is enumerated
            // below. Descendants matches UpdateManagerFiles at any depth, including the root. Each
            // element and attribute read through .Value must exist; a missing one means .Value is
            // read on null and throws NullReferenceException during enumeration. FileVersion alone
            // uses the explicit string cast, which turns a missing element into null and then into
            // an empty string.
            var updateMgrEntries = System.Xml.Linq.XDocument.Load(filePath).Descendants("UpdateManagerFiles")
                .Select(e => new UpdateManagerUpdateFilesConfiguration_v2
                {
                    ProductType = ParseConfigurationType(e.Element("ProductType").Value),
                    FileVersion = (string)e.Element("FileVersion") ?? string.Empty,
                    UpdateFiles = e.Element("UpdateFiles").Elements("UpdateFile").Select(cp => new UpdateFileInformation { Name = cp.Attribute("Name").Value ?? string.Empty, Version = cp.Attribute("Version").Value ?? string.Empty, ProductType = ParseConfigurationType(cp.Attribute("ProductType").Value) }).ToArray(),
                    ConnPackUpdateFiles = e.Element("ConnPackUpdateFiles").Elements("ConnpackVersionMapping").Select(cp => new ConnPackUpdateFileInformation { Name = cp.Attribute("Name").Value ?? string.Empty, Version = cp.Attribute("Version").Value ?? string.Empty, IEDType = cp.Attribute("IEDType").Value ?? string.Empty }).ToArray(),
                    SupportedLanguages = e.Element("SupportedLanguages").Elements("Language").Select(n => n.Value).ToArray(),
                    SupportedDocumentationLanguages = e.Element("SupportedDocumentationLanguages").Elements("Language").Select(n => n.Value).ToArray(),
                    SupportedPreConfigurations = e.Element("SupportedPreConfigurations").Elements("PreConfiguration").Select(n => n.Value).ToArray()
                });


            // Count() walks the whole deferred query, so every matching element is projected, and
            // a missing required node throws here even when it sits in an element after the first.
            // For a file with two UpdateManagerFiles elements, Count() is 2 and only the first is
            // returned; the second is parsed and then discarded.
            if (updateMgrEntries.Count() > 0)
            {
                //Get the first one 
                if (updateMgrEntries.ElementAt(0) != null)
                {
                    // ElementAt(0) restarts the deferred query from the beginning, so the returned
                    // object is a fresh projection of the first element rather than one built
                    // during Count().
                    retVal = updateMgrEntries.ElementAt(0);
                }
            }
            return retVal;
        }

        /// <summary>
        /// SerializeUpdateFile_v2InformationConfig
        /// </summary>
        protected void SerializeUpdateFile_v2InformationConfig(UpdateManagerUpdateFilesConfiguration_v2 updateConfig, string filePath)
        {

            // A null configuration writes nothing: the target file is neither created nor
            // truncated, and no exception is raised.
            if (updateConfig != null)
            {
                // The whole document is built in memory before anything touches the disk, so a
                // failure while building it leaves any existing file unchanged.
                System.Xml.Linq.XDocument doc = new System.Xml.Linq.XDocument(new System.Xml.Linq.XDeclaration("1.0", "utf-8", null));

                // Both namespaces are only declared as xmlns prefixes on the root, the same
                // declarations XmlSerializer writes. No element or attribute below is placed in
                // either namespace, so the reader's unqualified names still match.
                XNamespace xsi = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
                XNamespace xsd = XNamespace.Get("http://www.w3.org/2001/XMLSchema");


                // The root name must stay identical to the name the v2 reader searches for with
                // Descendants; otherwise the reader finds no match and returns null.
                XElement root = new XElement("UpdateManagerFiles", new XAttribute(XNamespace.Xmlns + "xsi", xsi), new XAttribute(XNamespace.Xmlns + "xsd", xsd));
                doc.Add(root);

                // Casting to the nullable enum makes XElement write the member name, which
                // ParseConfigurationType parses back on read.
                root.Add(new XElement("ProductType", (UpdateManagerConfigurationType?)updateConfig.ProductType));

                // A null FileVersion produces an empty FileVersion element, which the reader's
                // string cast turns back into an empty string rather than null.
                root.Add(new XElement("FileVersion", updateConfig.FileVersion));

                // Each collection that is null has its section left out entirely. The reader calls
                // Element(...) on all five sections without testing for null, so a file that reads
                // back needs all five collections set. An empty array writes an empty section,
                // which reads back as an empty array.
                if (updateConfig.UpdateFiles != null)
                {
                    // Null Name or Version values are written as empty attributes, so the
                    // attribute exists for the reader's .Value access. ProductType is written
                    // through the enum's ToString, giving the member name that
                    // ParseConfigurationType turns back into the value.
                    var updateFileEntries = new XElement("UpdateFiles", updateConfig.UpdateFiles.Select(e => new XElement("UpdateFile", new XAttribute("Name", e.Name ?? string.Empty), new XAttribute("Version", e.Version ?? string.Empty), new XAttribute("ProductType", e.ProductType))));
                    root.Add(updateFileEntries);
                }
                if (updateConfig.ConnPackUpdateFiles != null)
                {
                    // Entries go under the element name ConnpackVersionMapping with Name, Version
                    // and IEDType attributes, the exact names the reader selects. Null strings
                    // become empty attributes, so every attribute is always present.
                    var connPackFileEntries = new XElement("ConnPackUpdateFiles", updateConfig.ConnPackUpdateFiles.Select(e => new XElement("ConnpackVersionMapping", new XAttribute("Name", e.Name ?? string.Empty), new XAttribute("Version", e.Version ?? string.Empty), new XAttribute("IEDType", e.IEDType ?? string.Empty))));
                    root.Add(connPackFileEntries);
                }
                if (updateConfig.SupportedLanguages != null)
                {
                    // Writes one Language element per entry, in array order. A null entry becomes
                    // an empty element and reads back as an empty string, so {"en", null} returns
                    // as {"en", ""}.
                    var supportedLanguagesFileEntries = new XElement("SupportedLanguages", updateConfig.SupportedLanguages.Select(e => new XElement("Language", e ?? string.Empty)));
                    root.Add(supportedLanguagesFileEntries);
                }
                if (updateConfig.SupportedDocumentationLanguages != null)
                {
                    // Uses the same Language element name as the supported languages. The reader
                    // keeps the two lists apart only by their parent element, so the parent names
                    // must not change on one side alone.
                    var supportedDocumentationLanguages = new XElement("SupportedDocumentationLanguages", updateConfig.SupportedDocumentationLanguages.Select(e => new XElement("Language", e ?? string.Empty)));
                    root.Add(supportedDocumentationLanguages);
                }
                if (updateConfig.SupportedPreConfigurations != null)
                {
                    // Each pre-configuration becomes a PreConfiguration element; null entries are
                    // written as empty elements, as in the language lists.
                    var supportedPreConfigurations = new XElement("SupportedPreConfigurations", updateConfig.SupportedPreConfigurations.Select(e => new XElement("PreConfiguration", e ?? string.Empty)));
                    root.Add(supportedPreConfigurations);
                }
                // Save creates the file or replaces an existing one. Exceptions from writing,
                // including those caused by the path itself, propagate to the caller after the
                // document has been built.
                doc.Save(filePath);

            }

        }

        /// <summary>
        /// Converts stored text back into the enum, both for the top-level ProductType and for each
        /// UpdateFile's ProductType attribute. This TryParse overload matches case-sensitively and
        /// also accepts numeric text, so "2" yields the value 2 whether or not a member with that
        /// value is defined.
        /// </summary>
        private static UpdateManagerConfigurationType ParseConfigurationType(string value)
        {
            UpdateManagerConfigurationType retValue = UpdateManagerConfigurationType.None;

            // On failure TryParse sets retValue to the enum's zero value and returns false, which
            // is not checked. An unrecognised or empty string therefore yields that zero value
            // instead of an exception.
            Enum.TryParse(value, out retValue);
            return retValue;
        }

        #region UpdateMangerFilesDeserializer

        /// <summary>
        /// DeserializeUpdateFileInformationConfig
        /// </summary>
        public UpdateManagerUpdateFilesConfiguration DeserializeUpdateFileInformationConfig(string filePath)
        {
            // Returned as null when filePath is null; no file access happens in that case.
            UpdateManagerUpdateFilesConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // Built without extra types, so only types reachable from the declared members of
                // UpdateManagerUpdateFilesConfiguration can be mapped. This reader makes no
                // catalog check and parses the file as found.
                XmlSerializer deserializer = new XmlSerializer(typeof(UpdateManagerUpdateFilesConfiguration));

                // OpenRead throws FileNotFoundException for a missing file. The using block closes
                // the stream even when Deserialize throws.
                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // Malformed XML, or a root element that does not match the type, makes
                    // Deserialize throw InvalidOperationException rather than return null, so the
                    // as-cast only converts the returned object.
                    deserializedConfig = deserializer.Deserialize(stream) as UpdateManagerUpdateFilesConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeUpdateFileInformationConfig
        /// </summary>
        protected void SerializeUpdateFileInformationConfig(UpdateManagerUpdateFilesConfiguration updateConfig, string filePath)
        {
            // Nothing is written when either the configuration or the path is null; both cases
            // return silently.
            if (updateConfig != null)
            {
                if (filePath != null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateManagerUpdateFilesConfiguration));

                    // CreateText truncates an existing file before serialization starts, so an
                    // exception inside Serialize leaves a partial or empty file at filePath.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize UpdateManagerUpdateFilesConfiguration
                        serializer.Serialize(writer, updateConfig);
                        // Flush pushes the buffered text into the file before the using block
                        // disposes the writer.
                        writer.Flush();
                    }
                }
            }
        }


        #endregion




        #region NewsUpdatesDeserializer

        /// <summary>
        /// DeserializeNewsUpdatesConfiguration
        /// </summary>
        public NewsUpdateConfiguration DeserializeNewsUpdatesConfiguration(string filePath, CryptCatalogInfo catalogInfo)
        {
            // Verification comes before the null-path test, so a null catalogInfo throws even for
            // a null path. IsValidXml receives the path exactly as given.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            NewsUpdateConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // The extra types let XmlSerializer map MediaItem, HelpLink and NewsDescription
                // instances it cannot discover from the root type alone. The writer below
                // registers the same three types, which keeps the written and read formats in
                // step.
                Type[] types = new Type[] { typeof(MediaItem), typeof(HelpLink), typeof(NewsDescription) };
                XmlSerializer deserializer = new XmlSerializer(typeof(NewsUpdateConfiguration), types);

                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // The stream is read from its start. A parse failure throws
                    // InvalidOperationException instead of producing null.
                    deserializedConfig = deserializer.Deserialize(stream) as NewsUpdateConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeNewsUpdatesConfiguration
        /// </summary>
        public void SerializeNewsUpdatesConfiguration(NewsUpdateConfiguration newsUpdatesConfig, string filePath)
        {
            // This public writer does nothing when the configuration or the path is null.
            if (newsUpdatesConfig != null)
            {
                if (filePath != null)
                {
                    // Must list the same types as the reader. Serializing an instance of a type
                    // that is neither declared nor listed here makes Serialize throw
                    // InvalidOperationException.
                    Type[] types = new Type[] { typeof(MediaItem), typeof(HelpLink), typeof(NewsDescription) };
                    XmlSerializer serializer = new XmlSerializer(typeof(NewsUpdateConfiguration), types);

                    // CreateText writes UTF-8 text and replaces any existing file, which is
                    // truncated as soon as it is opened.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize Main News Updates
                        serializer.Serialize(writer, newsUpdatesConfig);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion

        #region PCMProductConfig


        /// <summary>
        /// DeserializePCMProductConfig
        /// </summary>
        public PCMProductConfiguration DeserializePCMProductConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // The catalog check comes first, as in the other catalog-checked readers; a rejected
            // file throws before it is opened.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            PCMProductConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // HelpLink is the only extra type registered for this configuration, and the
                // writer below registers the same one.
                Type[] types = new Type[] { typeof(HelpLink) };
                XmlSerializer deserializer = new XmlSerializer(typeof(PCMProductConfiguration), types);

                // A missing file throws FileNotFoundException from OpenRead, which happens only
                // after the catalog check has passed.
                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    deserializedConfig = deserializer.Deserialize(stream) as PCMProductConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializePCMProductConfig
        /// </summary>
        protected void SerializePCMProductConfig(PCMProductConfiguration pcmProductConfig, string filePath)
        {
            // Writes nothing when either argument is null.
            if (pcmProductConfig != null)
            {
                if (filePath != null)
                {
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(PCMProductConfiguration), types);

                    // Replaces any existing file; a failure during Serialize leaves the file
                    // truncated.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize PCM product configuration
                        serializer.Serialize(writer, pcmProductConfig);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion

        #region SAB product updates Deserializer

        /// <summary>
        /// DeserializeSABProductUpdatesConfig
        /// </summary>
        public SABProductConfiguration DeserializeSABProductUpdatesConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // A rejected file or a null catalog throws CatalogFileValidationException before the
            // file is opened.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            SABProductConfiguration deserializedConfig = null;

            if (filePath != null)
            {

                // The extra type list must stay in line with SerializeSABProductUpdatesConfig, or
                // files written there may fail to read here.
                Type[] types = new Type[] { typeof(HelpLink) };
                XmlSerializer deserializer = new XmlSerializer(typeof(SABProductConfiguration), types);

                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // The stream is closed when the using block exits, whether Deserialize
                    // succeeds or throws.
                    deserializedConfig = deserializer.Deserialize(stream) as SABProductConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeSABProductUpdatesConfig
        /// </summary>
        protected void SerializeSABProductUpdatesConfig(SABProductConfiguration sabProductConfig, string filePath)
        {
            // A null configuration or a null path means nothing is written and no exception is
            // raised.
            if (sabProductConfig != null)
            {
                if (filePath != null)
                {
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(SABProductConfiguration), types);

                    // CreateText overwrites the target, so the previous content is lost even if
                    // Serialize then fails.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize SAB product configuration
                        serializer.Serialize(writer, sabProductConfig);
                        writer.Flush();
                    }
                }
            }
        }
        #endregion

        #region GeneralProductUpdatesDeserializer

        /// <summary>
        /// DeserializeGeneralProductUpdatesConfig
        /// </summary>
        public GeneralProductUpdatesConfiguration DeserializeGeneralProductUpdatesConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // Checked against the catalog before parsing; a null catalogInfo always throws here.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            GeneralProductUpdatesConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // Same extra type list as SerializeGeneralProductUpdatesConfig, so the two methods
                // agree on the file format.
                Type[] types = new Type[] { typeof(HelpLink) };
                XmlSerializer deserializer = new XmlSerializer(typeof(GeneralProductUpdatesConfiguration), types);

                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // Parse errors surface as InvalidOperationException from Deserialize; the
                    // as-cast does not hide them.
                    deserializedConfig = deserializer.Deserialize(stream) as GeneralProductUpdatesConfiguration;
                }
            }
            return deserializedConfig;
        }

        /// <summary>
        /// SerializeGeneralProductUpdatesConfig
        /// </summary>
        protected void SerializeGeneralProductUpdatesConfig(GeneralProductUpdatesConfiguration generalProductConfig, string filePath)
        {
            // Silently skips writing when either the configuration or the path is null.
            if (generalProductConfig != null)
            {
                if (filePath != null)
                {
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(GeneralProductUpdatesConfiguration), types);

                    // Replaces the whole file. A partial write after an exception stays on disk as
                    // a truncated file.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize Main General Product Updates
                        serializer.Serialize(writer, generalProductConfig);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion

        #region ConnPackGroupVersionMapDeserializer


        /// <summary>
        /// DeserializeConnPackGroupVersionMapConfig
        /// </summary>
        public ConnPackGroupVersionMapConfiguration DeserializeConnPackGroupVersionMapConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // The catalog check runs before the path is tested for null, so a null path is still
            // passed to IsValidXml.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            ConnPackGroupVersionMapConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // HelpLink is registered as an extra type on both the read and the write side of
                // this configuration.
                Type[] types = new Type[] { typeof(HelpLink) };
                XmlSerializer deserializer = new XmlSerializer(typeof(ConnPackGroupVersionMapConfiguration), types);

                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // Deserialize reads from the start of the freshly opened stream; malformed
                    // content throws rather than returning null.
                    deserializedConfig = deserializer.Deserialize(stream) as ConnPackGroupVersionMapConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeConnPackGroupVersionMapConfig
        /// </summary>
        protected void SerializeConnPackGroupVersionMapConfig(ConnPackGroupVersionMapConfiguration connPckGrpVerMapConfig, string filePath)
        {
            // Does nothing when the configuration or the path is null.
            if (connPckGrpVerMapConfig != null)
            {
                if (filePath != null)
                {
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(ConnPackGroupVersionMapConfiguration), types);

                    // The target file is created or truncated before serialization begins.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize connectivity package group version map
                        serializer.Serialize(writer, connPckGrpVerMapConfig);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion ConnPackGroupVersionMapDeserializer

        #region PCM ConnPackDependencyMatrix

        /// <summary>
        /// DeserializePCMConnPackDependencyMatrixConfig
        /// </summary>
        public PCMConnPackDependencyMatrixConfiguration DeserializePCMConnPackDependencyMatrixConfig(string[] filePaths, CryptCatalogInfo catalogInfo)
        {
            // Stays null only when filePaths is null. An empty array yields a configuration whose
            // Products list is empty.
            PCMConnPackDependencyMatrixConfiguration deserializedConfig = null;

            if (filePaths != null)
            {
                // Created before any file is read, but only returned once every file has been read
                // without error.
                deserializedConfig = new PCMConnPackDependencyMatrixConfiguration();

                Type[] types = new Type[] { typeof(HelpLink) };
                // One serializer for IEDProducts is built once and reused for every file, since
                // each file holds a single IEDProducts root.
                XmlSerializer deserializer = new XmlSerializer(typeof(IEDProducts), types);


                // Collects results in the same order as filePaths, so the product entry at
                // position i comes from filePaths[i].
                var iedProductList = new List<IEDProducts>();

                // Each file represents one version of products config - each file is deserialized and the result is added to
                // the product configuration
                foreach (var file in filePaths)
                {
                    // Verify the contents of the file
                    VerifyCatalogFileConsistency(file, catalogInfo);

                    // Each file passes the catalog check just before it is opened. The first
                    // rejected or unreadable file throws, and everything read before it is
                    // discarded.
                    using (System.IO.FileStream stream = System.IO.File.OpenRead(file))
                    {
                        var iedProducts = deserializer.Deserialize(stream) as IEDProducts;
                        // Appended in file order, keeping list positions aligned with filePaths
                        // for the writer, which relies on the same alignment.
                        iedProductList.Add(iedProducts);
                    }
                }

                // Assigned only after the loop finishes, so a throw partway through never leaves a
                // partly filled configuration with the caller.
                deserializedConfig.Products = iedProductList;

            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializePCMConnPackDependencyMatrixConfig
        /// </summary>
        protected void SerializePCMConnPackDependencyMatrixConfig(PCMConnPackDependencyMatrixConfiguration pcmConnPackMatrixConfig, string[] filePaths)
        {

            // Nothing is written when the configuration or the path array is null.
            if (pcmConnPackMatrixConfig != null)
            {
                if (filePaths != null)
                {
                    // The writer uses the same root type and extra types as the reader, so each
                    // file it writes can be read back as one IEDProducts entry.
                    Type[] types = new Type[] { typeof(HelpLink) };

                    // Create serializer
                    XmlSerializer serializer = new XmlSerializer(typeof(IEDProducts), types);

                    // Products and filePaths are matched by position: filePaths[0] receives
                    // Products[0], filePaths[1] receives Products[1], and so on. If there are more
                    // paths than products, the indexer throws once the products run out, after the
                    // earlier files have already been written. Products beyond the last path are
                    // not written.
                    int gIedProductIndex = 0;
                    foreach (var filePath in filePaths)
                    {
                        // Create stream writer
                        using (var writer = System.IO.File.CreateText(filePath))
                        {
                            //Serialize products of one version
                            serializer.Serialize(writer, pcmConnPackMatrixConfig.Products[gIedProductIndex]);

                            // Flush the writer
                            writer.Flush();
                        }

                        gIedProductIndex++;
                    }

                }
            }
        }
        #endregion

        #region UM Updates Deserializer

        /// <summary>
        /// DeserializeUMUpdatesConfig
        /// </summary>
        public UpdateManagerUpdatesConfiguration DeserializeUMUpdatesConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // Null is returned when filePath is null.
            UpdateManagerUpdatesConfiguration deserializedConfig = null;

            // The file is held open with read-only sharing so it cannot be written or replaced
            // between the catalog check and parsing.
            using (System.IO.FileStream stream = filePath != null ? System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read) : null)
            {
                // With a null filePath no stream is opened; a using over null is allowed, and the
                // catalog check still receives the null path. With a missing file, File.Open
                // throws FileNotFoundException before any catalog check.
                VerifyCatalogFileConsistency(filePath, catalogInfo);

                if (filePath != null)
                {
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer deserializer = new XmlSerializer(typeof(UpdateManagerUpdatesConfiguration), types);
                    // Reads through the handle opened above instead of reopening filePath, so
                    // parsing happens while the same sharing restriction is still in force.
                    deserializedConfig = deserializer.Deserialize(stream) as UpdateManagerUpdatesConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeUMUpdatesConfig
        /// </summary>
        protected void SerializeUMUpdatesConfig(UpdateManagerUpdatesConfiguration umUpdateConfig, string filePath)
        {
            // Writes nothing when the configuration or the path is null.
            if (umUpdateConfig != null)
            {
                if (filePath != null)
                {
                    // Uses the same single extra type as DeserializeUMUpdatesConfig, so the two
                    // methods agree on the format.
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateManagerUpdatesConfiguration), types);

                    // CreateText replaces the file; it would fail if another handle were holding
                    // the file open without write sharing.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize UpdateManagerUpdatesConfiguration
                        serializer.Serialize(writer, umUpdateConfig);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion

        #region CP Version to IED Type mapping configuration Serializer

        /// <summary>
        /// SerializeConnpackVerIEDTypeMappingConfig
        /// </summary>
        protected void SerializeConnpackVerIEDTypeMappingConfig(ConnpackIEDTypeMappingConfiguration cpTypeDataMappingConfig, string filePath)
        {
            // A null configuration or a null path skips writing without an exception.
            if (cpTypeDataMappingConfig != null)
            {
                if (filePath != null)
                {
                    // HelpLink is the only extra type, which matches the reader below.
                    Type[] types = new Type[] { typeof(HelpLink) };
                    XmlSerializer serializer = new XmlSerializer(typeof(ConnpackIEDTypeMappingConfiguration), types);

                    // The existing file is truncated before Serialize runs, so after a failure a
                    // partial file is left in place. The reader then parses that file instead of
                    // using the hard-coded mapping.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize ConnpackIEDTypeMappingConfiguration
                        serializer.Serialize(writer, cpTypeDataMappingConfig);
                        writer.Flush();
                    }
                }
            }
        }


        /// <summary>
        /// DeserializeConnpackVerIEDTypeMappingConfig config
        /// </summary>
        public ConnpackIEDTypeMappingConfiguration DeserializeConnpackVerIEDTypeMappingConfig(string filePath, CryptCatalogInfo catalogInfo)
        {
            // The catalog check runs before the existence test, so the hard-coded mapping is only
            // reached if VerifyCatalogFileConsistency returns normally for the given path. A null
            // catalogInfo throws even when the file is absent.
            VerifyCatalogFileConsistency(filePath, catalogInfo);

            Type[] types = new Type[] { typeof(HelpLink) };
            XmlSerializer deserializer = new XmlSerializer(typeof(ConnpackIEDTypeMappingConfiguration), types);

            ConnpackIEDTypeMappingConfiguration deserializedIEDTypeMappingConfig;

            //Check to see if file exists
            if (System.IO.File.Exists(filePath))
            {
                //File already exists, deserialize the file

                using (System.IO.FileStream stream =
                System.IO.File.OpenRead(filePath))
                {
                    // Parse errors throw instead of falling back. Only an absent file, or a null
                    // or invalid path for which File.Exists returns false, leads to the hard-coded
                    // mapping.
                    deserializedIEDTypeMappingConfig = deserializer.Deserialize(stream) as ConnpackIEDTypeMappingConfiguration;
                }
            }
            else
            {
                //If file does not exist then return the hard coded mapping
                deserializedIEDTypeMappingConfig = FetchFromHardCodedConnpackIEDTypeMapping();
            }


            return deserializedIEDTypeMappingConfig;
        }

        /// <summary>
        /// FetchFromHardCodedConnpackIEDTypeMapping
        /// </summary>
        private ConnpackIEDTypeMappingConfiguration FetchFromHardCodedConnpackIEDTypeMapping()
        {
            // Builds a new object graph on every call, so a caller may change the result without
            // affecting later calls. The outer array has 65 slots, but only indices 0 to 12 are
            // filled below; the remaining slots stay null.
            var hardCodedCpVerToIEDTypeMappingConfig = new ConnpackIEDTypeMappingConfiguration()
            {
                FileVersion = "1.0.0.9",
                ConnpackIEDTypeMappingList = new ConnpackIEDTypeMapping[65]
            };

            // idx is advanced before each new mapping is stored, so it always holds the index of
            // the mapping being filled.
            int idx = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "IED_Names";

            // This mapping's inner array has 11 slots; seven of them, indices 0 to 6, are filled,
            // and the rest stay null.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[11];
            // Points at the next free slot in this mapping's inner array. It is incremented after
            // each entry except the last.
            int connPackVerAndIEDTypeIdx = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "10.1r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].IsDigitallySigned = true;
            // SupportedIEDTypesList is stored as one string, with several names separated by
            // semicolons.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_2_1";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_2_1";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;


            // This entry and the two after it leave IsDigitallySigned unset, so it keeps whatever
            // default ConnpackVersionAndIEDType gives it.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_1_1(RTU)";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;


            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_1_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "RedIRIS;670 Series";
            connPackVerAndIEDTypeIdx++;

            // No increment follows this final entry, which therefore sits at index 6.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].ConnPackVersion = "PCM600_1_1(RTU)";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdx].SupportedIEDTypesList = "670 Series";

            // Moves to the second outer slot for the next mapping.
            idx++;


            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Exclusive_IED_Names";

            // This mapping has 63 slots, of which twelve, indices 0 to 11, are filled below.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[63];
            // A separate counter starting at 0 for this mapping's inner array, advanced after each
            // entry except the last.
            int connPackVerAndIEDTypeIdxExclusive_IED_Names = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "NCC_6_3_0_7";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_2_1r2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;


            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_2_1r3";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_4_0";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;


            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_4_0SP2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_5_0";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_5_0SP1";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC650_2_0r2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "RedIRIS";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC650_2_0r3";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "RedIRIS";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC650_2_0r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "RedIRIS";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC650_2_0r5";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = true;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "RedIRIS";
            connPackVerAndIEDTypeIdxExclusive_IED_Names++;

            // The only entry in the fallback whose IsDigitallySigned is set explicitly to false;
            // every other entry that sets the flag sets it to true.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].ConnPackVersion = "weC670_1_2.3";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].IsDigitallySigned = false;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxExclusive_IED_Names].SupportedIEDTypesList = "670 Series";

            // Moves to the third mapping; the inner counter above is not advanced past this last
            // entry.
            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Connectivity Packages Supporting 64 Bit Installation";

            // From here on each mapping has a single-entry inner array with its own index variable
            // set to 0. Each of these entries sets only ConnPackVersion and Is64BitCompatible, so
            // IsDigitallySigned and SupportedIEDTypesList keep their defaults.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxConnpacks64Bit = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxConnpacks64Bit] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxConnpacks64Bit].ConnPackVersion = "10.1r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxConnpacks64Bit].Is64BitCompatible = true;


            // Indices 3 to 5 repeat the third mapping's single entry under different ConnpackName
            // values.
            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "CP600_2_3";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxCP600_2_3 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_3] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_3].ConnPackVersion = "10.1r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_3].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "CP600_2_2";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxCP600_2_2 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_2] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_2].ConnPackVersion = "10.1r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_2].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "CP600_2_1";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxCP600_2_1 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_1] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_1].ConnPackVersion = "10.1r4";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxCP600_2_1].Is64BitCompatible = true;


            // Index 5 is the last mapping that uses the same ConnPackVersion as indices 2 to 4.
            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            // Indices 6 to 12 all carry the same ConnPackVersion marked as 64-bit compatible; only
            // their ConnpackName differs.
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2_2";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_2 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2.1";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_1 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2.1.1";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_1_1 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_1] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_1].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_1].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2.1.2";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_1_2 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_2] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_2].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_2].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2.1.3";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_1_3 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_3] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_3].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_3].Is64BitCompatible = true;


            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2.1.4";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_1_4 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_4] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_4].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_1_4].Is64BitCompatible = true;


            // Index 12 is the last filled slot of the outer array.
            idx++;
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx] = new ConnpackIEDTypeMapping();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackName = "Relion_650_2_2_1";

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes = new ConnpackVersionAndIEDType[1];
            int connPackVerAndIEDTypeIdxRelion_650_2_2_1 = 0;

            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2_1] = new ConnpackVersionAndIEDType();
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2_1].ConnPackVersion = "PCM600_2_2";
            hardCodedCpVerToIEDTypeMappingConfig.ConnpackIEDTypeMappingList[idx].ConnpackVersionAndIEDTypes[connPackVerAndIEDTypeIdxRelion_650_2_2_1].Is64BitCompatible = true;

            // Returned without being written to disk, so the file remains absent and this mapping
            // is rebuilt on each call that finds no file.
            return hardCodedCpVerToIEDTypeMappingConfig;
        }
        #endregion


        #region UpdateManager Setting Config Deserializer

        /// <summary>
        /// DeserializeUpdateManagerSettingsConfig
        /// </summary>
        public UpdateManagerSettingConfiguration DeserializeUpdateManagerSettingsConfig(string filePath)
        {
            // Returned as null when filePath is null, without touching the disk.
            UpdateManagerSettingConfiguration deserializedConfig = null;

            if (filePath != null)
            {
                // No extra types are registered, and no catalog check is made, so the settings
                // file is parsed as found.
                XmlSerializer deserializer = new XmlSerializer(typeof(UpdateManagerSettingConfiguration));

                // A missing file throws FileNotFoundException; the stream is closed on both
                // success and failure.
                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    // Malformed content throws InvalidOperationException from Deserialize rather
                    // than yielding null.
                    deserializedConfig = deserializer.Deserialize(stream) as UpdateManagerSettingConfiguration;
                }
            }

            return deserializedConfig;
        }

        /// <summary>
        /// SerializeUpdateManagerSettingsConfig
        /// </summary>
        public void SerializeUpdateManagerSettingsConfig(UpdateManagerSettingConfiguration updateManagerSettingConfig, string filePath)
        {
            // This public writer returns silently when the configuration or the path is null.
            if (updateManagerSettingConfig != null)
            {
                if (filePath != null)
                {
                    // Built with the same root type and no extra types, matching
                    // DeserializeUpdateManagerSettingsConfig.
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateManagerSettingConfiguration));

                    // The settings file is created or truncated before serialization, so a failure
                    // partway through leaves a partial file that the reader will then fail to
                    // parse.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize Main UpdateManagerSettingConfiguration
                        serializer.Serialize(writer, updateManagerSettingConfig);
                        writer.Flush();
                    }
                }
            }
        }
        #endregion


        #region Install Report

        /// <summary>
        /// DeserializeInstallReport
        /// </summary>
        public InstallReport DeserializeInstallReport(string filePath)
        {
            // Null is returned for a null path; no catalog check is made for install reports.
            InstallReport deserializedInstallReport = null;

            if (filePath != null)
            {
                // ConnpackDetails is registered as an extra type on both the read and the write
                // side, so reports written by SerializeInstallReport can be read back here.
                Type[] types = new Type[] { typeof(ConnpackDetails) };
                XmlSerializer deserializer = new XmlSerializer(typeof(InstallReport), types);

                // OpenRead throws for a missing file. Parse failures throw from Deserialize, and
                // the stream is closed either way.
                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    deserializedInstallReport = deserializer.Deserialize(stream) as InstallReport;
                }
            }

            return deserializedInstallReport;
        }

        /// <summary>
        /// SerializeInstall report
        /// </summary>
        public void SerializeInstallReport(InstallReport installReport, string filePath)
        {
            // A null report or a null path means nothing is written.
            if (installReport != null)
            {
                if (filePath != null)
                {
                    // Must list the same extra type as DeserializeInstallReport; an unlisted type
                    // that is not declared would make Serialize throw InvalidOperationException.
                    Type[] types = new Type[] { typeof(ConnpackDetails) };
                    XmlSerializer serializer = new XmlSerializer(typeof(InstallReport), types);

                    // Replaces any earlier report at filePath; its old content is lost as soon as
                    // the file is opened.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                    {
                        //Serialize Main InstallReport
                        serializer.Serialize(writer, installReport);
                        writer.Flush();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Checks file consistency
        /// </summary>
        /// <param name="filepath">the filepath</param>
        /// <param name="catalogInfo">the catalog the file is checked against</param>
        /// <exception cref="CatalogFileValidationException">Thrown in case no catalog is given or the hash does not correspond to the file contents</exception>
        private void VerifyCatalogFileConsistency(string filepath, CryptCatalogInfo catalogInfo)
        {
            // A null catalog is treated as a validation failure rather than as skipping the check,
            // so every caller of this method needs a catalog to read anything.
            if (catalogInfo == null)
            {
                // The exception message is built from the Dyn_PCMUpdateManagerBL format with the
                // path filled in, so a null path gives a message with an empty slot.
                throw new CatalogFileValidationException(string.Format(Dyn_PCMUpdateManagerBL.InvalidCatalogFileValidation, filepath));
            }

            // Whether the file is acceptable is decided entirely by CryptCatalogInfo.IsValidXml
            // for this path. Any exception it throws itself propagates unchanged.
            if (!catalogInfo.IsValidXml(filepath))
            {
                // A false result becomes CatalogFileValidationException carrying the path, and the
                // calling reader never opens the file for parsing.
                throw new CatalogFileValidationException(string.Format(Dyn_PCMUpdateManagerBL.FileHasInvalidHashValidation, filepath));
            }
        }
    }
}
