/*
 * Declares a source of interface text that can leave out sections listed in InterfaceSections.
 */
using System.Text;

namespace AlleNor.Modelling
{
    public interface IInterfaceSource
    {
        StringBuilder GetInterface(params InterfaceSections[] ExclusionList);

    }
    public enum InterfaceSections
    {
        None,
        Methods,
        Properties,
        Events
    }
}
