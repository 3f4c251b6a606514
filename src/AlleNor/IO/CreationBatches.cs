namespace AlleNor.IO
{
    /// <summary>
    /// Represents a list of creation batches.
    /// </summary>
    public class CreationBatches : BatchesBase<CreationBatch, CreationActivity>
    {
        /// <summary>
        /// Gets the key for the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The key for the item.</returns>
        protected override long GetKeyForItem(CreationBatch item)
        {
            // Batches are keyed by their own Key, so two batches that share a key cannot both be
            // held in the list.
            return item.Key;
        }
    }
}
