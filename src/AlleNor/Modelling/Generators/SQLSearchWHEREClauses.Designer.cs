namespace AlleNor.Modelling.Generators {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SQLSearchWHEREClauses {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SQLSearchWHEREClauses() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlleNor.Modelling.Generators.SQLSearchWHEREClauses", typeof(SQLSearchWHEREClauses).Assembly);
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

        internal static string CONTAINS {
            get {
                return ResourceManager.GetString("CONTAINS", resourceCulture);
            }
        }

        internal static string EQUALITY {
            get {
                return ResourceManager.GetString("EQUALITY", resourceCulture);
            }
        }

        internal static string LIKE {
            get {
                return ResourceManager.GetString("LIKE", resourceCulture);
            }
        }

        internal static string QUOTED_CONTAINS {
            get {
                return ResourceManager.GetString("QUOTED_CONTAINS", resourceCulture);
            }
        }

        internal static string QUOTED_EQUALITY {
            get {
                return ResourceManager.GetString("QUOTED_EQUALITY", resourceCulture);
            }
        }

        internal static string QUOTED_LIKE {
            get {
                return ResourceManager.GetString("QUOTED_LIKE", resourceCulture);
            }
        }

        internal static string QUOTED_RANGE {
            get {
                return ResourceManager.GetString("QUOTED_RANGE", resourceCulture);
            }
        }

        internal static string RANGE {
            get {
                return ResourceManager.GetString("RANGE", resourceCulture);
            }
        }
    }
}
