namespace AlleNor.Modelling
{
    /// <summary>
    /// Provides names for the accessiblity levels offered by Method and Properties containers.
    /// </summary>
    public static class AccessibilityLevels
    {
        /// <summary>
        /// These are emitted directly into generated C#, so they must stay exact lowercase
        /// keywords.
        /// </summary>
        public const string PRIVATE = "private";
        public const string PUBLIC = "public";
        public const string INTERNAL = "internal";
        public const string PROTECTED = "protected";
    }

    /// <summary>
    /// Represents an object that represents text that needs to be encoded in some form
    /// but that originated from another source.
    /// </summary>
    public interface ITextSource
    {
        string GetText();
        void WriteText(System.IO.TextWriter output);
    }
}
