namespace AlleNor.Modelling
{
    /// <summary>
    /// Defines a special enumereated type that is used in conjunction with -RuntimeClasses- to provide
    /// a mechanism for filtering and grouping RuntimeClass instances according to function to automatically generate
    /// certain classes where they are missing.
    /// </summary>
    public enum InstanceClassifications
    {
        /// <summary>
        /// Unknown is first, so it is value 0 and the default for unset fields.
        /// </summary>
        Unknown, Model, System, PagingInfrastructure, Messaging, UI
    }
}
