/*
 * Classifies generated classes by layer, from data and models through business services to service
 * publication.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum ClassTypes
    {
        Unknown,
        Data,
        Model,
        DataProvider,
        PrimaryData,
        PrimaryModel,
        BusinessService,
        PrimaryBusinessService,
        ServicePublicationASMX,
        ServicePublicationWCF,
        ServiceInfrastructure
    }
}
