namespace AlleNor.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public abstract partial class HistoryManagerBase<TBatches, TBatch, TBatchItem>
    {
        /// <summary>
        /// Writes the history file: the batches of other targets it already holds, then this
        /// target's newest MaximumManagedBatches batches, oldest first.
        /// </summary>
        private void SaveBatches()
        {
            List<TBatch> itemsToSave = new List<TBatch>();
            string fName = GetFullHistoryFileName();
            if (File.Exists(fName))
            {
                List<TBatch> savedBatches = DeserializeHistoryFile(fName);
                if (savedBatches != null)
                {
                    itemsToSave.AddRange(savedBatches.Where(p => !string.Equals(p.TargetFolder, _TargetDestination, StringComparison.OrdinalIgnoreCase)));
                }
            }
            itemsToSave.AddRange(_Batches.OrderByDescending(p => p.Key).Take(MaximumManagedBatches).OrderBy(p => p.Key));
            SerializeHistoryFile(itemsToSave);
        }
    }
}
