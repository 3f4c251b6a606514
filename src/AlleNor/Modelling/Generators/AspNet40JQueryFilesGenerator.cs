/*
 * Produces the jQuery script outputs for the ASP.NET 4.0 UI: Execute walks a fixed list of three
 * file names taken from AspNet40SupportFilesGenerator, fetches each text from the JQueryFiles
 * resources and emits one OutputStatement per file found, placed under Config.VirtualLocation.
 */
using System.Collections.Generic;

using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

    /// <summary>
    /// Writes the jQuery script files into the Scripts folder. Each is read from JQueryFiles under
    /// its file name with '.' and '-' turned into '_'; an empty entry writes no file.
    /// </summary>
    public class AspNet40JQueryFilesGenerator : RuntimeStatements
    {
        public AspNet40JQueryFilesGenerator(string xmldata, EntityModel entityModel, Configuration config)
            : base(xmldata, entityModel, config)
        {
        }

        /// <summary>
        /// Follows the configuration, so generating the site as a web-app project also turns on the
        /// class-library flag.
        /// </summary>
        public override bool UseClassLibrary { get { return Config.GenerateAspNetAsWebAppProject; } }

        public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.AspNetUI_InputHandling; } }

        public override KnownGenerators EngineName { get { return KnownGenerators.AspNetUI40; } }

        public override List<OutputStatement> Execute()
        {
            string[] fileNames = new string[] { AspNet40SupportFilesGenerator.FILENAME_JQUERY141,
                AspNet40SupportFilesGenerator.FILENAME_JQUERY141_MIN, AspNet40SupportFilesGenerator.FILENAME_JQUERY141_VS };
            // Three is only the upper bound; files without text leave the list shorter.
            List<OutputStatement> outputs = new List<OutputStatement>(fileNames.Length);

            foreach (string fileName in fileNames)
            {
                // For example, a name a-b.js gives the key a_b_js; a key the resources lack yields
                // null, which the next check skips like an empty text.
                string text = JQueryFiles.ResourceManager.GetString(fileName.Replace('.', '_').Replace('-', '_'));
                if (!string.IsNullOrEmpty(text))
                {
                    outputs.Add(new OutputStatement(text, fileName, fileName, Config.VirtualLocation, "Scripts"));
                }
            }

            return outputs;
        }
    }
}
