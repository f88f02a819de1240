/*
 * Keeps each product's connectivity package list in a dictionary keyed by product name, and reads
 * or writes the whole set as one XML file. XmlSerializer reaches the dictionary only through the
 * ConnPackLists array property. Writing goes through its getter and reading through its setter.
 * Serialize and Deserialize take a named system mutex before touching the file, so processes using
 * the same mutex name wait for each other's reads and writes.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.IO;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Represents the products and the connectivity pack lists attached to them.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability","CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "connPack", Justification = "Earlier approved.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Earlier approved.")]
    [XmlRoot("ConnPackConfiguration")]
    [System.Serializable]
    public class ProductList
    {
        /// <summary>
        /// Keyed by ProductName. Add keeps the first list for a name, while the ConnPackLists
        /// setter throws on a repeated name.
        /// </summary>
        private Dictionary<string, ConnPackList> connPackList = new Dictionary<string, ConnPackList>();

        /// <summary>Constructor for XML Deserialization</summary>
        public ProductList()
        { }

        public ConnPackList[] ConnPackLists
        {
            get
            {
                // Each get copies into a new array, so changing the returned array leaves the
                // dictionary unchanged, though its elements are the same objects. The order
                // follows dictionary enumeration.
                ConnPackList[] realConnPackList = new ConnPackList[connPackList.Count];
                this.connPackList.Values.CopyTo(realConnPackList, 0);

                return realConnPackList;
            }
            set
            {
                // Setting replaces every entry. A null or repeated ProductName in value, such as
                // two lists named "PCM600", makes Dictionary.Add throw.
                this.connPackList = new Dictionary<string, ConnPackList>();

                foreach (ConnPackList connPack in value)
                {
                    this.connPackList.Add(connPack.ProductName, connPack);
                }
            }
        }

        /// <summary>Returns a specific ConnPackList of the given product name.</summary>
        /// <param name="productName">Name of the product. Example 'PCM600'.</param>
        public ConnPackList GetItemByName(string productName)
        {
            // A missing product yields null rather than a KeyNotFoundException.
            if (this.connPackList.ContainsKey(productName))
            {
                return this.connPackList[productName];
            }

            return null;
        }

        /// <summary> Adds the configuration file entry corresponding to the passed product. </summary>
        /// <param name="list">Product with its connpack list to be added.</param>
        public void Add(ConnPackList list)
        {
            // A list whose product name is already present is ignored without error, so the first
            // one added stays.
            if (!this.connPackList.ContainsKey(list.ProductName))
            {
                this.connPackList.Add(list.ProductName, list);
            }
        }

        /// <summary>Removes the configuration file entry corresponding to the passed product.</summary>
        /// <param name="productName">Name of the product. Example 'PCM600'.</param>
        /// <remarks>Silently fails if the specified name does not exist in the XML file.</remarks>
        public void Remove(string productName)
        {
            if (this.connPackList.ContainsKey(productName))
            {
                this.connPackList.Remove(productName);
            }
        }

        /// <summary>
        /// Reference: http://www.codeproject.com/KB/dotnet/XML__Serialization.aspx
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "null value checked")]
        public static void Serialize(string fileName, ProductList data)
        {
            bool isMyMutexInitiallyOwned;
            // The mutex is shared by name across processes and created unowned, so the WaitOne
            // below is what takes it.
            var connPackListMutex = new Mutex(false, Definitions.SerializationMutexName, out isMyMutexInitiallyOwned);

            try
            {
                // Blocks with no timeout until no other holder of the mutex is reading or writing.
                connPackListMutex.WaitOne();
                // This StreamWriter constructor creates the file or overwrites an existing one.
                using (StreamWriter outWriter = new StreamWriter(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ProductList));
                    serializer.Serialize(outWriter, data);
                    outWriter.Flush();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Released in finally so that a failed write does not leave other readers and
                // writers waiting.
                connPackListMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reference: http://www.codeproject.com/KB/dotnet/XML__Serialization.aspx
        /// </summary>
        public static ProductList Deserialize(string fileName)
        {
            bool isMyMutexInitiallyOwned;

            var connPackListMutex = new Mutex(false, Definitions.SerializationMutexName, out isMyMutexInitiallyOwned);

            try
            {
                connPackListMutex.WaitOne();
                XmlSerializer deserializer = new XmlSerializer(typeof(ProductList));
                // A missing file returns null without reading anything.
                if (File.Exists(fileName))
                {
                    StreamReader inStream = null;
                    ProductList productListInStream = null;
                    try
                    {
                        inStream = File.OpenText(fileName);
                        productListInStream = (ProductList)deserializer.Deserialize(inStream);
                        inStream.Close();

                        // The finally block still releases the mutex after this return.
                        return productListInStream;
                    }
                    catch (Exception)
                    {
                        // Any open or parse failure closes the stream if it was opened and falls
                        // through to the null return below. Callers therefore get null for both a
                        // missing file and an unreadable one.
                        if (inStream != null)
                        {
                            inStream.Close();
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                connPackListMutex.ReleaseMutex();
            }

            return null;

        }
    }
}
