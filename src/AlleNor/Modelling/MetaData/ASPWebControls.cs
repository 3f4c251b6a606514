using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using AlleNor.Modelling;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// 
	/// </summary>
	public abstract class ASPDataBoundControl : ASPWebControl
	{
		/// <summary>
		/// Represnet the data source as an Object
		/// </summary>
		public string DataSource
		{
			set
			{
				SetAttributeValue("DataSource", value);
			}
			get
			{
				return GetAttributeValue("DataSource");
			}
		}

		/// <summary>
		/// Represents the data source by id
		/// </summary>
		public string DataSourceID
		{
			set
			{
				SetAttributeValue("DataSourceID", value);
			}
			get
			{
				return GetAttributeValue("DataSourceID");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string DataMember
		{
			set
			{
				SetAttributeValue("DataMember", value);
			}
			get
			{
				return GetAttributeValue("DataMember");
			}
		}

		private UIControlsGenerationModes _UIControlGenerationMode;

		/// <summary>
		/// Gets or sets the control generation mode for current control.
		/// </summary>
		public UIControlsGenerationModes UIControlGenerationMode
		{
			get
			{
				return _UIControlGenerationMode;
			}
			set
			{
				_UIControlGenerationMode = value;
			}
		}

		private bool _IsChildPropertiesSectionEnabled;
		/// <summary>
		/// 
		/// </summary>
		public bool IsChildPropertiesSectionEnabled
		{
			get
			{
				return _IsChildPropertiesSectionEnabled;
			}
			set
			{
				_IsChildPropertiesSectionEnabled = value;
			}
		}

		bool _IsInputControlsSectionEnabled;
		/// <summary>
		/// 
		/// </summary>
		public bool IsInputControlsSectionEnabled
		{
			get
			{
				return _IsInputControlsSectionEnabled;
			}
			set
			{
				_IsInputControlsSectionEnabled = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="fieldName"></param>
		public ASPDataBoundControl(string fieldName): base(fieldName)
		{
			// Section switches and generation mode are copied from the shared config once, at
			// construction.
			_IsChildPropertiesSectionEnabled = ASPUserControlBridge.Config.IsChildPropertySectionEnabled;
			_IsInputControlsSectionEnabled = ASPUserControlBridge.Config.IsInputControlSectionEnabled;
			_UIControlGenerationMode = ASPUserControlBridge.Config.UIControlsGenerationMode;
		}
	}

	/// <summary>
	/// 
	/// </summary>
	public class ASPDetailsView : ASPDataBoundControl
	{
		private static string _FileNameFormat;

		private ASPObjectDataSource _ObjectDataSource;

		private EntityModel _EntityModel;

		/// <summary>
		/// 
		/// </summary>
		public override string FullTypeName
		{
			get
			{
				if (base.FullTypeName == null)
				{
					base.FullTypeName = "System.Web.UI.WebControls.DetailsView";
				}
				return base.FullTypeName;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public static string FileNameFormat
		{
			get
			{
				return _FileNameFormat;
			}
			set
			{
				_FileNameFormat = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string DataKeyNames
		{
			set
			{
				SetAttributeValue("DataKeyNames", value);
			}
			get
			{
				return GetAttributeValue("DataKeyNames");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string AutoGenerateRows
		{
			set
			{
				SetAttributeValue("AutoGenerateRows", value);
			}
			get
			{
				return GetAttributeValue("AutoGenerateRows");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string OnItemCreated
		{
			set
			{
				SetAttributeValue("onitemcreated", value);
			}
			get
			{
				return GetAttributeValue("onitemcreated");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string OnItemUpdating
		{
			set
			{
				SetAttributeValue("onitemupdating", value);
			}
			get
			{
				return GetAttributeValue("onitemupdating");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string OnItemInserting
		{
			set
			{
				SetAttributeValue("oniteminserting", value);
			}
			get
			{
				return GetAttributeValue("oniteminserting");
			}
		}

		/// <summary>
		/// This property must be overriden by the inherited classes because each asp server control has different MarkUpElementName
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

		private string _MarkUpElementName = "asp:DetailsView";

		/// <summary>
		/// this method will creaet basic markup structure
		/// </summary>
		/// <param name="className"></param>
		public ASPDetailsView(string className): base(className)
		{
			runat = "server";
			AutoGenerateRows = "False";
			// Bound by the derived ID, so the data source must be built with the same class name.
			DataSourceID = ASPObjectDataSource.DeriveObjectDataSourceID(className);

			_ObjectDataSource = null;

			//DetailsView markup should always be written word wrapped, because it usually looks better
			this.WritingStyle = WritingStyles.XmlAutoIndent;
		}

		/// <summary>
		/// to make code readabely better,, I have aligned this code in particual fashion
		/// </summary>
		/// <param name="em"></param>
		/// <param name="bizClass"></param>
		/// <param name="nullabilityCheckRequired"> </param>
		public ASPDetailsView(EntityModel em, RuntimeClass bizClass, bool nullabilityCheckRequired): this(bizClass.Name)
		{
			//initializetypeinformation
			MarkUp.SetInformationDisplayTypeToContext(InformationDisplayTypes.DetailedView);

			//set the display type at markup level, to inherit from grid view parent class.
			this.DisplayType = InformationDisplayTypes.DetailedView;

			_EntityModel = em;

			this.ID = bizClass.Name + "DetailsView";

			string dataKeyNames = null;
			// DataKeyNames is set only when at least one key property is found.
			List<ClassProperty> primaryKeys = RuntimeClass.DerivePrimaryKeys(bizClass.Properties, ref dataKeyNames);
			if (primaryKeys != null && primaryKeys.Count > 0)
			{
				DataKeyNames = dataKeyNames;
			}

			bool hasUpdateMethod, hasDeleteMethod, hasInsertMethod, hasSelectMethod;
			// Built as a simple source, so the shared select-parameter block is skipped and
			// query-string key parameters are added below.
			this._ObjectDataSource = ASPObjectDataSource.Create(em, bizClass, true,
				out hasUpdateMethod, out hasDeleteMethod, out hasInsertMethod, out hasSelectMethod);

			MethodSignature methodSignature = bizClass.MethodSignatures.Find(m => Flags.Is(m.UsageType, ModelUsageTypes.PrimaryGetInstance));

			if (methodSignature != null)
			{
				// The primary get-instance method, if one exists, overrides the select method so
				// the view loads a single record.
				_ObjectDataSource.SelectMethod = methodSignature.Name;
			}

			// send markup to ObjectDataSource server control so it can set its parameters for insert, delete, or edit
			this._ObjectDataSource.Children.Add(ASPObjectDataSource.CreateObjectDataUpdateParameters(bizClass.Name));

			//send markup to ObjectDataSource server control so it can set its parameters for select query
			ASPChildTemplate cTemplate = ASPObjectDataSource.CreateQueryStringInputParametersForSelect(primaryKeys);
			// A null primaryKeys list would make this call throw while it enumerates.
			this._ObjectDataSource.Children.Add(cTemplate);

			// -- create fields templates
			ASPChildTemplate fields = new ASPChildTemplate("Fields", DisplayType);

			ASPChildTemplate emptyTemplate = new ASPChildTemplate(
				"EmptyDataTemplate", InformationDisplayTypes.XML);
			emptyTemplate.Children.Add(new TEXTLiteral("Specified item not found"));

			//Note: we are not interesting in properties which may be coming from referene types here.
			List<ClassProperty> _Properties;
			List<ClassProperty> props = bizClass.GetAllProperties(_EntityModel, out _Properties);
			bool primaryKeyUpdateable = bizClass.PrimaryKeyUpdateable;
			foreach (ClassProperty prop in props)
			{
				ClassField field = prop.EncapsulatedField;
				//check if its an entity related collection, in that case gridview will not create a textbox for its editor node.
				//For ex, CustomerAddress(this is an entity) class has IEntityCollection<Addr> property (where Addr is another entity, this is called  own-ship of an entity)
				//Therefore, at the very least an empty template should be created
				if (field.IsEntityCollection == false)
				{
					ASPTemplateField templateField = new ASPTemplateField(prop.Name);

					//Change display type for edit item node,
					ASPChildTemplate editItemTemplate = new ASPChildTemplate("EditItemTemplate", InformationDisplayTypes.SimpleWithValue);

					ASPChildTemplate insertItemTemplate = new ASPChildTemplate("InsertItemTemplate", InformationDisplayTypes.SimpleWithoutValue);

					ASPChildTemplate itemTemplate = new ASPChildTemplate("ItemTemplate",
						InformationDisplayTypes.DetailedView);

					bool isCurFieldUpdateable = field.IsUpdateDisabled == false;
					if (isCurFieldUpdateable)
					{
						// A key field is editable only if the class allows primary key updates;
						// identity and computed fields never are.
						isCurFieldUpdateable = field.InPrimaryKey == false ? true : primaryKeyUpdateable;
						if (isCurFieldUpdateable)
						{
							isCurFieldUpdateable = !(field.IsIdentity || field.IsComputed);
						}
					}

					bool isCurFieldInsertable = field.IsInsertDisabled == false;
					if (isCurFieldInsertable)
					{
						// Identity and computed values come from the store, so they are never
						// entered on insert.
						isCurFieldInsertable = !(field.IsIdentity || field.IsComputed);
					}

					// Templates are attached first and filled after; the order edit, insert, item
					// is the order they are written.
					templateField.Children.Add(editItemTemplate);
					templateField.Children.Add(insertItemTemplate);
					templateField.Children.Add(itemTemplate);
					ASPChildTemplate.EditPropertyMarkUp(!isCurFieldUpdateable, editItemTemplate, prop);
					ASPChildTemplate.EditPropertyMarkUp(isCurFieldInsertable == false, insertItemTemplate, prop, true);
					ASPLabel label = new ASPLabel(prop.Name, ASPLabel.LabelUsage.FieldValue, "LabelSimpleValueOf");
					label.DisplayType = itemTemplate.DisplayType;
					label.MetaDataType = field.TypeName;
					label.MetaDataSource = field.Name;
					label.MetaDataDescription = field.Description;
					itemTemplate.Children.Add(label);

					fields.Children.Add(templateField);
				}
			}
			// Raw literal; each command button appears only when the data source has the
			// matching method.
			fields.Children.Add(new TEXTLiteral(string.Format("<asp:CommandField ShowDeleteButton=\"{0}\" ShowEditButton=\"{1}\" ShowInsertButton=\"{2}\" />",
				hasDeleteMethod ? "True" : "False", hasUpdateMethod ? "True" : "False", hasInsertMethod ? "True" : "False")));
			//--end of fields creating

			Children.Add(fields);

			Children.Add(emptyTemplate);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public ASPObjectDataSource GetObjectDataSource()
		{
			return _ObjectDataSource;
		}
	}
}
