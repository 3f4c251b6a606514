/*
 * Holds batches in a keyed collection indexed by each batch's own long Key, so lookups go by that
 * key.
 */
using System.Collections.ObjectModel;

namespace AlleNor.IO
{
    public class BatchesBase<TBatch, TBatchItem> : KeyedCollection<long, TBatch>
        where TBatch : BatchBase<TBatchItem>
        where TBatchItem : new()
    {
        protected override long GetKeyForItem(TBatch item)
        {
            return item.Key;
        }
    }
}
