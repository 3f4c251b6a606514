using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// 
	/// </summary>
	public class ASPObjectDataSource : ASPControl
	{
		/// <summary>
		/// 
		/// </summary>
		public const string GETALL_BUSINESSSERVICE_METHODNAME_TEXT_PREFIX = "GetAll";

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

		/// <summary>
		/// 
		/// </summary>
		public override string FullTypeName
		{
			get
			{
				if (base.FullTypeName == null)
				{
					base.FullTypeName = "System.Web.UI.WebControls.ObjectDataSource";
				}
				return base.FullTypeName;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public string DeleteMethod
		{
			set
			{
				SetAttributeValue("DeleteMethod", value);
			}
			get { return GetAttributeValue("DeleteMethod"); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string InsertMethod
		{
			set
			{
				SetAttributeValue("InsertMethod", value);
			}
			get { return GetAttributeValue("InsertMethod"); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string SelectMethod
		{
			set
			{
				SetAttributeValue("SelectMethod", value);
			}
			get { return GetAttributeValue("SelectMethod"); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string TypeName
		{
			set
			{
				SetAttributeValue("TypeName", value);
			}
			get { return GetAttributeValue("TypeName"); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string UpdateMethod
		{
			set
			{
				SetAttributeValue("UpdateMethod", value);
			}
			get { return GetAttributeValue("UpdateMethod"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public string DataObjectTypeName
		{
			set
			{
				SetAttributeValue("DataObjectTypeName", value);
			}
			get { return GetAttributeValue("DataObjectTypeName"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public string OldValuesParameterFormatString
		{
			set
			{
				SetAttributeValue("OldValuesParameterFormatString", value);
			}
			get { return GetAttributeValue("OldValuesParameterFormatString"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public string MaximumRowsParameterName
		{
			set
			{
				SetAttributeValue("MaximumRowsParameterName", value);
			}
			get { return GetAttributeValue("MaximumRowsParameterName"); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string StartRowIndexParameterName
		{
			set
			{
				SetAttributeValue("StartRowIndexParameterName", value);
			}
			get { return GetAttributeValue("StartRowIndexParameterName"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public string EnablePaging
		{
			set
			{
				SetAttributeValue("EnablePaging", value);
			}
			get { return GetAttributeValue("EnablePaging"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public string SelectCountMethod
		{
			set
			{
				SetAttributeValue("SelectCountMethod", value);
			}
			get { return GetAttributeValue("SelectCountMethod"); }
		}

		private string _MarkUpElementName = "asp:ObjectDataSource";

		/// <summary>
		/// 
		/// </summary>
		public ASPObjectDataSource()
		{
			// Without runat="server" ASP.NET would treat the tag as plain markup, not a control.
			runat = "server";

			//ObjectDataSource markup should be written word wrapped, because it usually looks better
			this.WritingStyle = WritingStyles.XmlAutoIndent;
			this.CascadeIndentation = true;
		}

		/// <summary>
		/// to make code readabely better,, I have aligned this code in particual fashion
		/// </summary>
		/// <param name="consumerName">possibly class or primaryClass</param>
		/// <param name="deleteMethod"></param>
		/// <param name="insertMethod"></param>
		/// <param name="selectMethod"></param>
		/// <param name="updateMethod"></param>
		/// <param name="fullTypeName">usually namespace + UIFacade classname</param>
		/// <param name="dataObjectTypeName">where the object should come from </param>
		/// <param name="isSimpleDataSource">this will be added true only if there is one id parameter for both list and instance methods and thier signatures are identical</param>
		/// <param name="selectCountMethod"></param>
		public ASPObjectDataSource(string consumerName, string deleteMethod,
			string insertMethod, string selectMethod, string updateMethod, string fullTypeName, string dataObjectTypeName,
			bool isSimpleDataSource, string selectCountMethod)
			: this()
		{
			this.DeleteMethod = deleteMethod;
			this.InsertMethod = insertMethod;
			this.SelectMethod = selectMethod;
			this.TypeName = fullTypeName;
			this.UpdateMethod = updateMethod;

			this.DataObjectTypeName = dataObjectTypeName;

			// Paging parameter names come from DataPaging so the generated markup matches the
			// service method signatures.
			this.MaximumRowsParameterName = DataPaging.GetPageSizeClassParameter().NameAsParam;
			this.StartRowIndexParameterName = DataPaging.GetStartingRowClassParameter().NameAsParam;
			EnablePaging = "True";

			this.SelectCountMethod = selectCountMethod;

			if (isSimpleDataSource == false)
			{
				// Non-simple sources get the shared select-parameter block from the markup
				// resources.
				Children.Add(new TEXTLiteral(MarkupResources.ASPObjectDataSourceSelectParameters));
			}

			// Old values arrive as "<name>_Original", matching the second update parameter built
			// by CreateObjectDataUpdateParameters.
			this.OldValuesParameterFormatString = "{0}_Original";

			// The ID follows DeriveObjectDataSourceID, the same rule ASPDetailsView uses for its
			// DataSourceID, so the two stay linked.
			ID = DeriveObjectDataSourceID(consumerName);
		}

		/// <summary>
		/// create object data source with who ever method given
		/// </summary>
		/// <param name="fullTypeName">this sholuld be full type name for instace the value should be type name + namespace and Business service at the end</param>
		/// <param name="methodName">this should be list method name</param>
		public ASPObjectDataSource(string fullTypeName, string methodName)
			: this()
		{
			InputValidator.ArgumentNullOrEmptyCheck(fullTypeName, "fullTypeName");

			// No consumer name here, so a generated unique name is used as the ID.
			ID = CodeCreator.GetUniqueCodeName();

			SelectMethod = methodName;
			TypeName = fullTypeName;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="em"></param>
		/// <param name="bizClass"></param>
		/// <param name="isSimpleDataSource"></param>
		/// <param name="hasUpdateMethod"></param>
		/// <param name="hasDeleteMethod"></param>
		/// <param name="hasInsertMethod"></param>
		/// <param name="hasSelectMethod"></param>
		/// <returns></returns>
		public static ASPObjectDataSource Create(EntityModel em, RuntimeClass bizClass,
			bool isSimpleDataSource, out bool hasUpdateMethod, out bool hasDeleteMethod,
			out bool hasInsertMethod, out bool hasSelectMethod)
		{
			string deleteMethod = null, selectMethod = null, updateMethod = null, insertMethod = null,
				selectCountMethod = null;

			RuntimeClass.GetPrimaryMethodNames(em, bizClass,
				ref deleteMethod, ref selectMethod, ref updateMethod, ref insertMethod, ref selectCountMethod);

			// An empty method name counts as missing, so the caller can hide edit, insert or
			// delete commands.
			hasUpdateMethod = String.IsNullOrEmpty(updateMethod) == false;
			hasInsertMethod = String.IsNullOrEmpty(insertMethod) == false;
			hasDeleteMethod = String.IsNullOrEmpty(deleteMethod) == false;
			hasSelectMethod = String.IsNullOrEmpty(selectMethod) == false;

			//if user has choosed to use user interface facade then derrive the fullname from facade control
			string fullTypeName;
			string fullName = bizClass.GetFullName();
			string defaultNamespace = ASPUserControlBridge.GetUINamespace();
			// A group name becomes a sub-namespace of the UI namespace: "App.UI" with group
			// "Sales" gives "App.UI.Sales".
			string namespaceString = String.IsNullOrEmpty(bizClass.GroupName) ? defaultNamespace : String.Format("{0}.{1}", defaultNamespace, bizClass.GroupName);
			if (ASPUserControlBridge.UseUIFacade)
			{
				// With the UI facade, data calls go to the model-view class in that namespace
				// while data objects stay the business class.
				fullTypeName = ClassIdentifier.GetFullName(EntityModel.DeriveModelViewName(bizClass.Name), namespaceString);
			}
			else
			{
				fullTypeName = fullName;
			}

			// Missing methods are passed as "" so the attribute is written empty;
			// selectCountMethod is passed as is.
			ASPObjectDataSource objectDataSource = new ASPObjectDataSource(bizClass.Name,
				String.IsNullOrEmpty(deleteMethod) ? "" : deleteMethod,
				String.IsNullOrEmpty(insertMethod) ? "" : insertMethod,
				String.IsNullOrEmpty(selectMethod) ? "" : selectMethod,
				String.IsNullOrEmpty(updateMethod) ? "" : updateMethod,
				fullTypeName, fullName, isSimpleDataSource, selectCountMethod);
			return objectDataSource;
		}

		/// <summary>
		/// create update paramenters needed for GridView or FormView's ObjectDataDataSource control.
		/// This is from needed from GridView or DetailsView's markup, so those provide edit or delete or 
		/// update facility
		/// </summary>
		/// <param name="ClassName"></param>
		/// <returns></returns>
		public static ASPChildTemplate CreateObjectDataUpdateParameters(String ClassName)
		{
			// Both parameter names are convention-bound: the second must match
			// OldValuesParameterFormatString "{0}_Original".
			return new ASPChildTemplate("UpdateParameters", InformationDisplayTypes.XML)
			{
				Children = 
				{
					//the following to paremeters are naming convention sensitive
					new ASPObjectDataSourceParameter(ClassName, "Object", null, null),
					new ASPObjectDataSourceParameter(
						ClassName + "_Original",
						"Object", null, null)
				}
			};
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="Properties"></param>
		/// <returns></returns>
		public static ASPChildTemplate CreateQueryStringInputParametersForSelect(List<ClassProperty> Properties)
		{
			ASPChildTemplate childTemplate = new ASPChildTemplate(
				"SelectParameters", InformationDisplayTypes.XML);

			ASPObjectDataSourceQueryStringParameter queryStringParam;
			foreach (ClassProperty prop in Properties)
			{
				// Each key is read from the query string under the property's own name, with "0"
				// as the default value.
				queryStringParam = new ASPObjectDataSourceQueryStringParameter(
					prop.Name, prop.EncapsulatedField.TypeName, "0", null, prop.Name);
				childTemplate.Children.Add(queryStringParam);
			}

			return childTemplate;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="consumerName"></param>
		/// <returns></returns>
		public static string DeriveObjectDataSourceID(string consumerName)
		{
			// "Customer" gives "CustomerObjectDataSource1"; ASPDetailsView depends on this same
			// rule to bind.
			return consumerName + "ObjectDataSource1";
		}
	}
}
