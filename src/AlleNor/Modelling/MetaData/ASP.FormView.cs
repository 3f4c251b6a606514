/*
 * Builds the markup tree for an ASP.NET FormView that shows, edits and inserts one record of a
 * business class described by a RuntimeClass and an EntityModel. The constructor hands everything
 * to Init. Init walks the class's properties once and fills three templates in step: edit, insert
 * and item. It then adds the command and action links, the empty-data template and, for collection
 * properties, grids of child rows built by AddGridsForCollectionFields. Most markup attributes are
 * stored through the base class's GetAttributeValue and SetAttributeValue under their markup
 * names. Init also records the active fields and, on the business class itself, its related parent
 * fields and classes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
    //<asp:FormView id="Id" CssClass="cssClass" runat="server" AllowPaging="AllowPaging" BackImageUrl="BackImageUrl" Caption="Caption" CaptionAlign="Top|Bottom|Left|Right|NotSet" CellPadding="CellPadding" CellSpacing="CellSpacing" DataKeyNames="DataKeyNames" DefaultMode="ReadOnly|Edit|Insert" Enabled="True|False" EnableModelValidation="True|False" EnableTheming="True|False" EnableViewState="True|False" ForeColor="Hex/Html Color Name" EmptyDataText="EmptyDataText" FooterText="FooterText" GridLines="GridLines" HeaderText="HeaderText" HorizontalAlign="HorizontalAlign" PageIndex="PageIndex" SkinID="SkinID" UpdateMethod="UpdateMethod" Visible="True|False">
    // HTML
    // </asp:FormView>
    public class ASPFormView : ASPDataBoundControl
    {
        #region PublicConstants
        #endregion

        #region PrivateConstants
        /// <summary>
        /// Name of the placeholder at the top of the item template. Init fills it with the Edit,
        /// Delete and New link buttons according to the methods the data source offers.
        /// </summary>
        private const string ID_COMMAND_CONTROLS_PLACEHOLDER = "cmdControlPlaceHolder";
        #endregion

        #region PrivateVariables
        /// <summary>
        /// Entity model set from the constructor argument. Init,
        /// AssignRelatedParentFieldsAndClassesForActiveField and AddGridsForCollectionFields use it
        /// to look up properties and parent or child entities by name.
        /// </summary>
        private EntityModel _EntityModel;
        private string _MarkUpElementName = "asp:FormView";
        private string _GroupName;
        /// <summary>
        /// Static, so one value is shared by every ASPFormView. Init passes it to each
        /// item-template control, so it must be assigned before a form view is constructed.
        /// </summary>
        private static string _FileNameFormat;
        #endregion

        #region PublicVariables
        /// <summary>
        /// Encapsulated fields of every property that has one, in property order. This includes
        /// entity-collection fields. It is rebuilt from scratch by each Init call.
        /// </summary>
        private List<ClassField> _ActiveFields;
        #endregion

        #region Properties
        public List<ClassField> ActiveFields
        {
            get { return _ActiveFields; }
        }
        /// <summary>
        /// Get full type name for the control, like "System.Web.UI.WebControls.FormView"
        /// </summary>
        public override string FullTypeName
        {
            // Fills in the WebControls FormView type name the first time the base value is null.
            // Later reads return whatever the base holds, including a value set elsewhere.
            get
            {
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.FormView";
                }
                return base.FullTypeName;
            }
        }

        /// <summary>
        /// FileNameFormat
        /// </summary>
        public static string FileNameFormat
        {
            get { return _FileNameFormat; }
            set { _FileNameFormat = value; }
        }

        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        /// <summary>
        /// OnItemCreated
        /// </summary>
        public string OnItemCreated
        {
            // Event-handler attributes use lower-case markup names, while the layout attributes
            // below keep the casing of the markup element.
            get
            {
                return GetAttributeValue("onitemcreated");
            }
            set
            {
                SetAttributeValue("onitemcreated", value);
            }
        }
        /// <summary>
        /// OnItemUpdating
        /// </summary>
        public string OnItemUpdating
        {
            get
            {
                return GetAttributeValue("onitemupdating");
            }
            set
            {
                SetAttributeValue("onitemupdating", value);
            }
        }
        /// <summary>
        /// OnItemInserting
        /// </summary>
        public string OnItemInserting
        {
            get
            {
                return GetAttributeValue("oniteminserting");
            }
            set
            {
                SetAttributeValue("oniteminserting", value);
            }
        }
        /// <summary>
        /// AllowPaging
        /// </summary>
        public string AllowPaging
        {
            get
            {
                return GetAttributeValue("AllowPaging");
            }
            set
            {
                SetAttributeValue("AllowPaging", value);
            }
        }
        /// <summary>
        /// BackImageUrl
        /// </summary>
        public string BackImageUrl
        {
            get
            {
                return GetAttributeValue("BackImageUrl");
            }
            set
            {
                SetAttributeValue("BackImageUrl", value);
            }
        }
        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return GetAttributeValue("Caption");
            }
            set
            {
                SetAttributeValue("Caption", value);
            }
        }
        /// <summary>
        /// CaptionAlign
        /// </summary>
        public string CaptionAlign
        {
            get
            {
                return GetAttributeValue("CaptionAlign");
            }
            set
            {
                SetAttributeValue("CaptionAlign", value);
            }
        }
        /// <summary>
        /// CellPadding
        /// </summary>
        public string CellPadding
        {
            get
            {
                return GetAttributeValue("CellPadding");
            }
            set
            {
                SetAttributeValue("CellPadding", value);
            }
        }
        /// <summary>
        /// CellSpacing
        /// </summary>
        public string CellSpacing
        {
            get
            {
                return GetAttributeValue("CellSpacing");
            }
            set
            {
                SetAttributeValue("CellSpacing", value);
            }
        }
        /// <summary>
        /// DataKeyNames
        /// </summary>
        public string DataKeyNames
        {
            get
            {
                return GetAttributeValue("DataKeyNames");
            }
            set
            {
                SetAttributeValue("DataKeyNames", value);
            }
        }
        /// <summary>
        /// DefaultMode
        /// </summary>
        public string DefaultMode
        {
            get
            {
                return GetAttributeValue("DefaultMode");
            }
            set
            {
                SetAttributeValue("DefaultMode", value);
            }
        }
        /// <summary>
        /// EmptyDataText
        /// </summary>
        public string EmptyDataText
        {
            get
            {
                return GetAttributeValue("EmptyDataText");
            }
            set
            {
                SetAttributeValue("EmptyDataText", value);
            }
        }
        /// <summary>
        /// FooterText
        /// </summary>
        public string FooterText
        {
            get
            {
                return GetAttributeValue("FooterText");
            }
            set
            {
                SetAttributeValue("FooterText", value);
            }
        }
        /// <summary>
        /// GridLines
        /// </summary>
        public string GridLines
        {
            get
            {
                return GetAttributeValue("GridLines");
            }
            set
            {
                SetAttributeValue("GridLines", value);
            }
        }
        /// <summary>
        /// HeaderText
        /// </summary>
        public string HeaderText
        {
            get
            {
                return GetAttributeValue("HeaderText");
            }
            set
            {
                SetAttributeValue("HeaderText", value);
            }
        }
        /// <summary>
        /// HorizontalAlign
        /// </summary>
        public string HorizontalAlign
        {
            get
            {
                return GetAttributeValue("HorizontalAlign");
            }
            set
            {
                SetAttributeValue("HorizontalAlign", value);
            }
        }
        /// <summary>
        /// PageIndex
        /// </summary>
        public string PageIndex
        {
            get
            {
                return GetAttributeValue("PageIndex");
            }
            set
            {
                SetAttributeValue("PageIndex", value);
            }
        }
        /// <summary>
        /// EntityModel
        /// </summary>
        [XmlIgnore]
        public EntityModel EntityModel
        {
            get
            {
                return _EntityModel;
            }
            set
            {
                _EntityModel = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// bizClass must not be null, because its Name is read for the base constructor before Init
        /// runs.
        /// </summary>
        public ASPFormView(RuntimeClass bizClass, bool hasUpdateMethod, bool hasDeleteMethod, bool hasInsertMethod, bool hasSelectMethod, EntityModel em, bool IsPagingEnabled, bool nullabilityCheckRequired)
: base(bizClass.Name)
        {
            Init(bizClass, hasUpdateMethod, hasDeleteMethod, hasInsertMethod, hasSelectMethod, em, IsPagingEnabled, nullabilityCheckRequired);
        }
        #endregion

        #region Methods
        private void Init(RuntimeClass bizClass, bool hasUpdateMethod, bool hasDeleteMethod, bool hasInsertMethod, bool hasSelectMethod, EntityModel em, bool IsPagingEnabled, bool nullabilityCheckRequired)
        {
            // Items are added to the MarkUp context's display type, so it is set to ItemView for
            // the form as a whole. The loop below switches it temporarily for each template.
            _GroupName = SiteNode.GetUIGroupName(bizClass.GroupName);
            MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.ItemView);
            base.DisplayType = InformationDisplayTypes.ItemView;
            this.ActivityMessages = new ActivityMessages<string>(bizClass.Name);
            base.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
            _EntityModel = em;
            List<ClassProperty> collectionProperties;
            // Returns all properties and, through the out parameter, the subset treated as
            // collection properties. The loop later uses that subset to decide optimizeSP.
            List<ClassProperty> allProperties = bizClass.GetAllProperties(EntityModel, out collectionProperties);
            // For a class named Customer this gives the ID CustomerFormView. The loop then builds
            // the binding source name this.CustomerFormView from it.
            this.ID = bizClass.Name + "FormView";
            this.runat = "server";
            this.AllowPaging = "True";
            this.DataSourceID = ASPObjectDataSource.DeriveObjectDataSourceID(bizClass.Name);
            string strKeys = null;
            // strKeys is filled by reference with the key names. It is copied to DataKeyNames only
            // when at least one primary key property was found, so a keyless class leaves the
            // attribute unset.
            List<ClassProperty> primaryKeyList = RuntimeClass.DerivePrimaryKeys(bizClass.Properties, ref strKeys);
            if (primaryKeyList != null && primaryKeyList.Count > 0)
            {
                this.DataKeyNames = strKeys;
            }
            MarkUpPlaceHolder editTemplate = new MarkUpPlaceHolder();
            MarkUpPlaceHolder insertTemplate = new MarkUpPlaceHolder();
            //### CHILD TEMPLATE ###
            //<EditItemTemplate>
            //    <!-- HTML -->
            //</EditItemTemplate>
            ASPChildTemplate formViewEditTemplate = new ASPChildTemplate("EditItemTemplate", InformationDisplayTypes.UpdateView);
            //### CHILD TEMPLATE ###
            //<InsertItemTemplate>
            //    <!-- HTML -->
            //</InsertItemTemplate>
            ASPChildTemplate formViewInsertTemplate = new ASPChildTemplate("InsertItemTemplate", InformationDisplayTypes.InsertView);
            //### CHILD TEMPLATE ###
            //<ItemTemplate>
            //    <!-- HTML -->
            //</ItemTemplate>
            ASPChildTemplate formViewItemTemplate = new ASPChildTemplate("ItemTemplate", InformationDisplayTypes.ItemView);
            TEXTLiteral emptyDataTemplate;
            // The placeholder and the InnerContent div are added to the item template up front.
            // Fields, breaks and related lists are appended to them later, and they keep their
            // position.
            MarkUpPlaceHolder cmdPlaceHolder = new MarkUpPlaceHolder(ID_COMMAND_CONTROLS_PLACEHOLDER);
            formViewItemTemplate.Children.Add(cmdPlaceHolder);
            HTMLDiv InnerContent = new HTMLDiv();
            InnerContent.SetAttributeValue("id", "InnerContent");
            formViewItemTemplate.Children.Add(InnerContent);
            // Collects entity-collection properties, which get no field controls. They are turned
            // into related lists or grids after the loop.
            List<ClassProperty> itemTemplateListFields = new List<ClassProperty>(allProperties.Count);
            bool pkUpdateable = bizClass.PrimaryKeyUpdateable;
            HTMLDiv editTemplateContainer = new HTMLDiv(null, null, "DivFieldsContainerSection");
            HTMLDiv insertTemplateContainer = new HTMLDiv(null, null, "DivFieldsContainerSection");
            bool relatedEntityClassExists = (collectionProperties != null && collectionProperties.Count > 0);
            int count = 0;
            // Capacity is only a hint: properties without an encapsulated field are skipped and
            // never added.
            _ActiveFields = new List<ClassField>(allProperties.Count);
            foreach (ClassProperty cp in allProperties)
            {
                // count is incremented before the skip checks. It therefore counts every property,
                // including skipped ones and collections, so isLastField compares it with the
                // total property count.
                count++;
                ClassField cf = cp.EncapsulatedField;
                if (cf == null)
                    continue;
                // Entity collections are added to ActiveFields too, before the collection check,
                // so the list is not limited to fields that get controls.
                _ActiveFields.Add(cf);
                bool inPrimaryKey = cf.InPrimaryKey;
                // True only when this property is one of the collection properties returned by
                // GetAllProperties.
                bool optimizeSP = (relatedEntityClassExists && collectionProperties.Contains(cp));
                if (cf.IsEntityCollection)
                {
                    itemTemplateListFields.Add(cp);
                }
                else
                {
                    if (cf.IsForeignKey)
                        AssignRelatedParentFieldsAndClassesForActiveField(bizClass, cf);

                    // Only the very last property counts as last. If that property is a collection
                    // or has no field, the break after the final rendered field is still written.
                    bool isLastField = (count == allProperties.Count);
                    string bsName = "this." + ID;
                    // The display type in context is switched to the template being filled before
                    // each helper call. The sequence Update, Insert, Item leaves the context at
                    // ItemView after every iteration.
                    MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.UpdateView);

                    // Ordinary editable fields (not key, not update-disabled, not identity) give
                    // false. Identity fields, update-disabled fields and keys that are not
                    // updateable (without optimizeSP) give true. The second term forces true for
                    // an inherited primary-key field when optimizeSP holds.
                    bool includeEditField = !((!inPrimaryKey || pkUpdateable || optimizeSP) && !cf.IsUpdateDisabled && !cf.HasInheritedProperty(ClassField.OptionNames.IsIdentity))
                            || (cf.HasInheritedProperty(ClassField.OptionNames.InPrimaryKey) && optimizeSP);
                    ASPChildTemplate.AddControlsToEditTemplate(editTemplateContainer, cf, includeEditField, bizClass, bsName, true);
                    if (!isLastField)
                    {
                        editTemplateContainer.Children.Add(new HTMLBreak());
                    }

                    MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.InsertView);
                    // The insert helper reports whether it added anything. A break is written only
                    // after an added, non-last field, so skipped fields leave no empty lines in
                    // the insert template.
                    bool added = ASPChildTemplate.AddControlsToInsertTemplate(insertTemplateContainer, cf, bizClass, bsName, optimizeSP, true);
                    if (!isLastField)
                    {
                        if (added)
                        {
                            insertTemplateContainer.Children.Add(new HTMLBreak());
                        }
                    }

                    MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.ItemView);

                    // Item-template controls receive the static file name format; edit and insert
                    // controls do not.
                    ASPChildTemplate.AddControlsToItemTemplate(InnerContent, cf, bizClass, _FileNameFormat);
                    if (!isLastField)
                    {
                        InnerContent.Children.Add(new HTMLBreak());
                    }
                }
            }
            // The edit and insert templates each begin with an informational div holding a Cancel
            // button. Its action names UpdateCancel2 and InsertCancel2 differ from those of the
            // Cancel buttons added in the link rows below.
            formViewEditTemplate.Children.Add(CreateActionInformationalDIV("...Editing ({0})", "UpdateCancel2", "Cancel", "Cancel", bizClass.Name));
            formViewInsertTemplate.Children.Add(CreateActionInformationalDIV("...Adding new data ({0})", "InsertCancel2", "Cancel", "Cancel", bizClass.Name));

            // Order matters: the informational div comes first, then the field container, then the
            // action links.
            formViewEditTemplate.Children.Add(editTemplateContainer);
            formViewInsertTemplate.Children.Add(insertTemplateContainer);

            HTMLDiv divLinks = new HTMLDiv(null, null, "ActionLinks");
            ASPLinkButton lbUpdate = new ASPLinkButton(bizClass.Name, "Update", "Update", "Update", true);
            // Only the Update button sets CausesValidation explicitly; the Insert button keeps
            // whatever ASPLinkButton gives it.
            lbUpdate.CausesValidation = "True";
            divLinks.Children.Add(lbUpdate);
            divLinks.Children.Add(new TEXTSpace());
            divLinks.Children.Add(new ASPLinkButton(bizClass.Name, "UpdateCancel", "Cancel", "Cancel", false));
            formViewEditTemplate.Children.Add(divLinks);
            HTMLDiv divLinks2 = new HTMLDiv(null, null, "ActionLinks");
            ASPLinkButton lbInsert = new ASPLinkButton(bizClass.Name, "Insert", "Insert", "Insert", true);
            divLinks2.Children.Add(lbInsert);
            divLinks2.Children.Add(new TEXTSpace());
            divLinks2.Children.Add(new ASPLinkButton(bizClass.Name, "InsertCancel", "Cancel", "Cancel", false));
            formViewInsertTemplate.Children.Add(divLinks2);
            // Buttons go into the placeholder in the order Edit, Delete, New. A space is added
            // before Delete and before New even when no earlier button exists, so the row can
            // start with a space.
            if (hasUpdateMethod)
            {
                cmdPlaceHolder.Children.Add(new ASPLinkButton(bizClass.Name, "Edit", "Edit", "Edit", false));
            }
            if (hasDeleteMethod)
            {
                cmdPlaceHolder.Children.Add(new TEXTSpace());
                // Delete uses the confirming link-button type; all other command buttons here are
                // plain ASPLinkButton.
                cmdPlaceHolder.Children.Add(new ASPLinkButtonConfirm(bizClass.Name, "Delete", "Delete", "Delete", false));
            }
            if (hasInsertMethod)
            {
                cmdPlaceHolder.Children.Add(new TEXTSpace());
                cmdPlaceHolder.Children.Add(new ASPLinkButton(bizClass.Name, "New", "New", "New", false));
            }
            // The empty-data text comes from resources and is added regardless of hasInsertMethod.
            emptyDataTemplate = new TEXTLiteral(MarkupResources.EmptyDataTemplate_FormView_AllowNew);


            // With paging on, each collection property becomes its own related-list section after
            // a break. With paging off, AddGridsForCollectionFields is called with a null list and
            // only returns a div holding a message.
            if (IsPagingEnabled)
            {
                InnerContent.Children.Add(new HTMLBreak());
                if (itemTemplateListFields.Count > 0)
                {
                    CreateRelatedLists(bizClass, InnerContent, itemTemplateListFields);
                }
            }
            else
            {
                InnerContent.Children.Add(AddGridsForCollectionFields(bizClass, null, false, true, null));
            }

            // Children are added in the order edit, insert, item, empty-data, which is the order
            // the templates are written out.
            Children.Add(formViewEditTemplate);
            Children.Add(formViewInsertTemplate);
            Children.Add(formViewItemTemplate);
            Children.Add(emptyDataTemplate);
        }

        /// <summary>
        /// Ties a foreign-key field to its parent entities. For each non-empty parent entity name
        /// it merges the parent field map into bizClass.RelatedParentFields, keeping existing keys.
        /// It then finds the entity by ordinal name match and stores the entity's first
        /// primary-model class under the field's name. Both dictionaries are created on first use.
        /// </summary>
        private void AssignRelatedParentFieldsAndClassesForActiveField(RuntimeClass bizClass, ClassField activeField)
        {
            Dictionary<string, string> parentFields;
            List<string> parentEntityNames = bizClass.GetRelatedParentEntityName(activeField.Name, out parentFields);
            foreach (string parentEntityName in parentEntityNames)
            {
                if (!string.IsNullOrEmpty(parentEntityName))
                {
                    if (bizClass.RelatedParentFields == null)
                        bizClass.RelatedParentFields = new Dictionary<string, string>(6);
                    // Existing keys are never overwritten, so the first mapping seen for a key
                    // wins, across fields as well as across parent entities.
                    foreach (KeyValuePair<string, string> kvPair in parentFields)
                        if (!bizClass.RelatedParentFields.ContainsKey(kvPair.Key))
                            bizClass.RelatedParentFields[kvPair.Key] = kvPair.Value;
                    Entity parentEntity;
                    parentEntity = _EntityModel.Entities.Find(delegate (Entity e) { return parentEntityName.Equals(e.Name, StringComparison.Ordinal); });

                    if (parentEntity != null)
                    {
                        if (bizClass.RelatedParentClasses == null)
                            bizClass.RelatedParentClasses = new Dictionary<string, RuntimeClass>(6);
                        RuntimeClass primaryClass = parentEntity.Classes.Find(delegate (RuntimeClass rc) { return rc.Type == ClassTypes.PrimaryModel; });
                        // The key is the field name, not the entity name. If a field has several
                        // parent entities, only the first one with a primary-model class is kept.
                        if (primaryClass != null && !bizClass.RelatedParentClasses.ContainsKey(activeField.Name))
                            bizClass.RelatedParentClasses.Add(activeField.Name, primaryClass);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one section per collection property to InnerContent, each holding that property's
        /// grid. A 1-based listCount keeps the IDs distinct. For example, property Orders of item
        /// type Order at position 1 gives OrderCollapsibleDiv1 and OrdersFieldSection1.
        /// </summary>
        private void CreateRelatedLists(RuntimeClass bizClass, HTMLDiv InnerContent, List<ClassProperty> itemTemplateListFields)
        {
            List<List<ClassProperty>> allLists = CreateOneItemLists(itemTemplateListFields);

            int listCount = 0;
            foreach (List<ClassProperty> oneItemList in allLists)
            {
                listCount++;
                ClassProperty colProp = oneItemList[0];
                string itemTypeName = "related";
                string subSectionName = "ChildProperties";
                string fieldSection = "FieldSection";
                // Without a return type the generic names related, ChildProperties and
                // FieldSection are used, with no numeric suffix.
                if (colProp != null && colProp.ReturnType != null)
                {
                    itemTypeName = colProp.ReturnType.ItemTypeName;
                    subSectionName = string.Format("{0}CollapsibleDiv{1}", itemTypeName, listCount);
                    fieldSection = string.Format("{0}FieldSection{1}", colProp.Name, listCount);
                }
                HTMLDiv childControlContainerSection = new HTMLDiv(fieldSection, null, "DivFieldSection");
                HTMLCollapsibleDIV propsSection = new HTMLCollapsibleDIV(subSectionName, subSectionName,
                    CLRNamingManager.ExpandWordToSentenceByCapitalization(itemTypeName),
                    false, null);

                HTMLDiv childControlContainer;
                // Plain unordered-list mode puts the grid in a plain div. Every other mode,
                // including the default, puts it in the collapsible div's inner container.
                switch (this.UIControlGenerationMode)
                {
                    case UIControlsGenerationModes.UnOrderedListWithNoCDs:
                        childControlContainer = new HTMLDiv("ChildProperties", null, "ChildPropertiesDiv");
                        // When the child-properties section is disabled, the container is still
                        // built and filled, but it is never attached to InnerContent, so nothing
                        // is written for it.
                        if (this.IsChildPropertiesSectionEnabled)
                        {
                            childControlContainerSection.Children.Add(childControlContainer);
                            InnerContent.Children.Add(childControlContainerSection);
                        }
                        break;
                    case UIControlsGenerationModes.CollapsibleDivs:
                    case UIControlsGenerationModes.MultiviewTabs:
                    default:
                        childControlContainer = propsSection.Container;
                        if (this.IsChildPropertiesSectionEnabled)
                        {
                            childControlContainerSection.Children.Add(propsSection);
                            InnerContent.Children.Add(childControlContainerSection);
                        }
                        break;
                }

                // Each call receives a single-property list, so each grid gets its own section.
                // The item type name serves as the panel prefix.
                childControlContainer.Children.Add(AddGridsForCollectionFields(bizClass, oneItemList, false, true, itemTypeName));
            }
        }
        /// <summary>
        /// Wraps each property in its own one-element list, keeping the input order. An empty input
        /// gives an empty result.
        /// </summary>
        private List<List<ClassProperty>> CreateOneItemLists(List<ClassProperty> itemTemplateListFields)
        {
            List<List<ClassProperty>> list = new List<List<ClassProperty>>(itemTemplateListFields.Count);
            foreach (ClassProperty cp in itemTemplateListFields)
            {
                List<ClassProperty> cps = new List<ClassProperty>(1);
                cps.Add(cp);
                list.Add(cps);
            }
            return list;
        }

        /// <summary>
        /// Public and static, so other generators can reuse it. It builds a link button from the
        /// action, command and text, then wraps the info text and the button in a div styled
        /// Informational via HTMLDiv.CreateStyledDiv.
        /// </summary>
        public static HTMLDiv CreateActionInformationalDIV(string infoText, string action, string commandName, string buttonText, string bizClassName)
        {
            ASPLinkButton linkButton = new ASPLinkButton(bizClassName, action, commandName, buttonText, false);
            HTMLDiv div = HTMLDiv.CreateStyledDiv(infoText, linkButton, "Informational");
            return div;
        }

        /// <summary>
        /// Returns a ChildPropertiesPanel div with one user-control bridge per collection property,
        /// each followed by a break. A bridge holds a detailed grid backed by an object data source
        /// when the item type's primary-model class can be found in the entity model. Otherwise it
        /// holds a basic grid bound by property name.
        /// </summary>
        private MarkUp AddGridsForCollectionFields(RuntimeClass parentClass, List<ClassProperty> itemTemplateListFields, bool useBasicGrid, bool bindDirectlyToParentProperty, string panelNamePrefix)
        {
            if (string.IsNullOrEmpty(panelNamePrefix))
                panelNamePrefix = parentClass.Name;
            HTMLDiv divCont = new HTMLDiv("", null, "ChildPropertiesPanel");
            // The render mode is read from the active GenerationManager's context under a fixed
            // key. The cast fails if that entry is missing or of another type.
            ASPRenderModes mode = (ASPRenderModes)GenerationManager.ActiveManager.Context["387ACEDCBEF74863A387D46BD639F10D"];
            string uiNameSpaceOfBaseBaseClasses = ASPUserControlBridge.GetUINamespace();
            // A null list means paging is off. The panel then carries only the explanatory text,
            // and no grids are generated.
            if (itemTemplateListFields == null)
            {
                divCont.Children.Add(new TEXTLiteral("To view the child collections, enable the Data Source Paging option."));
                return divCont;
            }
            // One builder is reused for every data-source ID and cleared after each use.
            StringBuilder sb = new StringBuilder(50);
            for (int index = 0; index < itemTemplateListFields.Count; index++)
            {
                string objectDataSourceID = null;
                List<ClassProperty> addAllProperties = null;
                ClassProperty colProp = itemTemplateListFields[index];
                RuntimeClass itemBC = null;
                List<ASPUserControlBridge.PropertyBindInfo> bindList = null;
                string baseClass = null;
                // In direct-binding mode the user control binds ListParam to the parent's
                // collection property and uses SimpleListBase as its base class. Without direct
                // binding, baseClass and bindList stay null.
                if (bindDirectlyToParentProperty)
                {
                    bindList = new List<ASPUserControlBridge.PropertyBindInfo>(1);
                    bindList.Add(new ASPUserControlBridge.PropertyBindInfo("ListParam", colProp.Name));
                    baseClass = "AlleNor.UI.SimpleListBase";
                }
                ASPUserControlBridge aspControl = new ASPUserControlBridge(_GroupName, uiNameSpaceOfBaseBaseClasses, parentClass.ShortName, InformationDisplayTypes.ItemListView, colProp.Name, this, 0, mode, baseClass, false, bindList, true);
                bool writePlaceHolder = true;
                // A missing entity model or entity list forces the basic grid. useBasicGrid is a
                // parameter changed in place, so once true it stays true for every later property
                // in this call.
                if (this._EntityModel == null || this._EntityModel.Entities == null)
                {
                    useBasicGrid = true;
                }
                if (!useBasicGrid)
                {
                    foreach (Entity e in this._EntityModel.Entities)
                    {
                        // Entities are matched to the collection's item type by exact string
                        // equality. Every matching entity contributes a data source to the bridge.
                        if (e.Name == colProp.ReturnType.ItemTypeName)
                        {
                            foreach (RuntimeClass rc in e.Classes)
                            {
                                if (rc.Type == ClassTypes.PrimaryModel)
                                {
                                    itemBC = rc;
                                    addAllProperties = itemBC.GetAllProperties(_EntityModel, out _);
                                    // There are 2 problems with comparing this way in non child windowed editing
                                    // First: in windowed editing, there are 2 parent classes but just a interfacebase of them is sent to the server
                                    // Second: that interface base is a dynamic type at run time, since we dont know the combination that the user would
                                    // create
                                    writePlaceHolder = !parentClass.IsInInheritanceHierarchy(itemBC);
                                    aspControl.WritePlaceHolder = writePlaceHolder;
                                }
                            }
                            // The data source ID is the collection property name plus
                            // ObjectDataSource. For example, Orders gives OrdersObjectDataSource.
                            objectDataSourceID = sb.Append(colProp.Name + "ObjectDataSource").ToString();
                            sb.Length = 0;
                            bool optimizeSP, writeSection, skipped, includedNullableFields;
                            // The out values are not used here. The data source is built from
                            // itemBC even if no primary-model class was found, and its ID is then
                            // overwritten.
                            ASPObjectDataSource od = ASPObjectDataSource.Create(null, itemBC, useBasicGrid, out optimizeSP, out writeSection, out skipped, out includedNullableFields);
                            od.ID = objectDataSourceID;
                            aspControl.Children.Add(od);
                            aspControl.Children.Add(new TEXTNewLine());
                        }
                    }
                }
                // Falls back to the basic grid when no entity matched or when no primary-model
                // class or property list was found.
                if (objectDataSourceID == null || (addAllProperties == null || itemBC == null))
                {
                    useBasicGrid = true;
                }
                string returnItemName = colProp.ReturnType.ItemTypeName;
                if (useBasicGrid)
                {
                    // The basic grid is bound only by the property name, has no column list or
                    // data source, and uses empty-data text formatted with the item type name.
                    ASPGridView grid = new ASPGridView(ASPGridView.DeriveID(colProp.Name), this.DisplayType, colProp.Name, colProp.Name, false, null, null, null, false, string.Format(MarkupResources.EmptyDateTemplateTextForGridView, returnItemName), null);
                    if (bindDirectlyToParentProperty)
                        grid.OnPageIndexChanging = "SimpleListBasePageIndexChanging";
                    aspControl.Children.Add(grid);
                }
                else
                {
                    // Grid columns come from the item class's non-collection properties that have
                    // encapsulated fields.
                    List<ClassProperty> nonCollectionProperties = addAllProperties.FindAll(delegate (ClassProperty clp) { return !clp.ReturnType.IsCollection; });
                    List<ClassField> ef = ClassProperty.GetEncapsulatedFields(nonCollectionProperties);
                    string asPropName = colProp.Name;
                    // With direct binding the grid drops the data source ID and binds to the List
                    // property. This matches the ListParam binding set on the bridge above.
                    if (bindDirectlyToParentProperty)
                    {
                        objectDataSourceID = null;
                        asPropName = "List";
                    }
                    ASPGridView grid = new ASPGridView(ASPGridView.DeriveID(asPropName), this.DisplayType, itemBC.Name,
                        asPropName, true, objectDataSourceID, ef,
                        itemBC, false, string.Format(MarkupResources.EmptyDateTemplateTextForGridView, returnItemName), null);
                    if (bindDirectlyToParentProperty)
                        grid.OnPageIndexChanging = "SimpleListBasePageIndexChanging";
                    aspControl.Children.Add(grid);
                }
                divCont.Children.Add(aspControl);
                divCont.Children.Add(new HTMLBreak());
            }
            return divCont;
        }
        #endregion
    }
}
