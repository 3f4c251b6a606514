/*
 * Builds an ASP.NET site map document, a siteMap element in the site map schema namespace, from an
 * entity model. The model constructor files each entity's node under a group node chosen from the
 * entity's group name. It puts the DbFunctions entity and the ungrouped-forms node directly under
 * Home, adds a Tools branch when the model has site nodes, prunes invalid children of Home and
 * each group, and wraps everything in one nameless root node. ASPSiteMapNode is the nested
 * siteMapNode element, built from explicit values, from a SiteNode, or from an entity plus its
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class ASPSitemap : MarkUp
    {
        /// <summary>
        /// 
        /// </summary>
        public const string NAME_HOME = "Home";
        /// <summary>
        /// 
        /// </summary>
        public const string NAME_TASKS_UNGROUPED = "*Ungrouped Tasks";
        /// <summary>
        /// 
        /// </summary>
        public const string NAME_UNGROUPED_GROUP = "*Ungrouped Forms";
        /// <summary>
        /// 
        /// </summary>
        public const string DESC_TASKS_UNGROUPED = "Tasks that were not assigned parent objects. It is recommended that you assign all tasks to parent objects";

        private string _MarkUpElementName = "siteMap";
        /// <summary>
        /// 
        /// </summary>
        public override string MarkUpElementName
        {
            get
            {
                return _MarkUpElementName;
            }
            set
            {
                _MarkUpElementName = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string XMLNS
        {
            get
            {
                return GetAttributeValue("xmlns");
            }
            set
            {
                SetAttributeValue("xmlns", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string IdentityAttributeName
        {
            get
            {
                // Returns null, so the siteMap element has no identity attribute, unlike its
                // nodes, which are identified by url.
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public class ASPSiteMapNode : MarkUp
        {
            /// <summary>
            /// 
            /// </summary>
            public override string IdentityAttributeName
            {
                get
                {
                    return "url";
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public string Title
            {
                get
                {
                    return GetAttributeValue("title");
                }
                set
                {
                    SetAttributeValue("title", value);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public string Url
            {
                get
                {
                    return GetAttributeValue("url");
                }
                set
                {
                    SetAttributeValue("url", value);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public string Description
            {
                get
                {
                    // Reads the attribute and copies the value into base.Description, so the base
                    // property follows whatever the attribute holds; the setter writes both.
                    base.Description = GetAttributeValue("description");
                    return base.Description;
                }
                set
                {
                    base.Description = value;
                    SetAttributeValue("description", value);
                }
            }

            private string _MarkUpElementName = "siteMapNode";
            /// <summary>
            /// 
            /// </summary>
            public override string MarkUpElementName
            {
                get
                {
                    return _MarkUpElementName;
                }
                set
                {
                    _MarkUpElementName = value;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            public ASPSiteMapNode()
            {
                // Every node, including those built by the other constructors, is written with
                // automatic XML indentation.
                this.WritingStyle = WritingStyles.XmlAutoIndent;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="title"></param>
            /// <param name="url"></param>
            /// <param name="description"></param>
            public ASPSiteMapNode(string title, string url, string description)
                : this()
            {
                this.Title = title;
                // A null url adds no url attribute, while an empty string is still stored, as for
                // the Tools nodes.
                if (url != null)
                {
                    this.Url = url;
                }
                if (!string.IsNullOrEmpty(description))
                {
                    this.Description = description;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="e"></param>
            /// <param name="em"></param>
            public ASPSiteMapNode(Entity e, EntityModel em)
                : this()
            {
                // The entity named DbFunctions, in any case, gets the ungrouped-tasks title; the
                // model constructor checks for this title to move the node under Home.
                if (string.Equals(e.ShortName, "DbFunctions", StringComparison.OrdinalIgnoreCase))
                {
                    this.Title = NAME_TASKS_UNGROUPED;
                }
                else
                {
                    this.Title = CLRNamingManager.ExpandWordToSentenceByCapitalization(e.ShortName);
                }
                if (!string.IsNullOrEmpty(e.Description))
                {
                    this.Description = e.Description;
                }
                // Each page recorded for this entity becomes a child whose url is the page path
                // prefixed with "~/", e.g. path "Customer/Edit.aspx" gives "~/Customer/Edit.aspx";
                // the entity node itself gets no url.
                List<SiteNode> siteNodes = SiteNode.GetEntitySiteNodes(em.SiteNodes, e.Name);
                foreach (SiteNode s in siteNodes)
                {
                    Children.Add(new ASPSiteMapNode(
                        CLRNamingManager.ExpandWordToSentenceByCapitalization(s.Title), 
                        string.Format("~/{0}", s.Path), 
                        s.Description));
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="siteNode"></param>
            /// <returns></returns>
            public static ASPSiteMapNode Convert(SiteNode siteNode)
            {
                // Unlike entity pages, a SiteNode converted here keeps its Path as the url with no
                // "~/" prefix added.
                return siteNode == null ? null : new ASPSiteMapNode(siteNode.Title, siteNode.Path, siteNode.Description);
            }

            ///<summary>
            ///
            ///</summary>
            protected internal override void CheckValidity()
            {
                base.CheckValidity();
                // A node with neither a url nor children, such as an empty group header, is marked
                // invalid; a node already invalid from the base check stays invalid.
                if(IsValid && string.IsNullOrEmpty(Url) && Children.Count == 0)
                {
                    IsValid = false;
                }
            }
        }

        /// <summary>
        /// Default Construtor
        /// </summary>
        public ASPSitemap()
        {
        }

        /// <summary>
        /// Creates a sitemap for an entity model
        /// </summary>
        /// <param name="em"></param>
        public ASPSitemap(EntityModel em)
        {
            ActivityMessages = new ActivityMessages<string>();

            // The ASP.NET site map namespace, written as the xmlns attribute of the root element.
            this.XMLNS = "http://schemas.microsoft.com/AspNet/SiteMap-File-1.0";
            // Home links to ~/Default.aspx and is described by the model's Description attribute,
            // ": ", then its Title attribute, e.g. "Order system: Orders".
            ASPSiteMapNode homeNode = new ASPSiteMapNode() { 
                Name = NAME_HOME, 
                Title = NAME_HOME, 
                Url = "~/Default.aspx",
                Description = new StringBuilder(50).Append(em.GetAttributeValue(WellKnownAttributes.Description)).Append(": ").Append(em.GetAttributeValue(WellKnownAttributes.Title)).ToString()
            };

            // The ungrouped-forms node has no url, so it is attached under Home only if some
            // entity lands in it.
            ASPSiteMapNode ungroupedNode = new ASPSiteMapNode()
            {
                Name = NAME_UNGROUPED_GROUP,
                Title = NAME_UNGROUPED_GROUP,
                Description = "Forms derived from objects that have not been grouped. It is recommended that you group all objects"
            };

            bool ungroupedContent = false;
            ASPSiteMapNode superRoot = new ASPSiteMapNode();
            // Top-level group nodes in order of first use, starting with Home; the ungrouped-forms
            // node is kept out of this list and goes under Home instead.
            List<ASPSitemap.ASPSiteMapNode> parents = new List<ASPSitemap.ASPSiteMapNode>();
            parents.Add(homeNode);
            foreach (Entity e in em.Entities)
            {
                ASPSiteMapNode parentNode;
                string groupName = SiteNode.GetUIGroupName(e.GroupName);
                // An empty group name or the literal "UngroupedForms" sends the entity to the
                // ungrouped-forms node.
                if (string.IsNullOrEmpty(groupName) || groupName == "UngroupedForms")
	            {
                    parentNode = ungroupedNode;
                    ungroupedContent = true;
	            }
                else if (NAME_HOME.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                {
                    parentNode = homeNode;
                }
                else
                {
                    // Groups are matched by Name case-sensitively, unlike the Home check above, so
                    // "Sales" and "sales" produce two group nodes.
                    parentNode = parents.Find(p => p.Name.Equals(groupName, StringComparison.Ordinal));
                    if (parentNode == null)
                    {
                        parentNode = new ASPSiteMapNode() { Name = groupName, Title = CLRNamingManager.ExpandWordToSentenceByCapitalization(groupName) };
                        parents.Add(parentNode);
                    }
                }
                ASPSiteMapNode entityNode = new ASPSiteMapNode(e, em);
                // The DbFunctions node goes under Home whatever its group, and its description is
                // replaced with the ungrouped-tasks advice.
                if (entityNode.Title != NAME_TASKS_UNGROUPED)
                {
                    parentNode.Children.Add(entityNode);
                }
                else
                {
                    homeNode.Children.Add(entityNode);
                    entityNode.Description = DESC_TASKS_UNGROUPED;
                }
            }
            if (ungroupedContent)
            {
                homeNode.Children.Add(ungroupedNode);
            }
            // The Tools branch is added only when the model has a site node list, since
            // AddTheToolsNodes searches that list.
            if (em.SiteNodes != null)
            {
                AddTheToolsNodes(em, homeNode);
            }
            this.Children.Add(new TEXTNewLine());
            // Invalid children are pruned from Home and from each group before the groups are
            // attached; under CheckValidity an entity node with no pages, having neither url nor
            // children, is invalid.
            parents.ForEach(p => p.Children.RemoveInvalidElements());
            parents.ForEach(n => superRoot.Children.Add(n));
            // The siteMap element gets a single root node holding Home and every group, after the
            // newline added above.
            this.Children.Add(superRoot);
            this.ChildSeparator = Environment.NewLine;
            // The XML declaration and a newline are written before the siteMap element itself.
            this.PreWriteList.Add(new XMLDeclaration());
            this.PreWriteList.Add(new TEXTNewLine());
        }

        /// <summary>
        /// Adds the Tools branch under Home, with Developers and Business below it, filled from the
        /// model's site nodes.
        /// </summary>
        private static void AddTheToolsNodes(EntityModel em, ASPSiteMapNode homeNode)
        {
            // Tools, Developers and Business get empty urls; Tools always has its two children,
            // while Developers or Business stay empty unless matching site nodes are found.
            ASPSiteMapNode toolsRoot = new ASPSiteMapNode("Tools", "", "");
            ASPSiteMapNode developerTools = new ASPSiteMapNode("Developers", "", "Developers tools");
            ASPSiteMapNode businessTools = new ASPSiteMapNode("Business", "", "Business tools");
            toolsRoot.Children.Add(developerTools);
            toolsRoot.Children.Add(businessTools);
            homeNode.Children.Add(toolsRoot);
            // Only site nodes with this fixed EntityName are tool pages; each goes under Business
            // or Developers by its view type, and any other view type is skipped.
            em.SiteNodes.FindAll(node=> node.EntityName == "0F51301D829FC427DA267005B2952682D")
                .ForEach(rootNode =>
            {
                switch (rootNode.ViewType)
                {
                    case ASPViewTypes.BusinessTool:
                        businessTools.Children.Add(ASPSiteMapNode.Convert(rootNode));
                        break;
                    case ASPViewTypes.DeveloperTool:
                        developerTools.Children.Add(ASPSiteMapNode.Convert(rootNode));
                    break;
                }
            }
                );
        }
    }
}
