namespace AlleNor.Modelling.Generators {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CachingFiles {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CachingFiles() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlleNor.Modelling.Generators.CachingFiles", typeof(CachingFiles).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CacheBase_AlleNor_Data {
            get {
                return ResourceManager.GetString("CacheBase_AlleNor_Data", resourceCulture);
            }
        }

        internal static string CacheDependencyMap_AlleNor_Data {
            get {
                return ResourceManager.GetString("CacheDependencyMap_AlleNor_Data", resourceCulture);
            }
        }

        internal static string CacheDependencyMapping_AlleNor_Data {
            get {
                return ResourceManager.GetString("CacheDependencyMapping_AlleNor_Data", resourceCulture);
            }
        }

        internal static string CacheManager_AlleNor_Data {
            get {
                return ResourceManager.GetString("CacheManager_AlleNor_Data", resourceCulture);
            }
        }

        internal static string Cache_AlleNor_Data {
            get {
                return ResourceManager.GetString("Cache_AlleNor_Data", resourceCulture);
            }
        }

        internal static string ChangeNotifier_AlleNor_Data {
            get {
                return ResourceManager.GetString("ChangeNotifier_AlleNor_Data", resourceCulture);
            }
        }

        internal static string SQLStatementInfo_AlleNor_Data {
            get {
                return ResourceManager.GetString("SQLStatementInfo_AlleNor_Data", resourceCulture);
            }
        }
    }
}
