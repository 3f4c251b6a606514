namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Strongly typed access to the full text resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode( "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0" )]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class FullTextResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal FullTextResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ( object.ReferenceEquals( resourceMan, null ) )
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager( "AlleNor.Modelling.Generators.FullTextResources", typeof( FullTextResources ).Assembly );
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Class_FullTextUtil
        {
            get
            {
                return ResourceManager.GetString( "Class_FullTextUtil", resourceCulture );
            }
        }

        internal static string NoiseWords
        {
            get
            {
                return ResourceManager.GetString( "NoiseWords", resourceCulture );
            }
        }
    }
}
