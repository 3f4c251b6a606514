using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AlleNor.Serialization;

namespace AlleNor.IO
{
    /// <summary>
    /// Reads and writes files of one folder (InitialFolder): transfers batches of files into it,
    /// and offers static helpers for paths, wildcard lists and writing text or XML.
    /// </summary>
    public class DirectoryReaderWriter
    {
        private static readonly char[] _Separators = new[] { '\\', '/' };
        private DirectoryInfo _InitialFolder;

        public DirectoryReaderWriter(string folderPath)
        {
            InputValidator.ArgumentNullOrEmptyCheck(folderPath, "folderPath");
            _InitialFolder = new DirectoryInfo(folderPath);
        }

        public DirectoryInfo InitialFolder
        {
            get { return _InitialFolder; }
        }

        #region transfer
        /// <summary>
        /// Writes each file of the batch to its relative path under InitialFolder as its transfer
        /// option says, and logs each file the destination now holds as published.
        /// </summary>
        public void TransferFiles(List<FileTransferInfo> fileTransferInfoBatch, AdditionalTextDelegate additionalTextDelegate)
        {
            InputValidator.ArgumentNullCheck(fileTransferInfoBatch, "fileTransferInfoBatch");

            foreach (FileTransferInfo info in fileTransferInfoBatch)
            {
                string destinationFullPath = Path.Combine(_InitialFolder.FullName, info.RelativePath);
                FileInfo destinationFile = new FileInfo(destinationFullPath);
                bool published = false;

                if (!destinationFile.Exists)
                {
                    if (info.TransferOption != TransferOptions.None)
                    {
                        Directory.CreateDirectory(destinationFile.DirectoryName);
                        info.Source.CopyTo(destinationFullPath, true);
                        published = true;
                    }
                }
                else
                {
                    switch (info.TransferOption)
                    {
                        case TransferOptions.Overwrite:
                            info.Source.CopyTo(destinationFullPath, true);
                            published = true;
                            break;
                        case TransferOptions.OverwriteFileWithNewOnly:
                            if (!HaveSameContent(info.Source, destinationFile))
                            {
                                info.Source.CopyTo(destinationFullPath, true);
                            }
                            published = true;
                            break;
                        case TransferOptions.MergeFileMethods:
                            if (additionalTextDelegate != null)
                            {
                                string mergedText;
                                if (additionalTextDelegate(File.ReadAllText(destinationFullPath), File.ReadAllText(info.Source.FullName), out mergedText))
                                {
                                    File.WriteAllText(destinationFullPath, mergedText);
                                }
                                published = true;
                            }
                            break;
                        case TransferOptions.MergeFileContent:
                            if (CreatedBySelf(destinationFile))
                            {
                                info.Source.CopyTo(destinationFullPath, true);
                                published = true;
                            }
                            break;
                    }
                }

                if (published)
                {
                    destinationFile.Refresh();
                    LogTransfer(info.Source, destinationFile, destinationFullPath);
                }
            }
        }

        /// <summary>
        /// Whether the destination file is known to hold what this writer last wrote there (so it
        /// may be replaced). Without a history nothing is known: false.
        /// </summary>
        protected virtual bool CreatedBySelf(FileInfo destinationFile)
        {
            return false;
        }

        /// <summary>Called for each file transferred; records nothing here.</summary>
        protected virtual void LogTransfer(FileInfo file, FileInfo destinationFile, string destinationFullPath)
        {
        }

