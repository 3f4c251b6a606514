using System;

namespace AlleNor.Modelling.MetaData
{
	#region ASP.NET Controls

	#region ASPControl Class

	/// <summary>
	/// This is the base class for all ASP.NET Control, these types of controls are rendered server side.
	/// When extending this class from this class it is recommended to follow the naming conventions of each
	/// control, and then provide overloaded constructors for each intended constructor style. Perferred Style is as follows.
	///		Constructor()
	///		Constructor(string metaDataSource)
	/// </summary>
	public abstract class ASPControl : MarkUp
	{
		// Data member for the variable text attribute name.
		private string _TextAttributeName = "Text";

		// Properties


		/// <summary>
		/// Will return the name of the text extending the attribute name by overriding the property.
		/// </summary>
		public virtual string TextAttributeName
		{
			// Subclasses override this to store the control's text under a different attribute
			// name; Text reads and writes through it.
			get { return _TextAttributeName; }
		}

		/// <summary>
		/// An ASP.NET control is identified in output by the value of its ID attribute, not by the
		/// base Id.
		/// </summary>
		public override string DeclarativeIdentity
		{
			get
			{
				return ID;
			}
		}

		// Populated Constructors
		public ASPControl()
		{
		}


		#region ASP Spesific Properties

		/// <summary>
		/// Every property below is a string that is kept as an inline attribute. Setting one for
		/// the first time appends it, so attributes are written in the order they were first set.
		/// </summary>
		public string runat
		{
			get { return GetAttributeValue("runat"); }
			set { SetAttributeValue("runat", value); }
		}

		public string ClientIDMode
		{
			get { return GetAttributeValue("ClientIDMode"); }
			set { SetAttributeValue("ClientIDMode", value); }
		}

		public string ID
		{
			get { return GetAttributeValue("ID"); }
			set { SetAttributeValue("ID", value); }
		}

		/// <summary>
		/// The attribute name comes from TextAttributeName on each call, so an override changes
		/// both where Text is stored and where it is read.
		/// </summary>
		public string Text
		{
			get { return GetAttributeValue(TextAttributeName); }
			set { SetAttributeValue(TextAttributeName, value); }
		}

		/// <summary>
		/// This must name the same attribute that the ID property writes, or InstanceIdentifier
		/// will return null for controls.
		/// </summary>
		public override string IdentityAttributeName
		{
			get { return "ID"; }
		}

		public string EnableTheming
		{
			get { return GetAttributeValue("EnableTheming"); }
			set { SetAttributeValue("EnableTheming", value); }
		}

		public string EnableViewState
		{
			get { return GetAttributeValue("EnableViewState"); }
			set { SetAttributeValue("EnableViewState", value); }
		}

		public string SkinID
		{
			get { return GetAttributeValue("SkinID"); }
			set { SetAttributeValue("SkinID", value); }
		}

		public string Visible
		{
			get { return GetAttributeValue("Visible"); }
			set { SetAttributeValue("Visible", value); }
		}

		#endregion
	}
	#endregion

	#region ASPWebControl Class
	/// <summary>
	/// This is the base class for all ASP.NET Web Controls, these types of controls are rendered server side.
	/// However are sent direct to the client browser for display. When writing elements that extend from this class
	/// it is recommmended that you follow the naming convention used in the original ASP.NET framework, then provide overloads
	/// for support of different constructor actions.  Preferred conventions:
	///		Constructor()
	///		Constructor(string metaDataSource)
	/// </summary>
	public abstract class ASPWebControl : ASPControl
	{
		#region Web Control Properties

		public string BackColor
		{
			get { return GetAttributeValue("BackColor"); }
			set { SetAttributeValue("BackColor", value); }
		}

		public string BorderColor
		{
			get { return GetAttributeValue("BorderColor"); }
			set { SetAttributeValue("BorderColor", value); }
		}

		public string BorderStyle
		{
			get { return GetAttributeValue("BorderStyle"); }
			set { SetAttributeValue("BorderStyle", value); }
		}

		public string BorderWidth
		{
			get { return GetAttributeValue("BorderWidth"); }
			set { SetAttributeValue("BorderWidth", value); }
		}

		public string CssClass
		{
			get { return GetAttributeValue("CssClass"); }
			set { SetAttributeValue("CssClass", value); }
		}

		public string Enabled
		{
			get { return GetAttributeValue("Enabled"); }
			set { SetAttributeValue("Enabled", value); }
		}

		public string ForeColor
		{
			get { return GetAttributeValue("ForeColor"); }
			set { SetAttributeValue("ForeColor", value); }
		}

		public string Height
		{
			get { return GetAttributeValue("Height"); }
			set { SetAttributeValue("Height", value); }
		}

		public string TabIndex
		{
			get { return GetAttributeValue("TabIndex"); }
			set { SetAttributeValue("TabIndex", value); }
		}
	
		public string ToolTip
		{
			get { return GetAttributeValue("ToolTip"); }
			set { SetAttributeValue("ToolTip", value); }
		}

		public string Width
		{
			get { return GetAttributeValue("Width"); }
			set { SetAttributeValue("Width", value); }
		}
		#endregion


		// Populated constructors
		public ASPWebControl(string metaDataSource)
		{
			// runat is set before MetaDataSource, so it is the first inline attribute and is
			// written first in the start tag.
			this.runat = "server";
			// This also sets the "$MetaData_Name$" entry to the same value.
			MetaDataSource = metaDataSource;
		}

		/// <summary>
		/// Enabled is stored as Boolean.TrueString or Boolean.FalseString, which is "True" or
		/// "False".
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			if (enabled)
				Enabled = Boolean.TrueString;
			else
				Enabled = Boolean.FalseString;
		}
	} 
	#endregion

	#endregion
}
