using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.OutputManagement.Publication
{
    /// <summary>
    /// Contains the information required to publish code and metadata for a single code generation scope.
    /// </summary>
    public class PublicationInfo
    {
        /// <summary>
        /// The string used to delimit elements in the publication configuration string.
        /// </summary>
        private const string _ElementDelimiter = "$DELIMITER$";

        /// <summary>
        /// Long name of the key part containing the code type.
        /// </summary>
        public const string CodeTypeKey = "CodeType";

        /// <summary>
        /// Long name of the key part containing the source folder.
        /// </summary>
        public const string SourceFolderKey = "SourceFolder";

        /// <summary>
        /// Long name of the key part containing the publishing folder.
        /// </summary>
        public const string PublishingFolderKey = "PublishingFolder";

        /// <summary>
        /// Long name of the key part containing the publish project file flag.
        /// </summary>
        public const string PublishProjectFileKey = "PublishProjectFile";

        /// <summary>
        /// Long name of the key part containing the publish fenverel files flag.
        /// </summary>
        public const string PublishFenveRelFilesKey = "PublishFenveRelFiles";

        /// <summary>
        /// Long name of the key part containing the publish code files flag.
        /// </summary>
        public const string PublishCodeFilesKey = "PublishCodeFiles";

        /// <summary>
        /// Long name of the key part containing the wildcard for the included files.
        /// </summary>
        public const string IncludedFilesWildcardKey = "IncludedFilesWildcard";

        /// <summary>
        /// Long name of the key part containing the wildcard for the excluded files.
        /// </summary>
        public const string ExcludedFilesWildcardKey = "ExcludedFilesWildcard";

        /// <summary>
        /// Long name of the key part containing the wildcard for the included files.
        /// </summary>
        public const string FenveRelFilesIncludedFilesWildcardKey = "FenveRelFilesIncludedFilesWildcard";

        /// <summary>
        /// Long name of the key part containing the wildcard for the excluded files.
        /// </summary>
        public const string FenveRelFilesExcludedFilesWildcardKey = "FenveRelFilesExcludedFilesWildcard";

        /// <summary>
        /// Long name of the key part containing the flag denoting the publication of custom files.
        /// </summary>
        public const string PublishCustomFilesKey = "PublishCustomFiles";

        /// <summary>
        /// Long name of the key part containing the wildcard for the included custom files.
        /// </summary>
        public const string CustomFilesIncludedFilesWildcardKey = "CustomFilesIncludedFilesWildcard";

        /// <summary>
        /// Long name of the key part containing the wildcard for the excluded custom files.
        /// </summary>
        public const string CustomFilesExcludedFilesWildcardKey = "CustomFilesExcludedFilesWildcard";

        private string _CodeType;
        private string _SourceFolder;
        private string _PublishingFolder;
        private bool _PublishProjectFile;
        private bool _PublishFenveRelFiles;
        private string _FenveRelFilesIncludedFilesWildcard;
        private string _FenveRelFilesExcludedFilesWildcard;
        private bool _PublishCustomFiles;
        private string _CustomFilesIncludedFilesWildcard;
        private string _CustomFilesExcludedFilesWildcard;

        /// <summary>
        /// Gets or sets the code type.
        /// </summary>
        /// <value>The code type.</value>
        public string CodeType
        {
            get
            {
                return this._CodeType;
            }
            set
            {
                this._CodeType = value;
            }
        }

        /// <summary>
        /// Gets or sets the source folder.
        /// </summary>
        /// <value>The source folder.</value>
        public string SourceFolder
        {
            get
            {
                return this._SourceFolder;
            }
            set
            {
                this._SourceFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets the publishing folder.
        /// </summary>
        /// <value>The publishing folder.</value>
        public string PublishingFolder
        {
            get
            {
                return this._PublishingFolder;
            }
            set
            {
                this._PublishingFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag denoting whether the project file should be published or not.
        /// </summary>
        /// <value><c>true</c> if project file should be published; otherwise, <c>false</c>.</value>
        public bool PublishProjectFile
        {
            get
            {
                return this._PublishProjectFile;
            }
            set
            {
                this._PublishProjectFile = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag denoting whether the generated code files should be published or not.
        /// </summary>
        /// <value><c>true</c> if code files should be published; otherwise, <c>false</c>.</value>
        public bool PublishFenveRelFiles
        {
            get
            {
                return this._PublishFenveRelFiles;
            }
            set
            {
                this._PublishFenveRelFiles = value;
            }
        }

        /// <summary>
        /// Gets a wildcard for the included files.
        /// </summary>
        /// <value>The wildcard.</value>
        public string FenveRelFilesIncludedFilesWildcard
        {
            get
            {
                if (!string.IsNullOrEmpty(this._FenveRelFilesIncludedFilesWildcard))
                {
                    return this._FenveRelFilesIncludedFilesWildcard;
                }

                // An unset or empty include pattern falls back to matching every file, so a scope
                // with no pattern still publishes everything.
                return "*.*";
            }
            set
            {
                this._FenveRelFilesIncludedFilesWildcard = value;
            }
        }

        /// <summary>
        /// Gets a wildcard for the excluded files.
        /// </summary>
        /// <value>The wildcard.</value>
        public string FenveRelFilesExcludedFilesWildcard
        {
            get
            {
                if (!string.IsNullOrEmpty(this._FenveRelFilesExcludedFilesWildcard))
                {
                    return this._FenveRelFilesExcludedFilesWildcard;
                }

                // An unset exclude pattern reads as an empty string rather than null, so callers
                // can test its length without a null check.
                return "";
            }
            set
            {
                this._FenveRelFilesExcludedFilesWildcard = value;
            }
        }
        /// <summary>
        /// Gets or sets a flag denoting whether the custom files should be published or not.
        /// </summary>
        /// <value><c>true</c> if custom files should be published; otherwise, <c>false</c>.</value>
        public bool PublishCustomFiles
        {
            get
            {
                return this._PublishCustomFiles;
            }
            set
            {
                this._PublishCustomFiles = value;
            }
        }

        /// <summary>
        /// Gets or sets the wildcard for the included custom files.
        /// </summary>
        /// <value>The wildcard.</value>
        public string CustomFilesIncludedFilesWildcard
        {
            get
            {
                if (!string.IsNullOrEmpty(this._CustomFilesIncludedFilesWildcard))
                {
                    return this._CustomFilesIncludedFilesWildcard;
                }

                // As for generated files, an empty custom include pattern means every file is
                // included.
                return "*.*";
            }
            set
            {
                this._CustomFilesIncludedFilesWildcard = value;
            }
        }

        /// <summary>
        /// Gets or sets the wildcard for the excluded custom files.
        /// </summary>
        /// <value>The wildcard.</value>
        public string CustomFilesExcludedFilesWildcard
        {
            get
            {
                if (!string.IsNullOrEmpty(this._CustomFilesExcludedFilesWildcard))
                {
                    return this._CustomFilesExcludedFilesWildcard;
                }

                return "";
            }
            set
            {
                this._CustomFilesExcludedFilesWildcard = value;
            }
        }

        /// <summary>
        /// Tries to parse the specified settings.
        /// </summary>
        /// <param name="publishSettings">The publish settings.</param>
        /// <param name="val">The val.</param>
        public static bool Parse(string publishSettings, out PublicationInfo val)
        {
            // Settings that yield no key/value pairs, such as null, empty or only semicolons,
            // produce no instance and a false result instead of an options object full of
            // defaults.
            if (Shred(publishSettings).Count > 0)
            {
                val = new PublicationInfo();

                // The string is split a second time here; the result matches the count check
                // because Shred has no side effects.
                foreach (KeyValuePair<string, string> keyValPair in Shred(publishSettings))
                {
                    string key = keyValPair.Key;
                    string str2 = keyValPair.Value;
                    switch (key)
                    {
                        case CodeTypeKey:
                            val.CodeType = str2;
                            break;

                        case SourceFolderKey:
                            val.SourceFolder = str2;
                            break;

                        case PublishingFolderKey:
                            val.PublishingFolder = str2;
                            break;

                        case PublishProjectFileKey:
                            // A flag value that bool.TryParse rejects, such as "yes" or "1", is
                            // ignored and the flag keeps its default of false.
                            bool flag2;
                            if (bool.TryParse(str2, out flag2))
                            {
                                val.PublishProjectFile = flag2;
                            }
                            break;

                        // The older key and the newer key set the same flag, so if both are
                        // present, whichever the dictionary enumerates last wins.
                        case PublishCodeFilesKey:
                        case PublishFenveRelFilesKey:
                            bool flag3;
                            if (bool.TryParse(str2, out flag3))
                            {
                                val.PublishFenveRelFiles = flag3;
                            }
                            break;

                        // Both the older and the newer key name set the generated-file include
                        // pattern.
                        case FenveRelFilesIncludedFilesWildcardKey:
                        case IncludedFilesWildcardKey:
                            val.FenveRelFilesIncludedFilesWildcard = str2;
                            break;

                        case FenveRelFilesExcludedFilesWildcardKey:
                        case ExcludedFilesWildcardKey:
                            // Exclude patterns are trimmed, and a blank value is skipped so it
                            // cannot overwrite one already set by the other key name.
                            str2 = str2 != null ? str2.Trim() : "";
                            if (str2.Length > 0)
                            {
                                val.FenveRelFilesExcludedFilesWildcard = str2;
                            }
                            break;

                        case PublishCustomFilesKey:
                            bool flag4;
                            if (bool.TryParse(str2, out flag4))
                            {
                                val.PublishCustomFiles = flag4;
                            }
                            break;

                        case CustomFilesIncludedFilesWildcardKey:
                            val.CustomFilesIncludedFilesWildcard = str2;
                            break;

                        case CustomFilesExcludedFilesWildcardKey:
                            str2 = str2 != null ? str2.Trim() : "";
                            if (str2.Length > 0)
                            {
                                val.CustomFilesExcludedFilesWildcard = str2;
                            }
                            break;
                    }
                }
                return true;
            }

            val = null;
            return false;
        }

        /// <summary>
        /// Splits "Key=Value;Key=Value" pairs on semicolons. Keys are trimmed but values are not,
        /// and a repeated key keeps its last value. Example: "CodeType=CS;SourceFolder=C:\\Src"
        /// gives two entries.
        /// </summary>
        private static Dictionary<string, string> Shred(string publicationConfig)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(publicationConfig))
            {
                foreach (string str2 in publicationConfig.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Entries made only of whitespace hold no key and are skipped.
                    if (str2.TrimStart(new char[0]).Length != 0)
                    {
                        int index = str2.IndexOf('=');
                        // An entry with no '=' is dropped without an error.
                        if (index != -1)
                        {
                            string key = str2.Substring(0, index);
                            // An entry ending in '=' passes null, and DecodeValue turns that into
                            // an empty string.
                            string str = (index < (str2.Length - 1)) ? str2.Substring(index + 1) : null;
                            // Values are decoded after splitting, so a semicolon written as the
                            // delimiter token inside a value survives the split on ';'.
                            dictionary[key.Trim()] = DecodeValue(str);
                        }
                    }
                }
            }
            return dictionary;
        }

        private static string DecodeValue(string source)
        {
            if (source == null)
            {
                return "";
            }
            // Example: "a$DELIMITER$b" becomes "a;b".
            return source.Replace(_ElementDelimiter, ";");
        }
    }
}
