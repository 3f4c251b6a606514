/*
 * Represents an ASP.NET parameter element (asp:Parameter by default) whose properties are read and
 * written as named markup attributes. Name serves as the identity attribute. The constructor
 * always sets Name and Type, and sets DefaultValue and Direction only when they are non-empty.
 */
using System;
using System.Xml.Serialization;
using AlleNor.Modelling.GenerationManagement;


namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Describes a parameter that may be passed to an ASP Object Data source.
    /// </summary>

    public class ASPObjectDataSourceParameter : MarkUp
    {
        #region override members
        /// <summary>
        /// Defaults to asp:Parameter, but the setter lets the element name be changed.
        /// </summary>
        string _MarkUpElementName = "asp:Parameter";
        public override string MarkUpElementName
        {
            get
            {
              
                return this._MarkUpElementName;
            }

            set
            {
                this._MarkUpElementName = value;
            }
        }



        public override string IdentityAttributeName
        {
            get { return "Name"; }
           
        }     
        #endregion override members
     

        /// <summary>
        /// Never set by the constructor; it must be assigned separately.
        /// </summary>
        public string QueryStringField
        {
            get { return GetAttributeValue("QueryStringField"); }
            set { SetAttributeValue("QueryStringField", value); }
        }

        public string Name
        {
            get { return GetAttributeValue("Name"); }
            set { SetAttributeValue("Name", value); }
        }

        public string Type
        {
            get { return GetAttributeValue("Type"); }
            set { SetAttributeValue("Type", value); }
        }

        public string DefaultValue
        {
            get { return GetAttributeValue("DefaultValue"); }
            set { SetAttributeValue("DefaultValue", value); }
        }

        public string Direction
        {
            get { return GetAttributeValue("Direction"); }
            set { SetAttributeValue("Direction", value); }
        }

   
        public ASPObjectDataSourceParameter(string name, string type, string defaultValue, string direction )                      
        {
            this.Name = name;
            this.Type = type;
            // A null or empty default value leaves the attribute unset instead of writing an empty
            // one.
            if (!string.IsNullOrEmpty(defaultValue))
                this.DefaultValue = defaultValue;           
            if (!string.IsNullOrEmpty(direction))
                this.Direction = direction;
        }
    }
}
