namespace AlleNor.Modelling.Generators {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BusinessLayerFiles {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal BusinessLayerFiles() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlleNor.Modelling.Generators.BusinessLayerFiles", typeof(BusinessLayerFiles).Assembly);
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

        internal static string AppTrace_AlleNor_Business {
            get {
                return ResourceManager.GetString("AppTrace_AlleNor_Business", resourceCulture);
            }
        }

        internal static string ApplicationManager_AlleNor_Business {
            get {
                return ResourceManager.GetString("ApplicationManager_AlleNor_Business", resourceCulture);
            }
        }

        internal static string BusinessServiceBase_AlleNor_Business {
            get {
                return ResourceManager.GetString("BusinessServiceBase_AlleNor_Business", resourceCulture);
            }
        }

        internal static string DataCategories_AlleNor_Business_Diagnostics {
            get {
                return ResourceManager.GetString("DataCategories_AlleNor_Business_Diagnostics", resourceCulture);
            }
        }

        internal static string DelegatesFile {
            get {
                return ResourceManager.GetString("DelegatesFile", resourceCulture);
            }
        }

        internal static string ExecutionTraceManager_AlleNor_Business_Diagnostics {
            get {
                return ResourceManager.GetString("ExecutionTraceManager_AlleNor_Business_Diagnostics", resourceCulture);
            }
        }

        internal static string IVersionMarker_AlleNor {
            get {
                return ResourceManager.GetString("IVersionMarker_AlleNor", resourceCulture);
            }
        }

        internal static string InputValidator_AlleNor {
            get {
                return ResourceManager.GetString("InputValidator_AlleNor", resourceCulture);
            }
        }

        internal static string ObjectReader_AlleNor {
            get {
                return ResourceManager.GetString("ObjectReader_AlleNor", resourceCulture);
            }
        }

        internal static string PagingInfo {
            get {
                return ResourceManager.GetString("PagingInfo", resourceCulture);
            }
        }

        internal static string ServiceExecutionContext_AlleNor_Business {
            get {
                return ResourceManager.GetString("ServiceExecutionContext_AlleNor_Business", resourceCulture);
            }
        }

        internal static string Template_ReferenceConstantsGenerator {
            get {
                return ResourceManager.GetString("Template_ReferenceConstantsGenerator", resourceCulture);
            }
        }

        internal static string TraceExtensions_AlleNor_Business_Diagnostics {
            get {
                return ResourceManager.GetString("TraceExtensions_AlleNor_Business_Diagnostics", resourceCulture);
            }
        }
    }
}
