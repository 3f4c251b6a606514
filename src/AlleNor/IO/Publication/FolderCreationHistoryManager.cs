/*
 * Mirrors the subfolder tree of a source folder into a destination folder for the life of one
 * instance, and keeps an XML history of the folders it created so that reverse copies and
 * deletions touch only those folders. The constructor snapshots both trees, opens a batch and runs
 * PrepareFolders. Its forward pass creates each missing destination folder, and when the
 * destination already had subfolders, a reverse pass recreates in the source only those
 * destination folders that an earlier batch created. Dispose() runs FinalizeFolders, which deletes
 * empty self-created folders on both sides and closes the batch through EndBatch. Any exception in
 * either phase sets IsValid to false, and later phases then skip their work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlleNor.Serialization;

namespace AlleNor.IO.Publication
{
    public class FolderCreationHistoryManager:HistoryManagerBase<CreationBatches,CreationBatch,CreationActivity>,IDisposable
    {
        
        /// <summary>
        /// Maps a folder's full path to the full paths of all its descendant folders, recorded at
        /// construction before any folder is created.
        /// </summary>
        private Dictionary<string, List<string>> _DirectorySnapShots;
        /// <summary>
        /// Makes Dispose(bool) act only once, so FinalizeFolders cannot run twice.
        /// </summary>
        private bool _Disposed;
        private DirectoryInfo _DestinationFolder;
        private DirectoryInfo _SourceFolder;

        /// <summary>
        /// The names are stored in history through ToString and compared ordinally, so renaming a
        /// member breaks matching against saved history files. CD marks folders created in the
        /// destination, CS folders created in the source, and RS and RD deletions in the source and
        /// destination.
        /// </summary>
        public enum ActivityTypes
        {
            Unknown,
            CD,
            CS,
            RS,
            RD
        }    

        public override int MaximumManagedBatches
        {
            get { return 100; }
        }

        protected override string HistoryFileFormat
        {
            get { return "fch36_{0}.xml"; }
        }

        public FolderCreationHistoryManager(string historyStorePath, string targetDestination,string sourceLocation):base(historyStorePath,false,targetDestination,sourceLocation)
        {
            if (IsValid)
            {
                // The destination is created here so that its snapshot and both passes can
                // enumerate it.
                _DestinationFolder = new DirectoryInfo(TargetDestination);
                if (!_DestinationFolder.Exists)
                {
                    _DestinationFolder.Create();
                }

                _SourceFolder = new DirectoryInfo(SourceLocation);
                _DirectorySnapShots = new Dictionary<string, List<string>>();

                // Both snapshots come before PrepareFolders, so they hold the state from before
                // this instance created anything.
                TakeDirectorySnapShot(_DestinationFolder);
                TakeDirectorySnapShot(_SourceFolder);
                PrepareFolders();

            }
        }

        protected override CreationBatch GetEmptyNewBatch()
        {
            CreationBatch batch = new CreationBatch() {StartTime = DateTime.UtcNow};
            return batch;
        }

        protected override CreationBatches GetEmptyNewBatches()
        {
            return new CreationBatches();
        }

        protected override List<CreationBatch> DeserializeHistoryFile(string fName)
        {
            List<CreationBatch> list = (List<CreationBatch>) XmlSerializer.DeserializeFile2(fName, typeof(List<CreationBatch>));
            return list;
        }

        protected override void SerializeHistoryFile(List<CreationBatch> itemsToSave)
        {
            XmlSerializer.SerializeToFile2(itemsToSave,GetFullHistoryFileName() );
        }


        private void PrepareFolders()
        {
            if (IsValid)
            {
                StartNewBatch();

                try
                {
                    MatchSubDirectories(_SourceFolder, TargetDestination, ActiveBatch, false, ActivityTypes.CD);
                    // The reverse pass runs only when the snapshot stored under the
                    // TargetDestination string has entries. A destination that had no subfolders
                    // at construction therefore gets no reverse copy.
                    bool includeReverse = _DirectorySnapShots.ContainsKey(TargetDestination) && _DirectorySnapShots[TargetDestination].Count > 0;


                    if (includeReverse)
                    {
                        // With onlyRecreateSelfCreatedDirs true, a destination folder is copied
                        // back only if its history shows it as created by this manager.
                        MatchSubDirectories(_DestinationFolder, SourceLocation, ActiveBatch, true, ActivityTypes.CS);
                    }
                }
                catch
                {
                    IsValid = false;
                }
            }
        }

        private void FinalizeFolders()
        {
            if (IsValid)
            {
                try
                {
                    // Each side removes only folders recorded with the complementary creation
                    // type: RS matches CS records and RD matches CD records.
                    DeleteSelfCreatedEmptySubFolders(_SourceFolder, ActivityTypes.RS);
                    DeleteSelfCreatedEmptySubFolders(_DestinationFolder, ActivityTypes.RD);
                    ActiveBatch.EndTime = DateTime.UtcNow;
                    // EndTime must be set before EndBatch so that the closed batch carries it.
                    EndBatch();
                }
                catch
                {
                    IsValid = false;
                }
            }

        }

        /// <summary>
        /// Folders are visited longest path first, so children come before their parent; it is
        /// removed only if it already holds no subfolders and no files at that moment.
        /// </summary>
        private void DeleteSelfCreatedEmptySubFolders(DirectoryInfo folder, ActivityTypes activityType)
        {
            if (folder.Exists)
            {
                List<string> subFolderNames = GetDirectoryState(folder);
                // GetDirectoryState sorts by ascending path length, so reversing the list puts the
                // deepest paths first.
                subFolderNames.Reverse();

                string[] types = new[] {GetCompliment(activityType).ToString()};
                foreach (string subFolderName in subFolderNames)
                {
                    // checkActiveBatch is true here, so folders created earlier in this same batch
                    // also count as self-created.
                    if (CreatedBySelf(subFolderName, true, types))
                    {
                        DirectoryInfo subFolderInfo = new DirectoryInfo(subFolderName);

                        List<string> subContents = GetDirectoryState(subFolderInfo);

                        if (subContents.Count == 0 && subFolderInfo.GetFiles().Length == 0)
                        {
                            subFolderInfo.Delete();
                            // ActivityTime is the deletion time, not a creation time. The record
                            // uses a removal type, so later CreatedBySelf lookups for creation
                            // types never match it.
                            CreationActivity ca = new CreationActivity() {ActivityTime = DateTime.UtcNow, Name = subFolderInfo.Name, Path = subFolderInfo.FullName, Type = activityType.ToString()};
                            ActiveBatch.Items.Add(ca);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps creation and removal for the same side: CD and RD map to each other, as do CS and
        /// RS. Unknown maps to Unknown.
        /// </summary>
        private ActivityTypes GetCompliment(ActivityTypes type)
        {
            ActivityTypes returnVal;

            switch (type)
            {
                case ActivityTypes.CD:
                    returnVal = ActivityTypes.RD;
                    break;
                case ActivityTypes.CS:
                    returnVal = ActivityTypes.RS;
                    break;
                case ActivityTypes.RS:
                    returnVal = ActivityTypes.CS;
                    break;
                case ActivityTypes.RD:
                    returnVal = ActivityTypes.CD;
                    break;
                default:
                    returnVal = ActivityTypes.Unknown;
                    break;
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the latest matching record, or null when none matches. It looks in PriorBatch
        /// alone when OnlyCheckPriorForLastModificationHistory is set, otherwise in every batch.
        /// The active batch is skipped unless checkActiveBatch is true.
        /// </summary>
        private CreationActivity FindInHistory(string fullPath, bool checkActiveBatch,  params string[] types)
        {
            CreationActivity returnVal;
            List<CreationActivity> activities = null;
            if (OnlyCheckPriorForLastModificationHistory)
            {
                activities=FindCreationActivities(fullPath, PriorBatch, types);
            }
            else
            {
                activities= new List<CreationActivity>();
                

                var batches = Batches.OrderByDescending(p => p.Key);
                foreach (var batch in batches)
                {
                    if (checkActiveBatch)
                    {
                        activities.AddRange(FindCreationActivities(fullPath, batch, types));
                    }
                    else if (batch.Key != ActiveBatchKey)
                    {
                        activities.AddRange(FindCreationActivities(fullPath, batch, types));
                    }
                    
                }
            }

            if (activities.Count == 1)
            {
                returnVal = activities[0];
            }
            else if (activities.Count > 0)
            {
                // OrderByDescending is stable, so among records with equal ActivityTime the first
                // one collected wins, and collection starts with the highest batch Key.
                returnVal = activities.OrderByDescending(p => p.ActivityTime).First();
            }
            else
            {
                returnVal = null;
            }

            return returnVal;
        }

        /// <summary>
        /// Matches Type exactly and Path case-insensitively. A null or empty types array matches
        /// any type, and a null or empty batch gives an empty list. A type listed twice adds its
        /// matches twice.
        /// </summary>
        private List<CreationActivity> FindCreationActivities(string fullPath, CreationBatch batch,params string[] types)
        {
            List<CreationActivity> returnVal;

            if (batch != null && batch.Items.Count>0)
            {
                if (types != null && types.Length > 0)
                {
                    returnVal = new List<CreationActivity>();

                    foreach (string type in types)
                    {
                        returnVal.AddRange(
                            batch.Items.FindAll(
                                p => p.Type.Equals(type, StringComparison.Ordinal) && string.Equals(p.Path, fullPath, StringComparison.OrdinalIgnoreCase)));
                    }
                }
                else
                {
                    returnVal = batch.Items.FindAll(p =>  string.Equals(p.Path, fullPath, StringComparison.OrdinalIgnoreCase));
                }
            }

            else
            {
                returnVal = new List<CreationActivity>(0);
            }

            return returnVal;
        }

        private bool CreatedBySelf(string fullPath,bool checkActiveBatch, params string[] types )
        {

            CreationActivity hist = FindInHistory(fullPath,checkActiveBatch, types);
            DirectoryInfo di = new DirectoryInfo(fullPath);

            // The folder counts as self-created only if it still exists and its creation time
            // nearly equals the recorded one. A folder deleted and later recreated by anything
            // else fails the time check.
            return hist != null && di.Exists && AlmostEqual(hist.ActivityTime, di.CreationTimeUtc);

        }

        private void MatchSubDirectories(DirectoryInfo infoSource, string targetPath, CreationBatch batch, bool onlyRecreateSelfCreatedDirs, ActivityTypes type)
        {
            DirectoryInfo[] diSources = infoSource.GetDirectories("*", SearchOption.AllDirectories);
            // Both creation types are accepted, so a folder created by either an earlier forward
            // pass or an earlier reverse pass can be copied back.
            string[] recreateTypes = new[] { ActivityTypes.CD.ToString(), ActivityTypes.CS.ToString() };
            foreach (DirectoryInfo subSourceFolder in diSources)
            {
                // Each descendant is placed at the same relative path under targetPath. For
                // example, source S with child S\A\B and target D gives D\A\B.
                var relative = DirectoryReaderWriter.GetRelativePath(infoSource.FullName, subSourceFolder.FullName);
                var destPath = Path.Combine(targetPath, relative);
                DirectoryInfo destinationSubFolder = new DirectoryInfo(destPath);
                if (!destinationSubFolder.Exists)
                {
                    if (onlyRecreateSelfCreatedDirs == false || (onlyRecreateSelfCreatedDirs && CreatedBySelf(subSourceFolder.FullName, false, recreateTypes)))
                    {

                        destinationSubFolder.Create();
                        // Refresh reloads the cached attributes, so CreationTimeUtc is the new
                        // folder's actual time. CreatedBySelf later compares against this stored
                        // value.
                        destinationSubFolder.Refresh();
                        CreationActivity ca = new CreationActivity() {ActivityTime = destinationSubFolder.CreationTimeUtc, Name = destinationSubFolder.Name, Path = destinationSubFolder.FullName, Type = type.ToString()};
                        batch.Items.Add(ca);
                    }
                }
            }
                

                              
            
        }

        private void TakeDirectorySnapShot(DirectoryInfo folder)
        {
            if (folder != null)
            {
                List<string> folderSubDirs = GetDirectoryState(folder);
                _DirectorySnapShots.Add(folder.FullName,folderSubDirs);
            }
            
        }

        private static List<string> GetDirectoryState(DirectoryInfo folder)
        {
            folder.Refresh();
            DirectoryInfo[] directories = folder.GetDirectories("*", SearchOption.AllDirectories);
            
            List<string> returnVal;

            if (directories.Length > 0)
            {
                // Sorting by length guarantees that a parent comes before its descendants, because
                // its path is strictly shorter. The sort is stable, so paths of equal length keep
                // their enumeration order.
                returnVal = directories.ToList().ConvertAll(d => d.FullName).OrderBy(p => p.Length).ToList();
            }
            else
            {
                returnVal = new List<string>();
            }
            return returnVal;
        }

        /// <summary>
        /// Returns the distinct paths now under currentState that were absent from initialState.
        /// </summary>
        private List<string> GetNewCreatedDirectories(List<string> initialState, DirectoryInfo currentState)
        {
            List<string> returnVal=null;

            
            List<string> currentFolderState = GetDirectoryState(currentState);

            returnVal = currentFolderState.Except(initialState).ToList();

            
            
            return returnVal;
            
        }

        /// <summary>
        /// Keeps only new folders whose path relative to currentState also exists relative to the
        /// source folder. For example, a new D\x is kept only if S\x exists.
        /// </summary>
        private List<string> GetValidatedNewlyCreatedDirectories(List<string> initialState, DirectoryInfo currentState)
        {
            List<string> vals = new List<string>();
            var nested = GetNewCreatedDirectories(initialState, currentState);

            List<string> sourceState = GetDirectoryState(_SourceFolder).ConvertAll(p => DirectoryReaderWriter.GetRelativePath(_SourceFolder.FullName, p));

            
            nested.ForEach(p =>
                {
                    if (sourceState.Contains(DirectoryReaderWriter.GetRelativePath(currentState.FullName, p)))
                    {
                        vals.Add(p); 
                    }
                });

            return vals;
        }


        public void Dispose(bool disposing)
        {
            if(!_Disposed)
            {

                
                if (disposing)
                {
                    // The folder cleanup and history save happen only on an explicit Dispose,
                    // never from the finalizer.
                    FinalizeFolders();      
                }

                _Disposed = true;

                
                
            }
            
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose has already done all the work it would
            // do.
            GC.SuppressFinalize(this);
        }

        ~FolderCreationHistoryManager()
        {
                // Passing false marks the instance disposed without touching the file system or
                // the history.
                Dispose(false);    
        }
    }
}
