namespace AlleNor.IO
{
    /// <summary>
    /// How a file is written over its counterpart in the destination folder.
    /// </summary>
    public enum TransferOptions
    {
        /// <summary>Not transferred.</summary>
        None = 0,
        /// <summary>Always copied over the destination.</summary>
        Overwrite,
        /// <summary>Copied only when the destination is missing or its content differs.</summary>
        OverwriteFileWithNewOnly,
        /// <summary>A destination that exists is merged with the new text by the transfer's AdditionalTextDelegate.</summary>
        MergeFileMethods,
        /// <summary>Copied unless the destination was changed since it was published (then the destination is kept).</summary>
        MergeFileContent,
        /// <summary>Project files: copied when the destination is missing; an existing one is kept for the project-file merge.</summary>
        LiquidXmlMergeProject
    }
}
