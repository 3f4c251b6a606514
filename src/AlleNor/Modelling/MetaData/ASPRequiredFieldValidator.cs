using System.Xml.Serialization;

using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// asp:RequiredFieldValidator - server control for validating required input for a field.
    /// </summary>
    /// <example>
    /// &lt;asp:RequiredFieldValidator id="[field]Required" runat="server" ControlToValidate="[field]" ErrorMessage=" must be supplied (indicate something here)."&gt;*&lt;/asp:RequiredFieldValidator&gt;
    /// See Also : <see cref="AlleNor.Modelling.MetaData.MarkUp" />
    /// </example>
    public class ASPRequiredFieldValidator : ASPBaseValidator
    {
        #region consts
        #endregion

        #region properties
        public string InitialValue
        {
            get
            {
                return GetAttributeValue( "InitialValue" );
            }
            set
            {
                SetAttributeValue( "InitialValue", value );
            }
        }
        #endregion

        #region methods
        #endregion

        #region impl markup        

        private string _MarkUpElementName = "asp:RequiredFieldValidator";
        /// <summary>
        /// Returns the name of thi markup element, in outputStyle "asp:RequiredFieldValidator".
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
        #endregion
        #region impl MarkUpServerControl

        /// <summary>
        /// Provides the class ( static type ) name of the markup server control.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                return "System.Web.UI.WebControls.RequiredFieldValidator";
            }
        }
        #endregion
        #region ctor
        /// <summary>
        /// Sets initializing information.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="controlToValidate"></param>
        public ASPRequiredFieldValidator( string fieldName, string controlToValidate )
            : base( fieldName )
        {
            // The ID is "vldRq" plus the field name, so "Name" gives "vldRqName". Two validators
            // for the same field would share an ID.
            ID = "vldRq" + fieldName;
            runat = "server";
            ControlToValidate = controlToValidate;
            ErrorMessage = string.Format( "{0} is required", fieldName );
            // The asterisk is the text shown at the control when validation fails; the longer
            // message goes to ErrorMessage.
            Children.Add( new TEXTLiteral( "*" ) );
        }
        #endregion
    }
}
