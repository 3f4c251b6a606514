/*
 * A text literal that always holds one space.
 */
namespace AlleNor.Modelling.MetaData
{
    public class TEXTSpace : TEXTLiteral
    {
        public TEXTSpace() : base( " " ) { }
    }
}
