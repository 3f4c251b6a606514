using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using AlleNor;
using AlleNor.Serialization;
using AlleNor.Collections;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Wraps metadata information for templates. This class helps manage metadata templates associated with an element.
	/// </summary>
	[XmlRoot]
	public class TemplateContainers : Attribute
	{
		/// <summary>
		/// The core of this class: Templates are held in this (List) property.
		/// </summary>
		private List<TemplateContainer> _Items;

		/// <summary>
		/// An instance of the nested class <see cref="HeaderInfo"/> that holds meta data such as configurable controls
		/// </summary>
		private HeaderInfo _Header;

		/// <summary>
		/// Gets or sets an instance of <see cref="HeaderInfo"/> that holds information such as configurable controls
		/// </summary>
		/// <value>An instance of <see cref="HeaderInfo"/></value>
		public HeaderInfo Header
		{
			get
			{
				return _Header;
			}
			set
			{
				_Header = value;
			}
		}

		/// <summary>
		/// The templates repository
		/// </summary>
		/// <value>The templates</value>
		[XmlElement("Container", typeof(TemplateContainer))]
		public List<TemplateContainer> Items
		{
			get
			{
				return _Items;
			}
			set
			{
				_Items = value;
			}
		}

		/// <summary>
		/// Intantiates a new instance of this class
		/// </summary>
		public TemplateContainers()
		{
			_Items = new List<TemplateContainer>();
		}

		/// <summary>
		/// Creates a new instance of this class with items supplied
		/// </summary>
		/// <param name="items"></param>
		public TemplateContainers(IEnumerable<TemplateContainer> items)
		{
			InputValidator.ArgumentNullCheck(items, "items");
			_Items = new List<TemplateContainer>();
			_Items.AddRange(items);
		}

		/// <summary>
		/// Ensures a control group exists for each known template type of the given consumer type.
		/// </summary>
		/// <param name="consumerType"></param>
		public void InitEmptyTemplate(TemplateConsumerTypes consumerType)
		{
			// Every TemplateTypes name except Unknown gets a group, so adding a member to the enum
			// adds a group here without any change to this method.
			var templateTypes = Enum.GetNames(typeof(TemplateTypes));
			var enumType = typeof(TemplateTypes);
			TemplateTypes tt;
			foreach (var templateType in templateTypes)
			{
				// Enum.Parse on names taken from Enum.GetNames cannot fail, so each name maps back
				// to its own member.
				tt = (TemplateTypes)Enum.Parse(enumType, templateType);
				if(tt != TemplateTypes.Unknown)
					this.GetRequiredControlGroup(consumerType, tt);
			}
		}
		
		/// <summary>
		/// Changes the reference pointing to all controls associated with a given consumer type AND template type.
		/// </summary>
		/// <param name="group">The new contols you wish to associate with the consumer type and template type</param>
		/// <param name="consumerType">The type of project that is consuming this meta data</param>
		/// <param name="templateType">The type of template being associtated with the controls</param>
		public void SetControlGroup(NamedGroup<Attribute> group, TemplateConsumerTypes consumerType, TemplateTypes templateType)
		{
			// Header and ControlGroups can be null after XML deserialization, so both are
			// recreated before the search.
			if (this.Header == null) Header = new HeaderInfo();
			if (this.Header.ControlGroups == null) this.Header.ControlGroups = new NamedGroups<Attribute>();

			var ct = consumerType.ToString();
			var tt = templateType.ToString();

			var controlGroup = this.Header.ControlGroups;

			// The loop runs backwards so RemoveAt does not shift indexes still to be visited; it
			// stops at the first match, so only one existing group per consumer and template pair
			// is replaced.
			for (var i = controlGroup.Count - 1; i >= 0; i--)
			{
				var cg = controlGroup[i];
				if (ct.Equals(cg.UserDefinedType, StringComparison.Ordinal)
						&& tt.Equals(cg.Name, StringComparison.Ordinal))
				{
					controlGroup.RemoveAt(i);
					break;
				}
			}

			// The new group is added as given, so its own UserDefinedType and Name are not checked
			// against consumerType and templateType.
			controlGroup.AddGroup(group);
		}

		/// <summary>
		/// Gets a group of controls associated by the consumer type and template type
		/// </summary>
		/// <param name="consumerType">The consumer to base the search by a list of attributes.. this is the consumer of whatever meta data type this is</param>
		/// <param name="templateType">The template type.. the list of controls to be fetched must be associated with these criteria of parameters</param>
		/// <returns>The group of controls associated with the (2) parameters of this method</returns>
		public NamedGroup<Attribute> GetControlGroup(TemplateConsumerTypes consumerType, TemplateTypes templateType)
		{
			// This can add default groups to Header, so a call that only reads still changes the
			// instance the first time it runs.
			EnsureDefaultControls();

			var ct = consumerType.ToString();
			var tt = templateType.ToString();
			NamedGroup<Attribute> controlGroup = null;
			// The first group whose UserDefinedType equals the consumer name and whose Name equals
			// the template name wins; null means no group matched, even after the defaults were
			// added.
			foreach (var group in this.Header.ControlGroups)
			{
				if (ct.Equals(group.UserDefinedType, StringComparison.Ordinal)
						&& tt.Equals(group.Name, StringComparison.Ordinal))
				{
					controlGroup = group;
					break;
				}
			}

			return controlGroup;
		}

		/// <summary>
		/// A wrapper around GetControlGroup that guarantees an instance of a control group based on the consumer type and template type.
		/// If the control group matching the criteria doesn't exist, an empty one is created and inserted into the control groups
		/// within this instance.
		/// </summary>
		/// <param name="consumerType">The consumer that will be surfacing the controls.</param>
		/// <param name="templateType">The template type to be returned</param>
		/// <returns>The control group identified, or the newly created empty group.</returns>
		public NamedGroup<Attribute> GetRequiredControlGroup(TemplateConsumerTypes consumerType, TemplateTypes templateType)
		{
			var controlGroup = this.GetControlGroup(consumerType, templateType);

			if (controlGroup == null)
			{
				// The empty group takes its names from the same ToString calls GetControlGroup
				// compares against, so a later lookup finds it.
				controlGroup = GetEmptyDefaultControlsGroup(consumerType, templateType);
				// Items is set to an empty list so callers can add controls without a null check.
				controlGroup.Items = new List<Attribute>();
				this.Header.ControlGroups.Add(controlGroup);
			}

			return controlGroup;
		}

		/// <summary>
		/// Specialized container that holds the values of controls, grouped by consumer type and template type.
		/// </summary>
		public class HeaderInfo
		{
			/// <summary>
			/// The core of the specialized container that holds the grouped values of controls
			/// </summary>
			private NamedGroups<Attribute> _ControlGroups;

			/// <summary>
			/// The control groups
			/// </summary>
			/// <value>The control groups.</value>
			[XmlArray("ControlGroups"), XmlArrayItem("Controls")]
			public NamedGroups<Attribute> ControlGroups
			{
				get
				{
					return _ControlGroups;
				}
				set
				{
					_ControlGroups = value;
				}
			}

			/// <summary>
			/// Initializes an instance of the nested class HeaderInfo
			/// </summary>
			public HeaderInfo()
			{
				// The 6 matches the default count from EnsureDefaultControls: three Aspx groups
				// with default controls, one empty Aspx DataItem group and three WCF groups; the
				// fourth Aspx group makes it seven.
				_ControlGroups = new NamedGroups<Attribute>(6);
			}
		}

		/// <summary>
		/// Gets the templates by target element id (used in an DOM that has ID attributes for the elements).
		/// </summary>
		/// <param name="elementId">The element id which will be used to reference the target element via the element's Id attribute.
		/// A null or empty value returns the templates without a target element id.</param>
		/// <returns>A collection of templates that reference the passed element id</returns>
		public List<TemplateContainer> GetByElementId(string elementId)
		{
			List<TemplateContainer> items;

			// A null or empty id picks templates whose own id is null or empty; any other id needs
			// an exact ordinal match, so the comparison is case-sensitive.
			if (!string.IsNullOrEmpty(elementId))
				items = _Items.FindAll(delegate(TemplateContainer tc) { return elementId.Equals(tc.TargetElementId, StringComparison.Ordinal); });
			else
				items = _Items.FindAll(delegate(TemplateContainer tc) { return string.IsNullOrEmpty(tc.TargetElementId); });

			return items;
		}

		/// <summary>
		/// Gets the templates by target element name.
		/// 
		/// The return results contain the element name passed.
		/// </summary>
		/// <param name="elementName">The element name which will be used to reference the target element</param>
		/// <returns></returns>
		public List<TemplateContainer> GetByElementName(string elementName)
		{
			List<TemplateContainer> items;

			// An empty name matches only templates with no target name, yet Add refuses such
			// templates, so those can come only from the constructor or from deserialization.
			if (!string.IsNullOrEmpty(elementName))
				items = this._Items.FindAll(delegate(TemplateContainer tc) { return elementName.Equals(tc.TargetElementName, StringComparison.Ordinal); });
			else
				items = this._Items.FindAll(delegate(TemplateContainer tc) { return string.IsNullOrEmpty(tc.TargetElementName); });

			return items;
		}

		/// <summary>
		/// Gets the template container identified by the classification passed (<see cref="TemplateTypes"/>).  The return results contain the classification passed.
		/// </summary>
		/// <param name="type">The class of templates to be returned</param>
		/// <returns>All of the templates contained in this class that match the template class passed</returns>
		public List<TemplateContainer> GetByClassification(TemplateTypes type)
		{
			var items = _Items.FindAll(delegate(TemplateContainer tc) { return tc.Classification == type; });
			return items;
		}
	

		/// <summary>
		/// Inserts a template container ensuring the TemplateContainer has a valid name, classification, and not the same element id if applicable.
		/// The last added template container will be the winning container if an equivalent is found in the repository.
		/// </summary>
		/// <param name="templateContainer">The template container to be added</param>
		public void Add(TemplateContainer templateContainer)
		{
			InputValidator.ArgumentNullCheck(templateContainer, "templateContainer");

			InputValidator.ArgumentNullOrEmptyCheck(templateContainer.TargetElementName, "templateContainer.TargetElementName");

			// Unknown is the default value of the enum, so a container whose Classification was
			// never set is rejected here.
			if(templateContainer.Classification == TemplateTypes.Unknown)
				throw new InvalidOperationException("Can't add a TemplateContainer with unknown classification");

			List<TemplateContainer> selected;

			// Two containers count as equal when classification, target name and DisplayType match
			// and both have no target id, or both have the same ordinal target id. A container
			// that has an id never replaces one that has none.
			if (string.IsNullOrEmpty(templateContainer.TargetElementId))
			{
				// FindAll returns a copy, so removing from _Items while looping over selected is
				// allowed.
				selected = this._Items.FindAll(delegate(TemplateContainer tc)
				{
					return
						tc.Classification == templateContainer.Classification 
							&& templateContainer.TargetElementName.Equals(tc.TargetElementName, StringComparison.Ordinal)
							&& tc.DisplayType == templateContainer.DisplayType 
							&& string.IsNullOrEmpty(tc.TargetElementId);
				});

				foreach (TemplateContainer tc in selected)
				{
					// delete the found container
					_Items.Remove(tc);
				}
			}
			else
			{
				selected = this._Items.FindAll(delegate(TemplateContainer tc)
				{
					return
						(tc.Classification == templateContainer.Classification) && (templateContainer.TargetElementName.Equals(tc.TargetElementName, StringComparison.Ordinal))
							&& tc.DisplayType == templateContainer.DisplayType 
							&& templateContainer.TargetElementId.Equals(tc.TargetElementId, StringComparison.Ordinal);
				});

				foreach (TemplateContainer tc in selected)
				{
					// delete the found container
					_Items.Remove(tc);
				}
			}			

			// The new container goes to the end of the list, so it takes the place of the one it
			// replaced and order changes.
			_Items.Add(templateContainer);
		}

		/// <summary>
		/// Adds a range of template containers from an <see cref="IEnumerable&lt;TemplateContainer>"/> 
		/// </summary>
		/// <param name="templateContainers"></param>
		public void AddRange(IEnumerable<TemplateContainer> templateContainers)
		{
			// Each item goes through Add, so duplicates inside templateContainers also replace
			// each other, and the last one wins. A null item throws part way through and leaves
			// the earlier items added.
			foreach(var template in templateContainers)
			{
				Add(template);
			}
		}

		/// <summary>
		/// Ensures the header.. the control groups are defined by IDE, TemplateType
		/// </summary>
		private void EnsureDefaultControls()
		{
			if(this.Header == null)
				Header= new HeaderInfo();

			if(this.Header.ControlGroups == null)
				this.Header.ControlGroups = new NamedGroups<Attribute>(6);

			var aspx = TemplateConsumerTypes.Aspx.ToString();
			var wcf = TemplateConsumerTypes.WCF.ToString();

			// The defaults are skipped when any group exists for a consumer, not only when every
			// template type has one, so a header with just one Aspx group gets no Aspx defaults.
			var aspxControlGroup = this.Header.ControlGroups.Items.Find(delegate(NamedGroup<Attribute> grp) { return aspx.Equals(grp.UserDefinedType, StringComparison.Ordinal); });
			var wcfControlGroup = this.Header.ControlGroups.Items.Find(delegate(NamedGroup<Attribute> grp) { return wcf.Equals(grp.UserDefinedType, StringComparison.Ordinal); });
			

			if (aspxControlGroup == null)
			{
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.Aspx, TemplateTypes.Merge));
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.Aspx, TemplateTypes.Transform));
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.Aspx, TemplateTypes.Wrap));
				// DataItem gets an empty group only for Aspx; WCF has no DataItem group until
				// GetRequiredControlGroup adds one.
				this.Header.ControlGroups.Add(GetEmptyDefaultControlsGroup(TemplateConsumerTypes.Aspx, TemplateTypes.DataItem));
			}
			
			if (wcfControlGroup == null)
			{
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.WCF, TemplateTypes.Merge));
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.WCF, TemplateTypes.Transform));
				this.Header.ControlGroups.Add(GetDefaultControls(TemplateConsumerTypes.WCF, TemplateTypes.Wrap));
			}
		}

		/// <summary>
		/// Creates a new group of controls just by the consumer type (IDE) and template type.  The group is empty.
		/// </summary>
		/// <param name="consumerType">The IDE for this group will be represented.</param>
		/// <param name="templateType">The template classification that this group will service</param>
		/// <returns>Returns a group of controls with only the ConsumerType and TemplateType defined.</returns>
		public NamedGroup<Attribute> GetEmptyDefaultControlsGroup(TemplateConsumerTypes consumerType, TemplateTypes templateType)
		{
			var items = new NamedGroup<Attribute>();
			items.UserDefinedType = consumerType.ToString();
			items.Name = templateType.ToString();

			return items;
		}

		/// <summary>
		/// Gets the default controls stored in an embedded resource for the given consumer type, labelled with the template type.
		/// The resource is deserialized every time this method is called.
		/// </summary>
		private NamedGroup<Attribute> GetDefaultControls(TemplateConsumerTypes consumerType, TemplateTypes templateType)
		{
			// Unknown and any other consumer type throw here, so EnsureDefaultControls only passes
			// Aspx and WCF.
			if(consumerType != TemplateConsumerTypes.Aspx && consumerType != TemplateConsumerTypes.WCF)
				throw new InvalidOperationException("Only Aspx and Wcf consumer types have been implemented");

			NamedGroup<Attribute> items;

			if(consumerType == TemplateConsumerTypes.Aspx)
			{
				// Every template type for a consumer starts from the same resource list; only
				// UserDefinedType and Name are overwritten, so they always follow the arguments
				// and not the resource values.
				items = (NamedGroup<Attribute>)AlleNor.Serialization.XmlSerializer.Deserialize(ConfigurableControls.AspxDefaultList, typeof(NamedGroup<Attribute>));
				items.UserDefinedType = consumerType.ToString();
				items.Name = templateType.ToString();
			}
			else // WCF
			{
				items = (NamedGroup<Attribute>)AlleNor.Serialization.XmlSerializer.Deserialize(ConfigurableControls.WcfDefaultList, typeof(NamedGroup<Attribute>));
				items.UserDefinedType = consumerType.ToString();
				items.Name = templateType.ToString();
			}

			return items;
		}
	}
}
