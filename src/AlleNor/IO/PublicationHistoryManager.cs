/*
 * Keeps a history of publications as batches of PublishedItem records, each holding the
 * destination path, the source path relative to the source location, the later of creation and
 * write time, and the size. LogPublication appends records to the active batch, starting one on
 * demand. HasBeenExternallyModified looks a destination up in earlier batches and compares it with
 * the file on disk. CleanUpDestination deletes top-level destination files that have no same-named
 * top-level source file, but only those the history reports as unmodified. It then sets IsValid to
 * false, so any later logging, lookup or cleanup on the same instance does nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AlleNor.IO.Publication;

namespace AlleNor.IO
{
    using Batch = PublicationBatch;
    using ItemListing = PublishedItem;
    using ListOfBatches = PublicationBatches;

    public class PublicationHistoryManager : HistoryManagerBase<ListOfBatches, Batch, ItemListing>
    {
        protected override string HistoryFileFormat
        {
            get { return "ph36_{0}.xml"; }
	    }

        public PublicationHistoryManager()
        {
        }

        public PublicationHistoryManager(string historyStorePath, bool onlyCheckPriorForLastModificationHistory, string targetDestination, string sourceLocation)
            : base(historyStorePath, onlyCheckPriorForLastModificationHistory, targetDestination, sourceLocation)
        {
        }

        public override int MaximumManagedBatches
        {
 	        get { return 5; }
        }

        /// <summary>
        /// Returns null when the manager is not valid or the comparison throws, true when no
        /// earlier batch records the file, and otherwise the base comparison of the file against
        /// its record.
        /// </summary>
        public bool? HasBeenExternallyModified(System.IO.FileInfo destination)
        {
            bool? externallyModified = null;
            if (IsValid)
            {
                ItemListing item = FindInHistory(destination.FullName);
                
                if (item != null)
                {
                    try
                    {
                        // Refreshes the cached attributes so the comparison sees the file's
                        // current state on disk.
                        destination.Refresh();
                        externallyModified = HasFileBeenExternallyModified(destination, item);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A destination with no history record is treated as modified, which keeps
                    // cleanup from deleting files this manager never published.
                    externallyModified = true;
                }
            }
            
            return externallyModified;
        }

        public void LogPublication(System.IO.FileInfo source, System.IO.FileInfo destination)
        {
            if (IsValid)
            {
                AlleNor.InputValidator.ArgumentNullCheck(source, "source");
                AlleNor.InputValidator.ArgumentNullCheck(destination, "destination");

                // The first publication after construction or after a batch ends opens a new
                // batch.
                if (ActiveBatch == null)
                {
                    this.StartNewBatch();
                }

                // StartTime is stamped only for the batch's first item; EndTime is moved forward
                // after every item.
                if (ActiveBatch.Items.Count == 0)
                {
                    ActiveBatch.StartTime = DateTime.UtcNow;
                }

                ItemListing pubItem = new ItemListing();

                pubItem.DestinationFilePath = destination.FullName;
                // The source path is stored relative to SourceLocation, while the destination path
                // is stored as a full path.
                pubItem.SourceFilePath = DirectoryReaderWriter.GetRelativePath(SourceLocation, source.FullName);

                destination.Refresh();
                // Takes whichever stamp is later, so a copy that kept an older write time still
                // records its creation; for example, created 10:05 and written 09:00 gives 10:05.
                DateTime lastTimeTouched = (destination.CreationTimeUtc > destination.LastWriteTimeUtc) ? destination.CreationTimeUtc : destination.LastWriteTimeUtc;

                pubItem.FileCreationTime = lastTimeTouched;
                pubItem.DestinationSize = destination.Length;

                ActiveBatch.Items.Add(pubItem);

                ActiveBatch.EndTime = DateTime.UtcNow;
            }
        }

        internal static PublicationHistoryManager CreateNullManager()
        {
            return new PublicationHistoryManager();
        }

        /// <summary>
        /// Deletes top-level destination files that are absent from the source and unmodified since
        /// publication, reports their relative paths, and makes the manager unusable afterwards.
        /// </summary>
        internal void CleanUpDestination(out System.Collections.Generic.List<string> filesRemoved)
        {
            filesRemoved = null;

            if (IsValid)
            {
                // Any open batch is ended before the history is consulted.
                if (BatchConcluded == false)
                {
                    EndBatch();
                }

                System.IO.DirectoryInfo source = new System.IO.DirectoryInfo(SourceLocation);
                System.IO.DirectoryInfo destination = new System.IO.DirectoryInfo(TargetDestination);

                filesRemoved = new System.Collections.Generic.List<string>();

                // Only top-level files are compared; subfolders on either side are ignored.
                System.IO.FileInfo[] destinationFiles = destination.GetFiles("*", System.IO.SearchOption.TopDirectoryOnly);
                System.IO.FileInfo[] sourceFiles = source.GetFiles("*", System.IO.SearchOption.TopDirectoryOnly);

                foreach (System.IO.FileInfo destinationFile in destinationFiles)
                {
                    bool found = false;
                    string destinationRelativePath = DirectoryReaderWriter.GetRelativePath(destination, destinationFile);

                    foreach (System.IO.FileInfo file in sourceFiles)
                    {
                        string sourceRelativePath = DirectoryReaderWriter.GetRelativePath(source, file); ;

                        // Names are matched ignoring case, so "A.txt" in the source keeps "a.txt"
                        // in the destination.
                        if (string.Equals(destinationRelativePath, sourceRelativePath, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        bool? externallyModified = HasBeenExternallyModified(destinationFile);

                        // Deletes only on a definite false; a null answer or true leaves the file
                        // in place.
                        if (externallyModified.HasValue && (externallyModified.Value == false))
                        {
                            destinationFile.Delete();

                            filesRemoved.Add(destinationRelativePath);
                        }
                    }
                }

                // Marks the manager spent, so later calls on this instance do nothing.
                IsValid = false;
            }
        }

        /// <summary>
        /// Searches only PriorBatch when so configured; otherwise it walks the batches newest key
        /// first, skipping the active batch, and the first hit wins. For example, with keys 3, 2
        /// and 1 and active key 3, batch 2 is searched before batch 1.
        /// </summary>
        private ItemListing FindInHistory(string fullDestinationName)
        {
            ItemListing item = null;

            if (this.OnlyCheckPriorForLastModificationHistory)
            {
                item = this.FindPublishedItem(fullDestinationName, this.PriorBatch);
            }
            else
            {
                IOrderedEnumerable<Batch> orderedBatches = this.Batches.OrderByDescending(p => p.Key);
                
                foreach (Batch orderedBatch in orderedBatches)
                {
                    if (orderedBatch.Key != this.ActiveBatchKey)
                    {
                        item = this.FindPublishedItem(fullDestinationName, orderedBatch);

                        if (item != null)
                        {
                            break;
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Returns the first item whose destination path matches ignoring case, or null for a null
        /// or empty batch.
        /// </summary>
        private ItemListing FindPublishedItem(string fullDestinationName, Batch batch)
        {
            ItemListing item;
            
            if (batch != null && batch.Items.Count > 0)
            {
                item = batch.Items.Find(p => string.Equals(p.DestinationFilePath, fullDestinationName, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// Supplies the base class with empty batch and batch-list instances of the concrete types.
        /// </summary>
        protected override Batch GetEmptyNewBatch()
        {
 	        return new Batch();
        }

        protected override ListOfBatches GetEmptyNewBatches()
        {
 	        return new ListOfBatches();
        }
    }
}
