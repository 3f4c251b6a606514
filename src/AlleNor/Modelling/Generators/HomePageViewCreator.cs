/*
 * Keeps a home page template, a list of web task entries and a configuration, all set once by the
 * constructor.
 */
using System.Collections.Generic;
using AlleNor.Data;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class HomePageViewCreator
    {
        string _HomePageTemplate;
        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list show here.
        /// </summary>
        IList<WebTaskEntry> _Tasks;
        Configuration _Config;

        /// <summary>
        /// Arguments are not checked, so null values are stored as given.
        /// </summary>
        public HomePageViewCreator(string homePageTemplate, IList<WebTaskEntry> tasksToInclude, Configuration config)
        {
            _Config = config;
            _HomePageTemplate = homePageTemplate;
            _Tasks = tasksToInclude;

        }


    }
}
