using System;
using System.IO;

namespace AlleNor.IO
{
    /// <summary>
    /// A DirectoryReaderWriter over an output folder: rootFolder combined with folderName (which
    /// may be a full path), with the instance id (when not empty) appended to the folder name and
    /// subFolderName (when given) below it. The folder is created if missing.
    /// </summary>
    public class FileTransformationReaderWriter : DirectoryReaderWriter
    {
        public FileTransformationReaderWriter(string rootFolder, string folderName, string subFolderName, Guid instanceId)
            : base(GetOutputFolderPath(rootFolder, folderName, subFolderName, instanceId))
        {
            InitialFolder.Create();
        }

        public FileTransformationReaderWriter(string rootFolder, string folderName, Guid instanceId)
            : this(rootFolder, folderName, null, instanceId)
        {
        }

        /// <summary>The folder written to.</summary>
        public DirectoryInfo OutputFolder
        {
            get { return InitialFolder; }
        }

        /// <summary>Writes the text to the file, creating its folder.</summary>
        public static void WriteString(string text, string fullFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullFileName)));
            File.WriteAllText(fullFileName, text);
        }

        private static string GetOutputFolderPath(string rootFolder, string folderName, string subFolderName, Guid instanceId)
        {
            InputValidator.ArgumentNullOrEmptyCheck(rootFolder, "rootFolder");
            InputValidator.ArgumentNullOrEmptyCheck(folderName, "folderName");

            string path = Path.Combine(rootFolder, folderName);
            if (instanceId != Guid.Empty)
            {
                path += instanceId.ToString("N");
            }
            if (!string.IsNullOrEmpty(subFolderName))
            {
                path = Path.Combine(path, subFolderName);
            }
            return path;
        }
    }
}
