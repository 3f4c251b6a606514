/*
 * Produces the text of a value statement as a StringBuilder.
 */
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    public interface IUserInputStatement
    {
        StringBuilder GetValueStatement();
    }
}
