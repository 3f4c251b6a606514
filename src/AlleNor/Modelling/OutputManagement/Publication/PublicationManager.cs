/*
 * Publishes a source folder into a publishing folder in up to three passes chosen by
 * PublicationInfo flags: files matched by the FenveRel wildcards, files under top-level Custom
 * directories, and project files (*.csproj, *.dbp). The constructor decides validity once, and
 * Publish does nothing when the manager is invalid. Each publishing pass goes through
 * PublishFenveRelFiles, which checks out target files when source control is enabled, calls
 * OutputManager.PublishFolders and merges the removed-file mapping it reports into one shared
 * dictionary. The project pass then turns that dictionary into excluded files, rewrites the
 * project files and transfers them.
 */
namespace AlleNor.Modelling.OutputManagement.Publication
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using AlleNor.IO;

    /*Main job of this class is to publish files from a source folder to another folder. You can publish just FenveRel files, custom files and project files.*/
    public class PublicationManager
    {
        #region Fields
        private PublicationInfo _PublicationInfo;
        private OutputManager _OutputManager;
        private ISourceControl _SourceControlProxy;
        /// <summary>
        /// Set only in the constructor; when false, the other fields stay null and Publish returns
        /// without doing anything.
        /// </summary>
        private bool _IsValid;
        #endregion

        #region Construction
        public PublicationManager(string publicationInfoAsText, PublicationInfo publicationInfo, OutputManager outManager, ISourceControl sourceControl)
        {
            // The text is parsed only when no PublicationInfo object is given, so an explicit
            // object takes precedence over the text.
            if (!string.IsNullOrEmpty(publicationInfoAsText) && publicationInfo == null)
            {
                // A failed parse leaves publicationInfo null, which makes the manager invalid
                // below.
                if (!PublicationInfo.Parse(publicationInfoAsText, out publicationInfo))
                {
                    publicationInfo = null;
                }
            }
            // Publish reads the history folder path from ConfigurationInstance, so validity needs
            // PublicationInfo, an OutputManager and its configuration; sourceControl may be null.
            if (publicationInfo == null || outManager == null || outManager.ConfigurationInstance == null)
            {
                _IsValid = false;
            }
            else
            {
                _IsValid = true;
            }
            if (_IsValid)
            {
                _PublicationInfo = publicationInfo;
                _OutputManager = outManager;
                _SourceControlProxy = sourceControl;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true when the first *.sln found in each folder has the same name (ignoring case)
        /// and the same length in bytes. If either folder has no .sln file, the result is false.
        /// Only the first match of each GetFiles call is compared.
        /// </summary>
        private bool IsSolutionFilePublished(DirectoryInfo sourceDirInfo, DirectoryInfo publishingFolderInfo)
        {
            bool result = false;

            var sourceSolutionFiles = sourceDirInfo.GetFiles("*.sln");
            var destinationSolutionFiles = publishingFolderInfo.GetFiles("*.sln");
            if (sourceSolutionFiles.Length > 0 && destinationSolutionFiles.Length > 0)
            {

                var sourceSolutionFile = sourceSolutionFiles[0];
                var destinationSolutionFile = destinationSolutionFiles[0];

                if (sourceSolutionFile.Name.Equals(destinationSolutionFile.Name, StringComparison.OrdinalIgnoreCase) &&
                    sourceSolutionFile.Length == destinationSolutionFile.Length
                    )
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Merges each non-empty list from the per-call mapping into the shared mapping under the
        /// same key, appending to an existing list or adding a new one; null and empty lists are
        /// dropped and duplicates are kept. Example: shared {A:[x]} plus {A:[y], B:[]} gives {A:[x,
        /// y]}.
        /// </summary>
        private void AddToExistingMapping(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> tmpRemovedDestinationFilesMappings, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> sourceToRemovedDestinationFilesMappings)
        {
            foreach (var kvp in tmpRemovedDestinationFilesMappings)
            {
                var removedFiles = kvp.Value;
                if (removedFiles != null && removedFiles.Count > 0)
                {
                    List<string> sourceToRemovedFiles;
                    if (sourceToRemovedDestinationFilesMappings.ContainsKey(kvp.Key))
                    {
                        sourceToRemovedFiles = sourceToRemovedDestinationFilesMappings[kvp.Key];
                    }
                    else
                    {
                        sourceToRemovedFiles = new List<string>();
                    }
                    sourceToRemovedFiles.AddRange(removedFiles);
                    sourceToRemovedDestinationFilesMappings[kvp.Key] = sourceToRemovedFiles;
                }
            }
        }

        /// <summary>
        /// Publishes one source folder into the matching publishing folder and, when recursive is
        /// true, every subdirectory below it, mirroring each subdirectory name on the target side.
        /// Example: src with subdirectory A and target pub leads to a second call for src\A into
        /// pub\A. All levels share one mapping, so removed-file lists from every folder collect in
        /// the caller's dictionary.
        /// </summary>
        private void PublishFenveRelFiles(OutputManager outputManager, ISourceControl sourceControl, string sourceFolder, string publishingFolder, string includedFilesWildcard, string excludedFilesWildcard, string codeType, bool recursive, Dictionary<string, List<string>> sourceToRemovedDestinationFilesMappings)
        {
            // A null mapping is replaced with a new dictionary so AddToExistingMapping has
            // somewhere to write; that dictionary is then passed on to the recursive calls.
            if (sourceToRemovedDestinationFilesMappings == null)
            {
                sourceToRemovedDestinationFilesMappings = new Dictionary<string, List<string>>();
            }
            // CheckOutPublicationTarget throws on a null or disabled source control, so this guard
            // keeps publishing working when no source control is set up.
            if (sourceControl != null && sourceControl.SourceControlEnabled)
            {
                CheckOutPublicationTarget(sourceControl, publishingFolder, includedFilesWildcard, excludedFilesWildcard);
            }
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> tmpRemovedDestinationFilesMappings;
            // The mapping returned here is keyed by directory, with file names as values;
            // GetExcludedFileBasedOnRemovedObjects later reads it that way. It is merged into the
            // shared mapping right after.
            outputManager.PublishFolders(sourceFolder, publishingFolder, includedFilesWildcard, excludedFilesWildcard, false, codeType, true, out tmpRemovedDestinationFilesMappings);
            AddToExistingMapping(tmpRemovedDestinationFilesMappings, sourceToRemovedDestinationFilesMappings);

            if (recursive)
            {
                var sourceDirInfo = new DirectoryInfo(sourceFolder);
                // Subdirectories are read from the source side only, so a directory that exists
                // only in the publishing folder is not visited.
                var sourceDirs = sourceDirInfo.GetDirectories();
                foreach (var sourceDir in sourceDirs)
                {
                    PublishFenveRelFiles(outputManager, sourceControl, Path.Combine(sourceFolder, sourceDir.Name), Path.Combine(publishingFolder, sourceDir.Name), includedFilesWildcard, excludedFilesWildcard, codeType, recursive, sourceToRemovedDestinationFilesMappings);
                }
            }
        }

        /// <summary>
        /// Checks out each file in publishingFolder that matches includedFilesWildcard, is not
        /// matched by excludedFilesWildcard, is under source control and is not already checked
        /// out. It throws when sourceControl is null or disabled, and returns without work when the
        /// publishing folder does not exist.
        /// </summary>
        private void CheckOutPublicationTarget(ISourceControl sourceControl, string publishingFolder, string includedFilesWildcard, string excludedFilesWildcard)
        {
            if (sourceControl == null)
            {
                throw new ArgumentNullException("sourceControl");
            }
            if (!sourceControl.SourceControlEnabled)
            {
                throw new InvalidOperationException("Source control is not available.");
            }
            var destDir = new DirectoryInfo(publishingFolder);
            if (!destDir.Exists)
            {
                return;
            }

            // GetFiles with a pattern searches only the top level; subfolders are reached through
            // the recursive PublishFenveRelFiles calls.
            var destFiles = destDir.GetFiles(includedFilesWildcard);
            // An empty exclusion pattern gives an empty array, so every included file stays in.
            var excludedFiles = string.IsNullOrEmpty(excludedFilesWildcard) ? new FileInfo[] { } : destDir.GetFiles(excludedFilesWildcard);
            foreach (var destOxyFile in destFiles)
            {
                bool shouldInclude = true;
                foreach (var excludedFile in excludedFiles)
                {
                    // A file is left out when its full path equals the path of any file from the
                    // exclusion search, compared without case.
                    if (string.Compare(excludedFile.FullName, destOxyFile.FullName, true) == 0)
                    {
                        shouldInclude = false;
                        break;
                    }
                }
                if (shouldInclude)
                {
                    // Files already checked out are skipped, so running the method again does not
                    // check a file out twice.
                    if (destOxyFile.Exists
                        && sourceControl.IsFileUnderSourceControl(destOxyFile.FullName)
                        && !sourceControl.IsFileCheckedOut(destOxyFile.FullName)
                        )
                    {
                        sourceControl.CheckOutFile(destOxyFile.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the shared removed-file mapping into FileInfo objects for every entry whose
        /// directory key starts with sourceRoot, combining each file name with its own key
        /// directory. A null mapping gives an empty list.
        /// </summary>
        private List<FileInfo> GetExcludedFileBasedOnRemovedObjects(Dictionary<string, List<string>> sourceToRemovedDestinationFilesMappings, string sourceRoot)
        {
            List<FileInfo> result;

            if (sourceToRemovedDestinationFilesMappings != null)
            {
                // Backslashes are trimmed from both ends of the root and of each key, so src\ and
                // src compare alike; the test that follows is a plain string prefix match ignoring
                // case.
                sourceRoot = sourceRoot.Trim('\\');
                result = new List<FileInfo>();
                foreach (var kvp in sourceToRemovedDestinationFilesMappings)
                {
                    Action<string> fileToFileInfoAdder = null;
                    var sourceDir = kvp.Key.Trim('\\');
                    if (sourceDir.StartsWith(sourceRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        var files = kvp.Value;
                        if (fileToFileInfoAdder == null)
                        {
                            // The lambda captures this entry's sourceDir. Example: key src\A with
                            // file b.cs gives src\A\b.cs.
                            fileToFileInfoAdder = (p) =>
                            {
                                FileInfo fileInfo = new FileInfo(System.IO.Path.Combine(sourceDir, p));
                                result.Add(fileInfo);
                            };
                        }
                        files.ForEach(fileToFileInfoAdder);
                    }
                }
            }
            else
            {
                result = new List<FileInfo>(0);
            }

            return result;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the passes in a fixed order: collect destination project files, publish FenveRel
        /// files, publish or collect custom files, then rewrite and transfer project files. The
        /// last step depends on customFiles, isSolutionPublished and the removed-file mapping
        /// gathered by the earlier steps. Nothing happens when the source folder is empty or
        /// missing.
        /// </summary>
        public void Publish()
        {
            if (_IsValid)
            {
                bool isSolutionPublished = false;
                var publishingFolder = _PublicationInfo.PublishingFolder;
                var sourceFolder = _PublicationInfo.SourceFolder;
                var historyPath = _OutputManager.ConfigurationInstance.PublicationHistoryFolderPath;
                // Built from the configured history folder, the publishing folder and the source
                // folder; it is disposed when the using block ends, after all passes.
                using (new AlleNor.IO.Publication.FolderCreationHistoryManager(historyPath, publishingFolder, sourceFolder))
                {

                    if (!string.IsNullOrEmpty(_PublicationInfo.SourceFolder))
                    {
                        DirectoryInfo sourceDirInfo = new DirectoryInfo(_PublicationInfo.SourceFolder);
                        DirectoryInfo destDirInfo = null;
                        // destDirInfo stays null when no publishing folder is configured, and the
                        // project-file collection below checks for that.
                        if (!string.IsNullOrEmpty(_PublicationInfo.PublishingFolder))
                        {
                            destDirInfo = new DirectoryInfo(_PublicationInfo.PublishingFolder);
                        }
                        if (sourceDirInfo.Exists)
                        {
                            //Collect files for project publication
                            List<FileInfo> customFiles = new List<FileInfo>();
                            List<FileInfo> projectFiles = new List<FileInfo>();

                            // Existing *.csproj and *.dbp files in the publishing folder are
                            // gathered only when project publication is on and the folder exists.
                            if (_PublicationInfo.PublishProjectFile && destDirInfo != null)
                            {
                                var csprojfiles = destDirInfo.Exists ? destDirInfo.GetFiles("*.csproj") : null;
                                if (csprojfiles != null && csprojfiles.Length > 0)
                                {
                                    projectFiles.AddRange(csprojfiles);
                                }

                                var dbpfiles = destDirInfo.Exists ? destDirInfo.GetFiles("*.dbp") : null;
                                if (dbpfiles != null && dbpfiles.Length > 0)
                                {
                                    projectFiles.AddRange(dbpfiles);
                                }
                            }

                            //Publish Fenverel Files
                            Dictionary<string, List<string>> sourceToRemovedDestinationFilesMappings = new Dictionary<string, List<string>>();
                            if (_PublicationInfo.PublishFenveRelFiles)
                            {
                                // *.dbp and *.csproj are appended to the exclusion wildcard so
                                // this pass excludes the project files, which the project step
                                // handles. Example: "*.txt" becomes "*.txt;*.dbp;*.csproj", and an
                                // empty value becomes "*.dbp;*.csproj". The value is written back
                                // into _PublicationInfo, so every later use in this method sees
                                // it.
                                if (string.IsNullOrEmpty(_PublicationInfo.FenveRelFilesExcludedFilesWildcard))
                                {
                                    _PublicationInfo.FenveRelFilesExcludedFilesWildcard = "*.dbp;*.csproj";
                                }
                                else
                                {
                                    if (!_PublicationInfo.FenveRelFilesExcludedFilesWildcard.EndsWith(";"))
                                    {
                                        _PublicationInfo.FenveRelFilesExcludedFilesWildcard += ";";
                                    }
                                    _PublicationInfo.FenveRelFilesExcludedFilesWildcard += "*.dbp;*.csproj";
                                }
                                // The root folder is published non-recursively here, and the loop
                                // below covers each subdirectory, so each level is published once
                                // in this pass.
                                PublishFenveRelFiles(_OutputManager, _SourceControlProxy, _PublicationInfo.SourceFolder, _PublicationInfo.PublishingFolder, _PublicationInfo.FenveRelFilesIncludedFilesWildcard, _PublicationInfo.FenveRelFilesExcludedFilesWildcard, _PublicationInfo.CodeType, false, sourceToRemovedDestinationFilesMappings);
                                // Files at any depth under the source folder that match the
                                // extended exclusion wildcard, including the project files, are
                                // collected for the project rewrite; ';' is passed as the
                                // separator for the joined patterns.
                                List<FileInfo> oxyFiles = DirectoryReaderWriter.GetFilesFromDirectory(_PublicationInfo.FenveRelFilesExcludedFilesWildcard, sourceDirInfo, SearchOption.AllDirectories, ';');

                                //Collect files for project publication
                                if (oxyFiles != null)
                                {
                                    customFiles.AddRange(oxyFiles);
                                }

                                //Determine whether the solutionfile was already published before or not
                                if (!isSolutionPublished)
                                {
                                    // The result decides how .csproj files are transferred in the
                                    // project step.
                                    isSolutionPublished = IsSolutionFilePublished(sourceDirInfo, destDirInfo);
                                }

                                //Get sub directories recursively
                                var sourceSubdirs = sourceDirInfo.GetDirectories();
                                foreach (var sourceSubDir in sourceSubdirs)
                                {
                                    // A top-level Custom directory is published here with the
                                    // FenveRel wildcards as well as in the custom pass below with
                                    // its own wildcards.
                                    PublishFenveRelFiles(_OutputManager, _SourceControlProxy, Path.Combine(_PublicationInfo.SourceFolder, sourceSubDir.Name), Path.Combine(_PublicationInfo.PublishingFolder, sourceSubDir.Name), _PublicationInfo.FenveRelFilesIncludedFilesWildcard, _PublicationInfo.FenveRelFilesExcludedFilesWildcard, _PublicationInfo.CodeType, true, sourceToRemovedDestinationFilesMappings);
                                }
                            }

                            //Publish Custom Files
                            if (_PublicationInfo.PublishCustomFiles)
                            {
                                // GetDirectories with a pattern looks only directly under the
                                // source folder, so only top-level directories named Custom are
                                // found.
                                DirectoryInfo[] customDirectories = sourceDirInfo.GetDirectories("Custom");
                                foreach (DirectoryInfo customDir in customDirectories)
                                {
                                    PublishFenveRelFiles(_OutputManager, _SourceControlProxy, Path.Combine(_PublicationInfo.SourceFolder, customDir.Name), Path.Combine(_PublicationInfo.PublishingFolder, customDir.Name), _PublicationInfo.CustomFilesIncludedFilesWildcard, _PublicationInfo.CustomFilesExcludedFilesWildcard, _PublicationInfo.CodeType, true, sourceToRemovedDestinationFilesMappings);
                                    // Files at any depth under the Custom directory that match the
                                    // custom exclusion wildcard are added for the project rewrite.
                                    List<FileInfo> cstmFiles = DirectoryReaderWriter.GetFilesFromDirectory(_PublicationInfo.CustomFilesExcludedFilesWildcard, customDir, SearchOption.AllDirectories, ';');
                                    if (cstmFiles != null)
                                    {
                                        customFiles.AddRange(cstmFiles);
                                    }
                                }
                            }
                            else //Input: PublishCustomFiles = false, but there may be new custom published files and project file must be generated based on those files
                            {
                                // Without custom publication the Custom directories are not
                                // published, but all their files still go into customFiles so the
                                // rewritten project files list them.
                                DirectoryInfo[] customDirectories = sourceDirInfo.GetDirectories("Custom");
                                foreach (DirectoryInfo customDir in customDirectories)
                                {
                                    List<FileInfo> cstmFiles = DirectoryReaderWriter.GetFilesFromDirectory("*.*", customDir, SearchOption.AllDirectories, ';');
                                    if (cstmFiles != null)
                                    {
                                        customFiles.AddRange(cstmFiles);
                                    }
                                }
                            }

                            //Publish Project files
                            if (_PublicationInfo.PublishProjectFile)
                            {
                                //Collect files for project publication
                                List<FileInfo> publishedFiles = customFiles;
                                // Built from the removed-file mappings of both publishing passes,
                                // limited to entries under the source folder; it is used only when
                                // the solution file did not match.
                                List<FileInfo> excludedFiles = GetExcludedFileBasedOnRemovedObjects(sourceToRemovedDestinationFilesMappings, _PublicationInfo.SourceFolder);

                                // customFiles is never null here, so this block runs whenever
                                // PublishProjectFile is set.
                                if (publishedFiles != null)
                                {
                                    // This CopyAs call and the one at the end bracket
                                    // ReWriteProjectFiles, which rewrites the .csproj files inside
                                    // the source folder from publishedFiles. The *.csproj files
                                    // are copied under the *.csp__j pattern first and copied back
                                    // at the end.
                                    DirectoryReaderWriter.CopyAs(sourceDirInfo, sourceDirInfo, "*.csproj", "*.csp__j", true);
                                    OutputManager.ReWriteProjectFiles(_PublicationInfo.SourceFolder, publishedFiles, _PublicationInfo.SourceFolder);

                                    // When the solution file matches, the rewritten .csproj files
                                    // are moved with TransferFolders; otherwise
                                    // TransferProjectFiles receives the code type and
                                    // excludedFiles.
                                    if (isSolutionPublished)
                                    {
                                        _OutputManager.TransferFolders(_PublicationInfo.SourceFolder, _PublicationInfo.PublishingFolder, "*.csproj", null, false);
                                    }
                                    else
                                    {
                                        OutputManager.TransferProjectFiles(_PublicationInfo.SourceFolder, _PublicationInfo.PublishingFolder, _PublicationInfo.CodeType, excludedFiles);
                                    }

                                    //Always publish dbp files
                                    _OutputManager.TransferFolders(_PublicationInfo.SourceFolder, _PublicationInfo.PublishingFolder, "*.dbp", null, false);

                                    // Must run after both transfers, so the published project
                                    // files are the rewritten ones while the source folder gets
                                    // its saved .csproj copies back.
                                    DirectoryReaderWriter.CopyAs(sourceDirInfo, sourceDirInfo, "*.csp__j", "*.csproj", true);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
