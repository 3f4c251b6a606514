/*
 * Builds the UpdateParameters markup of an object data source with two Object-typed parameters:
 * the current value and its old-value counterpart.
 */
using System;


namespace AlleNor.Modelling.MetaData
{
    public class ASPObjectDataSourceUpdateParameters : MarkUp
    {
        private string _MarkUpElementName = "UpdateParameters";
        private string _OldValuesParameterFormatString;

        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        public override string IdentityAttributeName
        {
            get { return null; }
        }

        public ASPObjectDataSourceUpdateParameters(string parameterName, string oldValuesParameterFormatString)
        {
            _OldValuesParameterFormatString = oldValuesParameterFormatString;
            Children.Add( new ASPObjectDataSourceParameter( parameterName, "Object", null, null ) );
            // The old-value name replaces {0} with the parameter name; for example, "original_{0}"
            // with "Price" gives "original_Price". A null format string throws here.
            Children.Add( new ASPObjectDataSourceParameter( oldValuesParameterFormatString.Replace( "{0}", parameterName ), 
                "Object", null, null ) );
        }
    }

}
