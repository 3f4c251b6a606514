/*
 * Produces the Web.sitemap output for the web UI layer. In ClassLibraryOnly mode Execute returns
 * an empty list. Otherwise it builds an ASPSitemap from the entity model and copies its activity
 * messages into this generator. It then writes the sitemap text into a StringBuilder and returns
 * it as a single statement.
 */
using System.Collections.Generic;
using System.Text;

using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class ASPSiteMapGenerator : RuntimeStatements
    {

        public ASPSiteMapGenerator(string xmldata, EntityModel entityModel, Configuration config)
            : base(xmldata, entityModel, config)
        { }

        public override bool UseClassLibrary
        {
            get
            {
                return Config.GenerateAspNetAsWebAppProject;
            }
        }

        public override KnownGenerators EngineName { get { return KnownGenerators.ASPSiteMap; } }

        public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.WebUI; } }

        public override List<OutputStatement> Execute()
        {
            bool generateSiteNavigation = Config.UIControlsGenerationMode != UIControlsGenerationModes.ClassLibraryOnly;

            List<OutputStatement> returnStatements = new List<OutputStatement>(1);
            if (generateSiteNavigation)
            {
                StringBuilder e = new StringBuilder(500);
                ASPSitemap site = new ASPSitemap(EntityModel);
                // Messages are copied right after construction, before WriteText runs.
                ActivityMessages.AddRange(site.ActivityMessages);
                // The writer writes into e, so disposing it leaves the sitemap text in e for the
                // statement below.
                using (System.IO.StringWriter sw = new System.IO.StringWriter(e))
                {
                    site.WriteText(sw);
                }
                // One builder serves as both name arguments of the statement.
                StringBuilder sb = new StringBuilder("Web.sitemap");
                returnStatements.Add(new OutputStatement(e, sb, sb, Config.VirtualLocation));
            }
            return returnStatements;
        }



    }
}
