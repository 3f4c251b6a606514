/*
 * Describes an ASP.NET FileUpload server control as text for generated code: the property that
 * holds the user's value, an empty byte array as the default value, the control's full type name,
 * its markup element name and an ID built from the data field name.
 */
using System.Text;
using System.Web.UI;

namespace AlleNor.Modelling.MetaData
{
    public class ASPFileUpload
        : ASPInputWebControl
    {
        public override string UserValuePropertyStatment
        {
            get
            {
                // FileBytes is the FileUpload property that exposes the uploaded content as a byte
                // array.
                return "FileBytes";
            }
        }

        public override string DefaultValueStatment
        {
            get
            {
                return "new byte[] { }";
            }
        }

        public override string FullTypeName
        {
            get
            {
                // Filled in only on the first read, so a type name already set on the base is
                // kept.
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = typeof(System.Web.UI.WebControls.FileUpload).FullName;
                }
                return base.FullTypeName;
            }
        }

        /// <summary>
        /// Holds the mark up element name of the server control associated with this instance.
        /// </summary>
        private string _MarkUpElementName = "asp:FileUpload";


        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }
        
        /// <summary>
        /// Constructs a new ASPFileUpload instance.
        /// </summary>
        /// <param name="fieldName">The associated data field name.</param>
        public ASPFileUpload(string fieldName)
            : base(fieldName)
        {
            InputValidator.ArgumentNullOrEmptyCheck(fieldName, "fieldName");
            // Runs after the null or empty check, so the ID is built only from a usable field
            // name.
            base.ID = CreateId(fieldName);
        }

        public static string CreateId(string fieldName)
        {
            // For example, field name "Photo" gives the ID "fileUploadPhoto".
            return "fileUpload" + fieldName;
        }

        public override StringBuilder GetUserReinitializationStatement()
        {
            // An empty builder means no reinitialization statement is produced for this control.
            return new StringBuilder();
        }
    }
}
