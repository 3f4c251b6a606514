/*
 * A markup node with no element of its own, identified only by its Id. When written, it outputs
 * just its child elements. It is marked non-templateable and reports no identity attribute name.
 */
using System.IO;

namespace AlleNor.Modelling.MetaData
{
    public class MarkUpPlaceHolder : MarkUp
    {

        #region Constructors
        public MarkUpPlaceHolder(string id) : this() 
        {
            this.Id = id;
        }
        public MarkUpPlaceHolder()
        {
            IsTemplateable = false;
        }
        #endregion

        #region Properties
        public override string IdentityAttributeName
        {
            get { return null;}
        }
        #endregion


        #region Methodes
        public override void WriteText(TextWriter output)
        {
            //Write Child elements
           base.WriteChildElements( output);
        }
        #region Pseudo code properties
        
        /// <summary>
        /// A null element name with an ignored setter keeps the placeholder from ever being given a
        /// tag name.
        /// </summary>
        public override string MarkUpElementName
        {
            get { return null; }
            set
            {
                ;
            }
        }
        
        #endregion
        #endregion




    }

}
