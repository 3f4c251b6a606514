/*
 * Names target formats for generated comments: WCF service styles, HTML and four C# comment forms.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum CommentExpressionModes
    {
        Unknown,
        WCFSoap,
        WCFRest,
        WCFRestCustom,
        WCFWebApi,
        HTML,
        CSharpMethodComment,
        CSharpClassComment,
        CSharpInlineComment,
        CSharpBlockComment
    }
}
