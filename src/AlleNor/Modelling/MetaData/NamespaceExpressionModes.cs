namespace AlleNor.Modelling.MetaData
{
    public enum NamespaceExpressionModes
    {
        /// <summary>
        /// Unknown is zero, the default when no mode has been chosen.
        /// </summary>
        Unknown,
        /// <summary>
        /// Include file (folder) root as encountered: All.Names.Space.Java
        /// </summary>
        Full,
        /// <summary>
        /// Strip Off First Elem: Names.Space.Java
        /// </summary>
        ExcludeRoot
    }
}
