/*
 * Exports the extended properties of a SQL Server database into an XML property store kept in a
 * folder, and checks whether that store holds entries for the database. Both methods report
 * through the SourceInfo they receive: the export fills ProcessingErrors and Processed, and the
 * check sets ContainsProcessingInstructions. Each call creates its own XmlPropertyManager, then
 * runs Initialize and Load before reading from or saving to it.
 */
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.Configuration.Managers;
using AlleNor.DBMS.SqlServer;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace FenveRel.ProcessingInstructionsManager
{
    public class ProcessingInstructionsManager
    {
        #region ExportProcessingInstructions

        public void ExportProcessingInstructions(SourceInfo sourceInfo)
        {
            if (sourceInfo == null) throw new ArgumentNullException("sourceInfo");
            if (String.IsNullOrEmpty(sourceInfo.ConnectionString)) throw new ArgumentException("The 'sourceInfo' has an empty or null 'ConnectionString'");

            // A missing folder is created here. If creation fails, that error becomes the list's
            // only entry and the method returns without setting Processed.
            if (!Directory.Exists(sourceInfo.ProcessingInstructionsPath))
            {
                try
                {
                    Directory.CreateDirectory(sourceInfo.ProcessingInstructionsPath);
                }
                catch (Exception ex)
                {
                    sourceInfo.ProcessingErrors = new List<Exception>();
                    sourceInfo.ProcessingErrors.Add(new Exception(String.Format("Could not create '{0}' folder", sourceInfo.ProcessingInstructionsPath ?? String.Empty), ex));
                    return;
                }
            }

            var sourceInfoConnectionString = new SqlConnectionStringBuilder(sourceInfo.ConnectionString);

            IPropertyManagerClient propertyManager = new XmlPropertyManager();
            propertyManager.StoreLocation = sourceInfo.ProcessingInstructionsPath;
            propertyManager.Initialize();
            propertyManager.Load();

            var extendedPropertiesConverter = new SQLServerExtendedPropertiesConverter(sourceInfo.ConnectionString, null);
            var propertiesInfos = extendedPropertiesConverter.GetAllExtendedProperties();

            propertyManager.Save(propertiesInfos);

            List<Exception> processingErrros;
            propertyManager.Flush(out processingErrros);

            // Errors from Flush replace any earlier list on the source. Processed is set to true
            // even when that list has entries.
            sourceInfo.ProcessingErrors = processingErrros;
            sourceInfo.Processed = true;
        }

        #endregion

        #region HasFileBasedProcessingInstructions

        public bool HasFileBasedProcessingInstructions(SourceInfo sourceInfo)
        {
            if (sourceInfo == null) throw new ArgumentNullException("sourceInfo");

            var clientPropertyManager = new XmlPropertyManager();
            clientPropertyManager.StoreLocation = sourceInfo.ProcessingInstructionsPath;

            // A missing folder returns false before ContainsProcessingInstructions is assigned, so
            // that flag keeps whatever value it had.
            if (!Directory.Exists(clientPropertyManager.StoreLocation))
            {
                return false;
            }

            clientPropertyManager.Initialize();
            clientPropertyManager.Load();

            var sourceInfoConnectionString = new SqlConnectionStringBuilder(sourceInfo.ConnectionString);
            // Properties are filtered only by database name. For "Data Source=.;Initial
            // Catalog=Sales" the query passes "Sales", and the flag is true if at least one
            // property matches.
            sourceInfo.ContainsProcessingInstructions = clientPropertyManager.GetProperties(null, sourceInfoConnectionString.InitialCatalog, null, null).Count > 0;

            // The result tells whether the store loaded without failures, not whether instructions
            // were found; that answer is in ContainsProcessingInstructions.
            return !clientPropertyManager.HasFailedToLoadAny;
        }

        #endregion
    }
}
