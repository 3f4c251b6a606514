namespace AlleNor.IO
{
    /// <summary>
    /// Combines the text already at the destination with the new text; returns false when nothing
    /// needs writing.
    /// </summary>
    public delegate bool AdditionalTextDelegate(string oldText, string newText, out string mergedText);
}
