/*
 * Lists categories of generation-session operations, running from database access and generator
 * execution through file and layer generation to building output and concluding.
 */
namespace AlleNor.Modelling.Generators.Sessions
{
    public enum OperationCategoryTypes
    {
        /// <summary>
        /// Unknown is declared first, so it has value 0 and is the default for an unassigned field
        /// of this type.
        /// </summary>
        Unknown,
        DbmsObjectsAccess,
        DbmsOracle,
        DbmsSQLServer,
        DbmsVirtualServer,
        DbmsCreateProvider,
        DbmsCreateObjects,
        DbmsDBtoEntityModel,
        PreExecuteGenerator,
        ExecuteGenerator,
        CreateGenerator,

        GenerateFiles,
        LayerData,
        LayerDAL,
        LayerBusiness,
        LayerUI,
        LayerUIProcess,
        LayerWebService,
        LayerWebServiceInterface,
        UiAspx,
        UiWPF,
        UiFlex,
        WsAsmx,
        WsWCF,
        DataLINQtoSQL,
        DataADODirect,
        DataADOEntityFramework,
        /// <summary>
        /// Members sharing a line still take values in declaration order, so inserting or
        /// reordering any member renumbers every later one.
        /// </summary>
        MsSmo, CrudCreate, CrudRead, CrudUpdate, CrudDelete,
        DbStatementsPersistanceExternal,DbStatementsPersistanceInDB,DbStatementsPersistanceInline,        
        PostExecuteGenerator,
        
        PreBuildOutput,
        BuildOutput,
        PostBuildOutput,

        Conclude       
        
    }
}
