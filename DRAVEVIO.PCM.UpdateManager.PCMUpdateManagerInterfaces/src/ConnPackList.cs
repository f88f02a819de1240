using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Represents a single product and the connectivity pack list attached to it.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Earlier approved.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Earlier approved.")]
    [System.Serializable]
    public class ConnPackList
    {
        /// <summary>"PCM600" or "Analysis Board Manager", etc.</summary>
        [XmlAttribute(AttributeName = "ProductName")]
        public string ProductName;

        /// <summary>To map a single product with multiple connpacks.</summary>
        [XmlElement(ElementName = "UnmanagedConnPacks")]
        public Boolean UnManagedConnPacks = false;


        /// <summary>
        /// Keyed by ConnPack.Name, so the list holds at most one package per name. The dictionary
        /// does not keep a defined order, so the array order is not guaranteed.
        /// </summary>
        private Dictionary<string, ConnPack> connPacks = new Dictionary<string, ConnPack>();

        public ConnPackList()
        { }

        public ConnPackList(string productName)
        {
            ProductName = productName;
        }


        /// <summary>
        /// XmlSerializer writes this public array, not the private dictionary. The getter builds a
        /// new array each time, so replacing array slots does not change the list. The ConnPack
        /// objects themselves are shared.
        /// </summary>
        public ConnPack[] ConnPacks
        {
            get
            {
                ConnPack[] realConnPacks = new ConnPack[connPacks.Count];
                this.connPacks.Values.CopyTo(realConnPacks, 0);

                return realConnPacks;
            }
            set
            {
                // The setter replaces every existing entry. Two packages with the same Name in the
                // array make Dictionary.Add throw ArgumentException. A null array throws when the
                // loop starts.
                this.connPacks = new Dictionary<string, ConnPack>();

                foreach (ConnPack connPackItem in value)
                {
                    this.connPacks.Add(connPackItem.Name, connPackItem);
                }
            }
        }

        /// <summary>Get the connpack from connpack name from the connpack list. </summary>
        /// /// <param name="connPackName">Name of the connpack</param>
        public ConnPack GetItemByName(string connPackName)
        {
            if (this.connPacks.ContainsKey(connPackName))
            {
                return this.connPacks[connPackName];
            }

            // Returns null when the name is absent. A null name throws from ContainsKey.
            return null;
        }

        /// <summary> Adds the passed Connpack details into the collection of Connpack With Version </summary>
        /// <param name="connPack">Connpack With Version</param>
        public void Add(ConnPack connPack)
        {
            // The first entry for a name is kept. A later Add with the same name is ignored
            // silently, so it cannot be used to update a version.
            if (!this.connPacks.ContainsKey(connPack.Name))
            {
                this.connPacks.Add(connPack.Name, connPack);
            }
        }

        /// <summary>Remove a connpack from connpack list by name. </summary>
        /// /// <param name="connPackName">connPackName</param>
        public void Remove(string connPackName)
        {
            if (this.connPacks.ContainsKey(connPackName))
            {
                this.connPacks.Remove(connPackName);
            }
        }
    }
}
