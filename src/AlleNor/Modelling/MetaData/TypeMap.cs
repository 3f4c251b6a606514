/*
 * Maps a database type name to a runtime type name, with TypeMap exposing DirectMap's two slots A
 * and B as the DBType and RuntimeType XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
  [Serializable()]
  public abstract class DirectMap
  {
    public string A
    {
      get;
      set;
    }

    public string B
    {
      get;
      set;
    }
  }


  [Serializable()]
  public class TypeMap : DirectMap
  {

    [XmlAttribute()]
    public string DBType
    {
      get
      {
        return base.A;
      }
      set
      {
        base.A = value;
      }
    }

    [XmlAttribute()]
    public string RuntimeType
    {
      get
      {
        return base.B;
      }
      set
      {
        base.B = value;
      }
    }

  }

}
