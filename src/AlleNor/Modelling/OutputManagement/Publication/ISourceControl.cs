namespace AlleNor.Modelling.OutputManagement.Publication
{
    /// <summary>
    /// Provides source control functionality.
    /// </summary>
    public interface ISourceControl
    {
        /// <summary>
        /// Gets a flag denoting whether source control is enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if source control is enabled; otherwise, <c>false</c>.
        /// </value>
        bool SourceControlEnabled { get; }

        /// <summary>
        /// Checks out the file.
        /// </summary>
        /// <param name="fullFileName">Full name of the file.</param>
        bool CheckOutFile(string fullFileName);

        /// <summary>
        /// Determines whether the specified file is checked out.
        /// </summary>
        /// <param name="fullFileName">Full name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the specified file is checked out; otherwise, <c>false</c>.
        /// </returns>
        bool IsFileCheckedOut(string fullFileName);

        /// <summary>
        /// Determines whether the specified file is under source control.
        /// </summary>
        /// <param name="fullFileName">Full name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the specified file is under source control; otherwise, <c>false</c>.
        /// </returns>
        bool IsFileUnderSourceControl(string fullFileName);
    }
}
