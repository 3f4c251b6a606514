using System.Collections.Generic;
using System.Resources;

using AlleNor.Data.Caching;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Turns resource entries that hold whole source files into output statements.
    /// </summary>
    internal static class RESXSourcedGenerator
    {
        /// <summary>
        /// Adds the entry named key as the file key + ".cs" in the given container; a key the
        /// resources lack adds nothing.
        /// </summary>
        internal static void AddStringFromResource(List<OutputStatement> statements, ResourceManager resources,
            string key, string containerName, VirtualLocation storage)
        {
            string content = resources.GetString(key);
            if (content == null)
            {
                return;
            }
            string fileName = key + ".cs";
            statements.Add(new OutputStatement(content, fileName, fileName, storage, containerName));
        }
    }
}
