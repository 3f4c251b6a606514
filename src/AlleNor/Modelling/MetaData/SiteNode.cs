/*
 * Describes one node of a generated site map: a titled path for a given view type and entity, with
 * its name stored on the base class. Static helpers filter nodes by entity, pick the UI group
 * label for an entity group and give the root path of a tool view type.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using AlleNor;

namespace AlleNor.Modelling.MetaData
{
    [Serializable]
    public class SiteNode: Attribute
    {
        /// <summary>
        /// Reserved node name constants. NAME_UNGROUPED_FORMS is the group label used when no
        /// entity group name is given.
        /// </summary>
        public const string NAME_ROOTENTITY = "0F51301D829FC427DA267005B2952682D";
        public const string NAME_UNGROUPED_FORMS = "UngroupedForms";

        private string _Title;
        private string _Path;
        private ASPViewTypes _ViewType;
        private string _EntityName;

        [XmlAttribute]
        public ASPViewTypes ViewType
        {
            get { return _ViewType; }
            set { _ViewType = value; }
        }

        [XmlAttribute]
        public string EntityName
        {
            get { return _EntityName; }
            set { _EntityName = value; }
        }

        [XmlAttribute]
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        [XmlAttribute]
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public SiteNode(string name, string title, string path, ASPViewTypes viewType, string entityName)
        {
            // Every string argument must be non-null and non-empty; viewType is not checked.
            InputValidator.ArgumentNullOrEmptyCheck(name, "name");
            InputValidator.ArgumentNullOrEmptyCheck(title, "title");
            InputValidator.ArgumentNullOrEmptyCheck(path, "path");
            InputValidator.ArgumentNullOrEmptyCheck(entityName, "entityName");

            // Name is stored through the inherited property rather than a field of this class.
            Name = name;
            _Title = title;
            _Path = path;
            _EntityName = entityName;
            _ViewType = viewType;
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization; no argument checks apply to nodes
        /// built this way.
        /// </summary>
        public SiteNode()
        {
        }


        // ***************************
        // * Static Methods Follow *
        // ***************************

        /// <summary>
        /// If the entityGroupName is null or empty, return "UngroupedForms",
        /// else return the friendly name of the entity group
        /// </summary>
        public static string GetUIGroupName(string entityGroupName)
        {
            string uiEntityGroupName;

            if (!string.IsNullOrEmpty(entityGroupName))
            {
                uiEntityGroupName = EntityGroup.GetFriendlyGroupName(entityGroupName);
            }
            else
            {
                uiEntityGroupName = NAME_UNGROUPED_FORMS;
            }

            return uiEntityGroupName;
        }

        public static List<SiteNode> GetEntitySiteNodes(List<SiteNode> allSiteNodes, string entityName)
        {
            // Returns a new list, empty when nothing matches. Entity names are compared ordinally,
            // so case must match exactly.
            return allSiteNodes.FindAll(delegate(SiteNode sn)
                {
                    return string.Equals(sn._EntityName, entityName, StringComparison.Ordinal);
                });
        }

        /// <summary>
        /// Gives fixed relative paths for the developer and business tool types. EntitySpecificTool
        /// returns a format string with two placeholders for the caller to fill, and every other
        /// view type gives null.
        /// </summary>
        public static string GetRootPaths(ASPViewTypes viewType)
        {
            switch (viewType)
            {
                case ASPViewTypes.DeveloperTool:
                    return "Tools/Developers";
                case ASPViewTypes.BusinessTool:
                    return "Tools/Business";
                case ASPViewTypes.EntitySpecificTool:
                    return "{0}/{1}/Tools";
                default:
                    break;
            }
            return null;
        }

    }
}
