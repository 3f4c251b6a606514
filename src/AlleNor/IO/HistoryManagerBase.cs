namespace AlleNor.IO
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using AlleNor.Serialization;


    public abstract partial class HistoryManagerBase<TBatches, TBatch, TBatchItem> where TBatches : AlleNor.IO.BatchesBase<TBatch, TBatchItem>, new() where TBatch : AlleNor.IO.BatchBase<TBatchItem>, new() where TBatchItem : new()
    {
        #region Fields
        
        private bool _IsValid;
        private DirectoryReaderWriter _StoreFolder;
        private TBatches _Batches;
        
        private TBatch _ActiveBatch;
        private TBatch _PriorBatch;

        private bool _OnlyCheckPriorForLastModificationHistory;

        private string _TargetDestination;
        private string _HistoryFileName;
        private string _DestinationMachineName;
        private string _SourceLocation;
        /// <summary>
        /// Tolerance in ticks: 10000 ticks is one millisecond.
        /// </summary>
        private static long _MaxDiff = 10000;

        private bool _BatchConcluded;
        private long _ActiveBatchKey;

        #endregion


        #region properties
        /// <summary>
        /// Indicates whether history files should be checked up to the prior batch only or up till the last modification of the file.
        /// </summary>
        public bool OnlyCheckPriorForLastModificationHistory
        {
            get { return _OnlyCheckPriorForLastModificationHistory; }
        }

        /// <summary>
        /// Actual location of the document folder.
        /// </summary>
        protected string TargetDestination
        {
            get { return _TargetDestination; }
        }

        /// <summary>
        /// Indicates whether or not the batch has been concluded.
        /// </summary>
        protected bool BatchConcluded
        {
            get { return _BatchConcluded; }
        }

        protected string DestinationMachineName
        {
            get { return _DestinationMachineName; }
        }

        public string SourceLocation
        {
            get { return _SourceLocation; }
        }

        protected TBatch ActiveBatch
        {
            get { return _ActiveBatch; }
        }

        protected TBatch PriorBatch
        {
            get { return _PriorBatch; }
        }

        /// <summary>
        /// The active batch key
        /// </summary>
        public long ActiveBatchKey
        {
            get { return _ActiveBatchKey; }
        }

        public bool IsValid
        {
            get { return _IsValid; }
            protected set { _IsValid = value; }
        }

        public TBatches Batches
        {
            get { return _Batches; }
        }

        /// <summary>
        /// Represents a path to the xml file containing the publish/data upload history.
        /// </summary>
        protected abstract string HistoryFileFormat { get; }

        /// <summary>
        /// Indicates the maximum batches to be saved. If there are more batches. It should clean up very old batches.
        /// </summary>
        public abstract int MaximumManagedBatches { get; }

        /// <summary>
        /// Should be implemented to return an empty batch of derived type.
        /// </summary>
        /// <returns></returns>
        protected abstract TBatch GetEmptyNewBatch();
        protected abstract TBatches GetEmptyNewBatches();

        #endregion

        #region constructors

        protected HistoryManagerBase()
        {
            _IsValid = false;
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="historyStorePath">The path where the history file is stored.</param>
        public HistoryManagerBase(string historyStorePath, bool onlyCheckPriorForLastModificationHistory, string targetDestination, string sourceLocation)
            : this()
        {
            if (string.IsNullOrEmpty(historyStorePath) || string.IsNullOrEmpty(targetDestination))
            {
                _IsValid = false;
                return;
            }

            if (!Directory.Exists(historyStorePath))
            {
                Directory.CreateDirectory(historyStorePath);
            }

            _OnlyCheckPriorForLastModificationHistory = onlyCheckPriorForLastModificationHistory;
            _StoreFolder = new DirectoryReaderWriter(historyStorePath);
            _TargetDestination = targetDestination;
            _SourceLocation = sourceLocation;
            _DestinationMachineName = GetDestinationMachineName();
            // Loading must follow setting _TargetDestination, since the history file name and
            // batch filter both depend on it.
            LoadPriorBatches();
            _PriorBatch = GetPriorBatch();
            _IsValid = true;
        } 
        #endregion

        #region methods
        /// <summary>
        /// Saves the current history with the current active batch.
        /// </summary>
        public virtual void EndBatch()
        {
            // Saving and concluding happen only when valid; the active batch is dropped so a later
            // StartNewBatch will not end it again.
            if (_IsValid)
            {
                SaveBatches();
                _BatchConcluded = true;
                _ActiveBatch = default(TBatch);
            }
        }


        #endregion

        #region helpers

        private string GetDestinationMachineName()
        {
            string result = System.Environment.MachineName;
            return result;
        }

        protected bool AlmostEqual(DateTime time1, DateTime time2)
        {
            long diff = Math.Abs(time1.Ticks - time2.Ticks);
            return diff < _MaxDiff;
        }

        /// <summary>
        /// Loads all the batches located in the file denoted by HistoryFileFormat.
        /// </summary>
        private void LoadPriorBatches()
        {
            var fName = GetFullHistoryFileName();
            _Batches = GetEmptyNewBatches();
            if (File.Exists(fName))
            {
                var savedBatches = DeserializeHistoryFile(fName);
                if (savedBatches != null && savedBatches.Count > 0)
                {
                    // Only batches for this target folder are kept, compared ignoring case;
                    // batches for other targets in the same file are not loaded.
                    savedBatches.ForEach((p) => { if (string.Equals(p.TargetFolder, _TargetDestination, StringComparison.OrdinalIgnoreCase)) { _Batches.Add(p); } });
                }
            }
        }

        /// <summary>
        /// Returns the latest batch besides the current batch.
        /// </summary>
        /// <returns></returns>
        private TBatch GetPriorBatch()
        {
            // With no history, an empty batch stands in as the prior batch so callers never
            // receive null.
            var result = _Batches.OrderByDescending((p) => p.Key).FirstOrDefault();
            if (result == null)
            {
                result = GetEmptyNewBatch();
                result.DestinationMachineName = _DestinationMachineName;
                result.SourceFolder = _SourceLocation;
            }
            return result;
        }

        private string GetHexFromPath(string _TargetDestination)
        {
            // The file name comes from the string hash of the lower-cased path, so paths differing
            // only by case share one history file. String.GetHashCode is not guaranteed stable
            // across runtimes or processes, so the name can change between them.
            string result = _TargetDestination.ToLowerInvariant().GetHashCode().ToString("X");
            return result;
        }

        /// <summary>
        /// Starts a new batch
        /// </summary>
        protected void StartNewBatch()
        {
            if (_ActiveBatch != null)
            {
                EndBatch();
            }
            // The prior batch is taken before the new batch is added, so it is never the active
            // one.
            _PriorBatch = GetPriorBatch();
            _ActiveBatch = GetEmptyNewBatch();
            _ActiveBatch.DestinationMachineName = _DestinationMachineName;
            _ActiveBatch.SourceFolder = _SourceLocation;
            _ActiveBatch.TargetFolder = _TargetDestination;
            // Two batches started within the same tick would get the same key.
            _ActiveBatch.Key = DateTime.UtcNow.Ticks;
            _ActiveBatchKey = _ActiveBatch.Key;
            _Batches.Add(_ActiveBatch);
        }

        /// <summary>
        /// Returns the path concatenized with the HistoryFileName
        /// </summary>
        /// <returns></returns>
        protected string GetFullHistoryFileName()
        {
            if (_HistoryFileName == null)
            {
                // The name is cached on first use; HistoryFileFormat must hold a {0} slot for the
                // hex hash.
                _HistoryFileName = Path.Combine(_StoreFolder.InitialFolder.FullName, string.Format(HistoryFileFormat, GetHexFromPath(_TargetDestination)));
            }
            return _HistoryFileName;
        }

        /// <summary>
        /// Gives false only when the folder's creation time is within one millisecond of the
        /// recorded time; otherwise null, meaning unknown.
        /// </summary>
        protected virtual bool? HasDirectoryBeenExternallyModified(DirectoryInfo destination, CreationActivity priorPub)
        {
            bool? externallyModified = null;
            if (AlmostEqual(priorPub.ActivityTime, destination.CreationTimeUtc))
            {
                externallyModified = false;
            }
            return externallyModified;
        }

        /// <summary>
        /// Checks whether the file has been externally modified on not.
        /// </summary>
        /// <param name="destination">The file to be checked.</param>
        /// <param name="priorPub">The prior published info of the file.</param>
        /// <returns>True, if the file has been externally modified.</returns>
        protected virtual bool? HasFileBeenExternallyModified(FileInfo destination, PublishedItem priorPub)
        {
            bool? externallyModified = null;
            var priorPubDateTime = priorPub.FileCreationTime;
            if (destination.Length != priorPub.DestinationSize)
            {
                externallyModified = true;
            }
            else if (AlmostEqual(priorPubDateTime, destination.CreationTimeUtc) ||
                AlmostEqual(priorPubDateTime, destination.LastWriteTimeUtc))
            {
                //It's pretty sure that it was published by Fenverel as changes were detected at 'precisely' the same time.
                if (destination.CreationTimeUtc > priorPubDateTime || destination.LastWriteTimeUtc > priorPubDateTime)
                {
                    externallyModified = true;
                }
                else
                {
                    externallyModified = false;
                }
            }

            return externallyModified;
        }

        protected virtual List<TBatch> DeserializeHistoryFile(string fName)
        {
            List<TBatch> result = (List<TBatch>)XmlSerializer.DeserializeFile2(fName, typeof(List<TBatch>));
            return result;
        }

        protected virtual void SerializeHistoryFile(List<TBatch> itemsToSave)
        {
            XmlSerializer.SerializeToFile2(itemsToSave, GetFullHistoryFileName());
        }

        #endregion
    }
}
