namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class HTMLBoundSpan : HTMLGenericElement
    {
        /// <summary>
        /// 
        /// </summary>
        public HTMLBoundSpan(string fieldName, string cssClassName)
            : base("span")
        {            
            this.Class = cssClassName;
            // The span's content is an HTML-encoded Eval binding, giving for example '<%#
            // AlleNor.UI.ApplicationManager.HtmlEncode( Eval("Name") ) %>'.
            this.Children.Add(new TEXTLiteral(ASPBinder.GetSimpleEvalExpression(fieldName, true)));
        }
    }
}
