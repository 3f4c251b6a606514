using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using System.IO;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
	/// <summary>
	/// this class provides all types and all constants from business service who inherit from <see cref="RefTypeBase"/>
	/// </summary>
	public class ReferenceConstantsGeneratorViewCreator
	{
		/// <summary>
		/// Marker in the view template that is replaced with the rendered drop-down list.
		/// </summary>
		const string TEXT_PLACEHOLDER_DDL = "/-*DropDownList*-/";

		EntityModel _EntityModel;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="entityModel"></param>
		public ReferenceConstantsGeneratorViewCreator(EntityModel entityModel)
		{
			InputValidator.ArgumentNullCheck(entityModel, "entityModel");
			this._EntityModel = entityModel;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		StringBuilder GetDynamicConstantsGenerator()
		{
			//output for RefTypes
			bool hasRefTypes = false;

			//check if there is any ref types are available
			foreach (DataProviderBase dataProvider in this._EntityModel.DataProviders)
			{
				// Lists that are null or empty on a provider do not count as reference types.
				if (dataProvider.ReferenceTypes != null && dataProvider.ReferenceTypes.Count > 0)
				{
					hasRefTypes = true;
					break;
				}
			}

			if (hasRefTypes == true)
			{
				List<String> classes = new List<String>();
				//get entire list of ref types classes
				foreach (Entity entity in _EntityModel.Entities)
				{
					foreach (RuntimeClass bizClass in entity.Classes)
					{
						// Only primary-model classes marked as reference types appear in the
						// selector.
						if (bizClass.Type == ClassTypes.PrimaryModel && bizClass.IsRef == true)
						{
							classes.Add(bizClass.Name);
						}
					}
				}

				// A blank first entry means no type is chosen when the page opens, so the first
				// real choice still raises SelectedIndexChanged.
				classes.Insert(0, string.Empty);

				StringBuilder sb = new StringBuilder(200);
				using (StringWriter sw = new StringWriter(sb))
				{
					ASPDropDownList dropDownList = new ASPDropDownList(null, "ddlRefTypes", true,
						"ddlRefTypes_SelectedIndexChanged", classes, 8);
					dropDownList.WriteText(sw);
				}

				// The template is copied into a new builder, so the shared resource text is never
				// changed by the replacements.
				StringBuilder output = new StringBuilder(AspNetLayerFiles.ReferenceConstantsGeneratorView);
				output.Replace("/-*NAMESPACE DECLARATION*-/", _EntityModel.GetAttributeValue(WellKnownAttributes.TargetNamespace));
				output.Replace(ReferenceConstantsGeneratorViewCreator.TEXT_PLACEHOLDER_DDL, sb.ToString());
				return output;
			}

			// Null here tells GetText to produce an empty page when the model has no reference
			// types.
			return null;
		}

		/// <summary>
		/// Return the whole text as a string.
		/// </summary>
		/// <returns></returns>
		internal String GetText()
		{
			StringBuilder textBuilder = GetDynamicConstantsGenerator();

			if (textBuilder == null)
			{
				// An empty string, not null, lets callers write the result without a check.
				return string.Empty;
			}
			return textBuilder.ToString();
		}
	}
}
