using System.IO;

namespace AlleNor.IO
{
    /// <summary>
    /// One file to transfer: the source, its path relative to the destination folder, and how to
    /// write it.
    /// </summary>
    public class FileTransferInfo
    {
        private FileInfo _Source;
        private string _RelativePath;
        private TransferOptions _TransferOption;

        public FileTransferInfo(FileInfo source, string relativePath, TransferOptions transferOption)
        {
            _Source = source;
            _RelativePath = relativePath;
            _TransferOption = transferOption;
        }

        public FileInfo Source
        {
            get { return _Source; }
        }

        public string RelativePath
        {
            get { return _RelativePath; }
        }

        public TransferOptions TransferOption
        {
            get { return _TransferOption; }
        }
    }
}
