namespace AlleNor.Modelling.MetaData {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MarkupResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal MarkupResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlleNor.Modelling.MetaData.MarkupResources", typeof(MarkupResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ASPObjectDataSourceSelectParameters {
            get {
                return ResourceManager.GetString("ASPObjectDataSourceSelectParameters", resourceCulture);
            }
        }
        
        internal static string ControlAsProperty {
            get {
                return ResourceManager.GetString("ControlAsProperty", resourceCulture);
            }
        }
        
        internal static string EmptyDataTemplate_FormView_AllowNew {
            get {
                return ResourceManager.GetString("EmptyDataTemplate_FormView_AllowNew", resourceCulture);
            }
        }
        
        internal static string EmptyDateTemplateTextForGridView {
            get {
                return ResourceManager.GetString("EmptyDateTemplateTextForGridView", resourceCulture);
            }
        }
        
        internal static string ExecFloatingDivScript {
            get {
                return ResourceManager.GetString("ExecFloatingDivScript", resourceCulture);
            }
        }
        
        internal static string ExportControlActionTypesMarkUp {
            get {
                return ResourceManager.GetString("ExportControlActionTypesMarkUp", resourceCulture);
            }
        }
        
        internal static string ExportControlClientSubmitMarkup {
            get {
                return ResourceManager.GetString("ExportControlClientSubmitMarkup", resourceCulture);
            }
        }
        
        internal static string ExportControlServerSubmitMarkup {
            get {
                return ResourceManager.GetString("ExportControlServerSubmitMarkup", resourceCulture);
            }
        }
        
        internal static string FileUploadRetrieval {
            get {
                return ResourceManager.GetString("FileUploadRetrieval", resourceCulture);
            }
        }
        
        internal static string MethodTemplate_ExportDataBasedOnResultSetInfo {
            get {
                return ResourceManager.GetString("MethodTemplate_ExportDataBasedOnResultSetInfo", resourceCulture);
            }
        }
        
        internal static string NullabilityCheckForViewControls_DView {
            get {
                return ResourceManager.GetString("NullabilityCheckForViewControls_DView", resourceCulture);
            }
        }
        
        internal static string NullabilityCheckForViewControls_FView {
            get {
                return ResourceManager.GetString("NullabilityCheckForViewControls_FView", resourceCulture);
            }
        }
        
        internal static string SearchErrorHandlingPanel {
            get {
                return ResourceManager.GetString("SearchErrorHandlingPanel", resourceCulture);
            }
        }
        
        internal static string SearchViewPagingMarkUp {
            get {
                return ResourceManager.GetString("SearchViewPagingMarkUp", resourceCulture);
            }
        }
        
        internal static string ViewStatePropertyTemplate_ReferenceType {
            get {
                return ResourceManager.GetString("ViewStatePropertyTemplate_ReferenceType", resourceCulture);
            }
        }
        
        internal static string ViewStatePropertyTemplate_ValueType {
            get {
                return ResourceManager.GetString("ViewStatePropertyTemplate_ValueType", resourceCulture);
            }
        }
    }
}
