/*
 * Produces the data layer's caching provider source as a single file named CachingProvider.cs. It
 * takes an embedded template and swaps in the configured cache manager class name. No model or XML
 * is needed, which is why the constructor passes null for both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Describes a text generation engine that outputs the caching provider class file of the data layer.
    /// </summary>
    public class CachingProviderFileGenerator : RuntimeStatements
    {
        /// <summary>
        /// Marker text inside the template; every occurrence is replaced with the cache manager
        /// class name.
        /// </summary>
        internal const string PLACEHOLDER_CACHEMANAGER_CLASSNAME = "/* -- CacheManagerClassName -- */";

        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.DataLayer; }
        }

        public CachingProviderFileGenerator(Configuration config):base(null, null, config)
        {

        }



        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.CachingProvider; }
        }

        public override List<OutputStatement> Execute()
        {
            List<OutputStatement> output = new List<OutputStatement>(1);
            StringBuilder fileNamePath = new StringBuilder("CachingProvider.cs");
            // The same builder is passed for both file name arguments, so they share one instance.
            output.Add(new OutputStatement(this.GetCachingProviderClass(Config.CacheManagerClassName), fileNamePath, fileNamePath, Config.VirtualLocation, TEXT_DURABLE_PATH));
            return output;
        }


        private StringBuilder GetCachingProviderClass(string cacheManagerName)
        {
            return new StringBuilder(DataLayerFiles.CachingProvider_AlleNor_Data).Replace(PLACEHOLDER_CACHEMANAGER_CLASSNAME, cacheManagerName);
        }
    }
}
