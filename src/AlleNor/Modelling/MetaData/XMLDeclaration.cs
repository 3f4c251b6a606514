using System.IO;
namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// XMLDeclaration defines the xml initiation text for a .aspx or .ascx file.
	/// </summary>
	public class XMLDeclaration : MarkUp
	{
        #region Properties

		/// <summary>
		/// Returns null, because the encapsulating markup outputStatement is not an xml element of any
		/// sort.
		/// </summary>
		public override string MarkUpElementName
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
        #endregion

        #region Constructors

		public XMLDeclaration()
		{
		}
		#endregion

        #region Methods
		/// <summary>
		/// Returns null, because the declaration has no identity attribute.
		/// </summary>
        public override string IdentityAttributeName 
        {
                get { return null; }
        }

		/// <summary>
		/// Emites the literal "&lt;?xml version="1.0" encoding="utf-8" ?&gt;" to the
		/// specified TextWriter
		/// </summary>
		/// <param name="output"></param>
		public override void WriteText(System.IO.TextWriter output)
		{
			output.Write( "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" );
		}
        #endregion
	}
}