        /// <summary>
        /// The files directly in source that match one of the inclusion wildcards (all when none)
        /// and none of the exclusion wildcards (';'-separated, case-insensitive), each with the
        /// option of the first specialized wildcard it matches, else baseTransferOption.
        /// </summary>
        public static List<FileTransferInfo> CreateFileTransferInfoBatch(DirectoryInfo source, string inclusionFilters, string exclusionFilters, TransferOptions baseTransferOption, Dictionary<string, TransferOptions> specializedTransferOptions)
        {
            InputValidator.ArgumentNullCheck(source, "source");

            List<FileInfo> included = string.IsNullOrEmpty(inclusionFilters)
                ? new List<FileInfo>(source.GetFiles("*", SearchOption.TopDirectoryOnly))
                : GetFilesFromDirectory(inclusionFilters, source, SearchOption.TopDirectoryOnly, ';');
            List<FileInfo> excluded = GetFilesFromDirectory(exclusionFilters, source, SearchOption.TopDirectoryOnly, ';');

            List<FileTransferInfo> batch = new List<FileTransferInfo>(included.Count);
            foreach (FileInfo file in included)
            {
                if (excluded.Exists(p => string.Equals(p.FullName, file.FullName, StringComparison.Ordinal)))
                {
                    continue;
                }
                TransferOptions option = baseTransferOption;
                if (specializedTransferOptions != null)
                {
                    foreach (KeyValuePair<string, TransferOptions> specialized in specializedTransferOptions)
                    {
                        if (IsMatch(specialized.Key, file.Name))
                        {
                            option = specialized.Value;
                            break;
                        }
                    }
                }
                batch.Add(new FileTransferInfo(file, file.Name, option));
            }
            return batch;
        }
        #endregion

        #region static helpers
        /// <summary>
        /// The files of folder whose names match one of the wildcards in the separated list
        /// (case-insensitive), each once; empty for no wildcards.
        /// </summary>
        public static List<FileInfo> GetFilesFromDirectory(string wildcards, DirectoryInfo folder, SearchOption searchOption, char separator)
        {
            List<FileInfo> result = new List<FileInfo>();
            if (string.IsNullOrEmpty(wildcards) || !folder.Exists)
            {
                return result;
            }
            string[] patterns = wildcards.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (FileInfo file in folder.GetFiles("*", searchOption))
            {
                if (patterns.Any(p => IsMatch(p.Trim(), file.Name)))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the files directly in source that match pattern into destination, renamed by
        /// newPattern: the text the pattern's '*' matched takes the place of newPattern's '*'
        /// ("*.csproj" to "*.csp__j" copies A.csproj as A.csp__j).
        /// </summary>
        public static void CopyAs(DirectoryInfo source, DirectoryInfo destination, string pattern, string newPattern, bool overwrite)
        {
            int star = pattern.IndexOf('*');
            string prefix = star < 0 ? pattern : pattern.Substring(0, star);
            string suffix = star < 0 ? string.Empty : pattern.Substring(star + 1);

            foreach (FileInfo file in GetFilesFromDirectory(pattern, source, SearchOption.TopDirectoryOnly, ';'))
            {
                string stem = file.Name.Substring(prefix.Length, file.Name.Length - prefix.Length - suffix.Length);
                file.CopyTo(Path.Combine(destination.FullName, newPattern.Replace("*", stem)), overwrite);
            }
        }

        /// <summary>
        /// fullPath relative to basePath (without a leading separator); fullPath itself when it is
        /// not under basePath. Case is ignored, as on Windows.
        /// </summary>
        public static string GetRelativePath(string basePath, string fullPath)
        {
            string root = basePath.TrimEnd(_Separators);
            if (fullPath.Length > root.Length
                && fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                && Array.IndexOf(_Separators, fullPath[root.Length]) >= 0)
            {
                return fullPath.Substring(root.Length + 1);
            }
            if (string.Equals(fullPath.TrimEnd(_Separators), root, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            return fullPath;
        }

        public static string GetRelativePath(DirectoryInfo baseFolder, FileInfo file)
        {
            return GetRelativePath(baseFolder.FullName, file.FullName);
        }

        /// <summary>Writes the object as UTF-8 XML to the file, creating its folder.</summary>
        public static void Write(object obj, string fullFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullFileName)));
            XmlSerializer.SerializeToFile2(obj, fullFileName);
        }

        /// <summary>Writes the text to the file, creating its folder.</summary>
        public static void WriteStringBuilder(StringBuilder text, string fullFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullFileName)));
            File.WriteAllText(fullFileName, text.ToString());
        }

        private static bool IsMatch(string wildcard, string fileName)
        {
            string pattern = "^" + Regex.Escape(wildcard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(fileName, pattern, RegexOptions.IgnoreCase);
        }

        private static bool HaveSameContent(FileInfo first, FileInfo second)
        {
            return first.Length == second.Length
                && File.ReadAllBytes(first.FullName).SequenceEqual(File.ReadAllBytes(second.FullName));
        }
        #endregion
    }
}
