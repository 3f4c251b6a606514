using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace AlleNor.Modelling.MetaData
{
  /// <summary>
  /// Generic element called with any valid HTML.
  /// </summary>
  /// <remarks>Strongly typed elements can be generated programmatically, e.g. using an XSLT generation phase.</remarks>
  public class HTMLGenericElement : HTMLElement
  {
    #region Declarations
    private string _ElementName;
    #endregion

    #region Properties
    /// <summary>
    /// e.g. table etc.
    /// </summary>
    public override string MarkUpElementName
    {
      get { return _ElementName; }
      set { _ElementName = value; }
    }
    #endregion

    #region MethodsPublic
    /// <summary>
    /// Alternative constructor to the HTMLElement.
    /// </summary>
    public HTMLGenericElement(string elementName) : base(null, null, null)
    {
      // The element name must be present because MarkUpElementName is the only thing this class
      // supplies to the base element.
      AlleNor.InputValidator.ArgumentNullOrEmptyCheck(elementName, nameof(elementName));
      _ElementName = elementName;
    }
    #endregion
  }
}
