namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Describes an ASP master page
    /// </summary>
    public class ASPMasterPage
    {
        /// <summary>
        /// This is an empty marker type that carries no attributes or members.
        /// </summary>
        public ASPMasterPage()
            : base()
        {

        }
    }
}
