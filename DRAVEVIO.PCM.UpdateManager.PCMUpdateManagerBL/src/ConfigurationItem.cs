/*
 * Holds one configuration entry's identifiers, version, build number, status, variant and type,
 * plus a list of child entries, so entries can form a tree. The properties just read and write
 * private fields. The copy method duplicates a single entry without its children.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public class ConfigurationItem : IConfigurationItem
    {
        /// <summary>
        /// Starts as an empty list, so a new item can take children without a null check.
        /// </summary>
        private List<IConfigurationItem> _childItems = new List<IConfigurationItem>();
        private string _id;
        private string _displayName;
        private string _name;
        private Version _version;
        private int _buildNumber;
        private string _status;
        private string _variant;
        private UpdateItemType _type;

        public List<IConfigurationItem> ChildItems
        {
          get { return _childItems; }
          set { _childItems = value; }
        }

        public UpdateItemType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Version Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public int BuildNumber
        {
            get { return _buildNumber; }
            set { _buildNumber = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string Variant
        {
            get { return _variant; }
            set { _variant = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public ConfigurationItem CreateConfigurationItemCopy()
        {
          // MemberwiseClone copies each field value, so the copy shares the same Version object
          // and, until the next line, the same child list.
          ConfigurationItem configurationItemCopy = (ConfigurationItem)MemberwiseClone();
          // Gives the copy its own empty list, so children added to the copy don't affect the
          // original.
          configurationItemCopy.ChildItems = new List<IConfigurationItem>();
          return configurationItemCopy;
        }
    }
}
