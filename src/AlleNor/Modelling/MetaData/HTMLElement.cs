/*
 * Base for HTML elements whose common attributes (style, id, class, name and mouse or click
 * handlers) are read and written through the markup attribute getters and setters, keyed by
 * attribute name. The id attribute doubles as the element's declarative identity. The server type
 * name falls back to HtmlGenericControl.
 */
namespace AlleNor.Modelling.MetaData
{
	public abstract class HTMLElement : MarkUp
	{
		#region Attributes

		public string style
		{
			get { return GetAttributeValue("style"); }
			set { SetAttributeValue("style", value); }
		}

		public string id
		{
			get { return GetAttributeValue("id"); }
			set { SetAttributeValue("id", value); }
		}

		public string onclick
		{
			get { return GetAttributeValue("onclick"); }
			set { SetAttributeValue("onclick", value); }
		}

		public string name
		{
			get { return GetAttributeValue("name"); }
			set { SetAttributeValue("name", value); }
		}

		public string onMouseOver
		{
			get { return GetAttributeValue("onMouseOver"); }
			set { SetAttributeValue("onMouseOver", value); }
		}

		public string onMouseOut
		{
			get { return GetAttributeValue("onMouseOut"); }
			set { SetAttributeValue("onMouseOut", value); }
		}

		/// <summary>
		/// The property is named Class, but the attribute key it reads and writes is lower-case
		/// "class".
		/// </summary>
		public string Class
		{
			get { return GetAttributeValue("class"); }
			set { SetAttributeValue("class", value); }
		}

		#endregion

		#region Overrides

		public override string DeclarativeIdentity
		{
			get { return id; }
		}

		public override string FullTypeName
		{
			get
			{
				// Filled on first read only, so a type name assigned earlier through the base is
				// kept.
				if(base.FullTypeName == null)
				{
					base.FullTypeName = "System.Web.UI.HtmlControls.HtmlGenericControl";
				}
				return base.FullTypeName;
			}
		}

		public override string IdentityAttributeName
		{
			get { return "id"; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Null or empty arguments are skipped and no setter is called for them. For example, ("",
		/// null, "box") sets only class="box".
		/// </summary>
		public HTMLElement(string idValue, string styleValue, string classValue)
		{
			if(!string.IsNullOrEmpty(idValue))
			{
				id = idValue;
			}
			if(!string.IsNullOrEmpty(styleValue))
			{
				style = styleValue;
			}
			if(!string.IsNullOrEmpty(classValue))
			{
				Class = classValue;
			}
		}

		public HTMLElement()
		{
		}

		#endregion
	}
}
