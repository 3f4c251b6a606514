namespace AlleNor.IO
{
    /// <summary>
    /// Represents a list of publication batches.
    /// </summary>
    public class PublicationBatches : BatchesBase<PublicationBatch, PublishedItem>
    {
        /// <summary>
        /// Gets the key for the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The key for the item.</returns>
        protected override long GetKeyForItem(PublicationBatch item)
        {
            // Batches are keyed by their own Key, so two batches that share a key cannot both be
            // held in the list.
            return item.Key;
        }
    }
}
