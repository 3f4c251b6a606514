/*
 * Lists the categories a member can be selected by: access level, the static, new, override and
 * virtual modifiers, or a void return type.
 */
namespace AlleNor.TextMerge.CSharpParsers {

    public enum FilterTypes {
        Unknown = 0,
        All,
        Public,
        Private,
        Internal,
        Protected,
        ProtectedInternal,
        Static,
        New,
        Override,
        Virtual,
        VoidReturnType,
    }
}
