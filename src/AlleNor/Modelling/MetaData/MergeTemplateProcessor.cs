using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// This template/include processor allows the MetaData parent to flatten and override a users customized object definition while processing custom includes or defined types.
	/// </summary>
	internal class MergeTemplateProcessor : TemplateProcessor, System.IDisposable
	{
		internal override TemplateTypes TemplateType
		{
			get { return TemplateTypes.Merge; }
		}

		/// <summary>
		/// Constructs the Template Processor. The targetMarkup parameter cannot be null and is required.
		/// </summary>
		/// <param name="targetMarkUp">The markup that receives the template.</param>
		public MergeTemplateProcessor(MarkUp targetMarkUp)
			: base(targetMarkUp)
		{
			// The template is marked at construction so its include marker is in place before
			// either processing pass reads it.
			MarkElementAsChild(Template);
		}

		/// <summary>
		/// Marks the child element template as an actual include, and not part of the original definition in the user-customized xml.
		/// This ensures that the output produced by the customizer code does not yield on output an inappropriate customization in target xml.
		/// </summary>
		/// <param name="childTemplate">The template element to mark.</param>
		private void MarkElementAsChild(XmlElement childTemplate)
		{
			if (childTemplate != null)
			{
				try
				{
					// A failure to add the marker is swallowed, leaving the template unmarked.
					childTemplate.Attributes.Append(MarkerAttribute);
				}
				catch (System.Exception ex)
				{
					string msg = ex.Message;
				}
			}
		}

		/// <summary>
		/// Appends attributes defined in the template to those of the target MarkUp object.
		/// </summary>
		public void ProcessAttributes()
		{
			if (IsValid)
			{
				// The template is stored on the target even when null, so the target always
				// reflects this pass.
				TargetMarkUp.SetTemplate(this.TemplateType, Template);

				if (Template != null)
				{
					if (!string.IsNullOrEmpty(NewElementName))
					{
						// A renamed element also replaces the full type name, so both must be
						// supplied together.
						TargetMarkUp.MarkUpElementName = NewElementName;
						TargetMarkUp.FullTypeName = NewTypeFullName;
					}

					List<MarkUpAttribute> originalAttributes = TargetMarkUp.InlineAttributes;
					XmlAttributeCollection templateAttributes = Template.Attributes;
					bool preserveOriginalMetaData = TargetMarkUp.RequiresAdditionalCustomProcessing;

					if (templateAttributes != null && originalAttributes != null)
					{
						#region Remove Existing attributes that are not defined in the merge template
						//  Although this looks a bit inefficient, using a for loop instead of foreach is the only way
						//  we can achieve removal of dynamic items from a collection.
						for (int counter = originalAttributes.Count - 1; counter >= 0; counter--)
						{
							bool retainAttribute = false;
							MarkUpAttribute originalAtr = originalAttributes[counter];
							// The identity attribute is never removed or overwritten by the merge.
							if (originalAtr.Name.Equals(TargetMarkUp.IdentityAttributeName,
								System.StringComparison.Ordinal))
							{
								continue;
							}

							foreach (XmlAttribute templateAtr in templateAttributes)
							{
								// Removal matches names case-sensitively, while the overwrite pass
								// below ignores case, so a case-only difference drops the original
								// and adds the template's spelling.
								if (originalAtr.Name.Equals(templateAtr.Name, System.StringComparison.Ordinal))
								{
									retainAttribute = true;
									break;
								}
							}
							// With original attributes retained, nothing is removed and the
							// template only adds or overwrites.
							if (!retainAttribute && !this.RetainOriginalAttributes)
							{
								originalAttributes.Remove(originalAtr);
							}
						}
						#endregion Remove Existing attributes that are not defined in the merge template


						#region Add/Overwrite attributes that occur in the template
						foreach (XmlAttribute templateAtr in Template.Attributes)
						{
							string atrName = templateAtr.Name;
							string atrValue = templateAtr.Value;

							if (atrName.Equals(TargetMarkUp.IdentityAttributeName,
								System.StringComparison.Ordinal) || atrName == NAME_MARKER_ATTRIBUTE)
							{
								continue;
							}

							bool atrFound = false;
							MarkUpAttribute foundAtr = null;
							atrValue = DeriveAttributeValue(atrValue, TargetMarkUp.MetaDataSource);

							for (int counter = originalAttributes.Count - 1; counter >= 0; counter --)
							{
								foundAtr = originalAttributes[counter];

								if (atrName.Equals(foundAtr.Name, System.StringComparison.OrdinalIgnoreCase))
								{
									// When extra custom processing is needed the attribute is
									// replaced by a safe one and moved to the end, rather than
									// updated in place.
									if (preserveOriginalMetaData)
									{
										// force update to modified metadata 
										originalAttributes.RemoveAt(counter);
										originalAttributes.Add(new SafeMarkUpAttribute(atrName, atrValue));
									}
									else
									{
										foundAtr.Value = atrValue;
									}

									atrFound = true;
									break;
								}
							}

							MarkUpAttribute newAtr;
							if (!atrFound)
							{
								if (preserveOriginalMetaData)
								{
									newAtr = new SafeMarkUpAttribute(atrName, atrValue);
								}
								else
								{
									newAtr = new MarkUpAttribute(atrName, atrValue);
								}

								originalAttributes.Add(newAtr);
							}
						}
						#endregion Add/Overwrite attributes that occur in the template
					}
				}
			}
		}

		private string DeriveAttributeValue(string tAtrValue, string metaDataSource)
		{
			// Resolve any instance variables
			tAtrValue = tAtrValue.Replace("$FieldName$", metaDataSource);

			return tAtrValue;
		}


		/// <summary>
		/// Updates the child markup element with changes defined in the mergeTemplate. Since the markup element only inherits attributes that properly define a child element, any residual
		/// attributes can be assumed to be structural extensions.
		/// </summary>
		public void ProcessElements(TextWriter output, MarkUp formatMirror)
		{
			if (IsValid && Template != null)
			{
				#region Write any child elements to target markup markup.
				// Select all child elements that are not marked as includes.
				StringBuilder sbElementName = new StringBuilder();
				// Selects direct children lacking the marker attribute, so marked include elements
				// are not written again.
				XmlNodeList childElements = Template.SelectNodes(
					sbElementName.Append("./*[not(@")
					.Append(NAME_MARKER_ATTRIBUTE).Append(")]").ToString());

				output.WriteLine();

				string childXml;
				foreach (XmlElement child in childElements)
				{
					// The mirror, when given, supplies the indentation in place of the target's
					// own.
					if (TargetMarkUp.AllowingFormatting)
					{
						if (formatMirror == null)
						{
							TargetMarkUp.WriteIndentation(output);
						}
						else
						{
							formatMirror.WriteIndentation(output);
						}
					}

					if (this.EncoderDecoder != null)
					{
						// Child XML is decoded when an encoder is set, so escaped content is
						// written in its original form.
						childXml = EncoderDecoder.Decode(new StringBuilder(child.OuterXml)).ToString();
					}
					else
						childXml = child.OuterXml;
					output.WriteLine(childXml);
				}
				#endregion Write any child elements to target markup markup.
			}
		}
	}
}
