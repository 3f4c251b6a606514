/*
 * Copies files from a source folder into a destination folder and records each copy in a
 * publication history, so that later runs can tell the destination files this writer produced from
 * ones changed by something else. PublishFiles builds the transfer list, creates a writer for the
 * destination, and swaps the default manager for a store-backed one when a store location is
 * given. It then runs the transfer, ends the history batch and cleans up the destination.
 * InitializeHistoryManager must run before TransferFiles so that LogTransfer writes into the real
 * history, and FinalizeHistoryManager must run last.
 */
using System.Collections.Generic;
using AlleNor;

namespace AlleNor.IO.Publication
{
    public class PublicationReaderWriter: DirectoryReaderWriter
    {
        /// <summary>
        /// Starts as the parameterless manager from CreateNullManager and is replaced only when a
        /// history store location is supplied.
        /// </summary>
        private PublicationHistoryManager _PublicationHistoryManager;

        #region Constructors 

        public PublicationReaderWriter(string folderPath)
            : base(folderPath)
        {
            _PublicationHistoryManager = PublicationHistoryManager.CreateNullManager();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the history gives a definite "not externally modified"; a null
        /// answer (manager not valid, or the lookup threw) counts as not created by this writer.
        /// </summary>
        protected override bool CreatedBySelf(System.IO.FileInfo destinationFile)
        {
            bool createdBySelf = false;
            
            if (destinationFile != null)
            { 
                // HasBeenExternallyModified also answers true for a file that has no record in
                // earlier batches, so unknown files are never claimed.
                bool?  externallyModified = _PublicationHistoryManager.HasBeenExternallyModified(destinationFile);
                
                if (externallyModified.HasValue)
                { 
                    createdBySelf = !externallyModified.Value;
                }
            }

            return createdBySelf;
        }

        /// <summary>
        /// Records one copied file in the history, falling back to a FileInfo built from
        /// destinationFullPath when no destination FileInfo is passed.
        /// </summary>
        protected override void LogTransfer(System.IO.FileInfo file, System.IO.FileInfo destinationFile, string destinationFullPath)
        {
            System.IO.FileInfo destFile = destinationFile;

            if (destFile == null)
            {
                destFile = new System.IO.FileInfo(destinationFullPath);
            }

            // Logs only when both source and destination are present on disk, since LogPublication
            // reads the destination's times and length.
            if (destFile != null && file != null  && destFile.Exists && file.Exists)
            {
                _PublicationHistoryManager.LogPublication(file, destFile);
            }
        }

        /// <summary>
        /// destinationFilesRemoved receives the destination-relative paths that cleanup deleted,
        /// and an empty list when nothing was removed or no history store was used.
        /// </summary>
        public static void PublishFiles(System.IO.DirectoryInfo source, System.IO.DirectoryInfo destination, string inclusionFilters, string exclusionFilters, TransferOptions baseTransferOption, Dictionary<string, TransferOptions> specializedTransferOptions, AdditionalTextDelegate additionalTextDelegate, string historyStoreLocation, out List<string> destinationFilesRemoved)
        {
            AlleNor.InputValidator.ArgumentNullCheck(source, "source");
            AlleNor.InputValidator.ArgumentNullCheck(destination, "destination");

            List<FileTransferInfo> fileTransferInfoBatch = DirectoryReaderWriter.CreateFileTransferInfoBatch(source, inclusionFilters, exclusionFilters, baseTransferOption, specializedTransferOptions);

            PublicationReaderWriter directWriter = new PublicationReaderWriter(destination.FullName);

            // Must precede TransferFiles so each transfer is logged into the store-backed manager
            // rather than the default one.
            directWriter.InitializeHistoryManager(historyStoreLocation, source);
            directWriter.TransferFiles(fileTransferInfoBatch, additionalTextDelegate);
            destinationFilesRemoved = directWriter.FinalizeHistoryManager();
        }

        /// <summary>
        /// Closes the current batch, then deletes stale destination files, and never returns null.
        /// </summary>
        private List<string> FinalizeHistoryManager()
        {
            List<string> removedPublishedFilePaths = null;

            if(_PublicationHistoryManager != null)
            {
                _PublicationHistoryManager.EndBatch();
                _PublicationHistoryManager.CleanUpDestination(out removedPublishedFilePaths);
            }
            
            // CleanUpDestination leaves the list null when the manager is not valid, so the caller
            // still gets an empty list.
            if(removedPublishedFilePaths == null)
            {
                removedPublishedFilePaths = new List<string>();
            }

            return removedPublishedFilePaths;
        }

        protected virtual void InitializeHistoryManager(string historyStoreLocation, System.IO.DirectoryInfo sourceLocation)
        {
            
            // A null or empty location keeps the constructor's manager; passing false makes
            // lookups search every stored batch except the active one, not just the prior batch.
            if(string.IsNullOrEmpty(historyStoreLocation) == false)
            {
                _PublicationHistoryManager = new PublicationHistoryManager(historyStoreLocation, false, this.InitialFolder.FullName, sourceLocation.FullName);
            }

        }
        #endregion
    }
}
