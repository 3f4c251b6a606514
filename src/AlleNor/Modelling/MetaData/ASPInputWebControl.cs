/*
 * Abstract base for input controls described by markup metadata, which builds C# source fragments
 * that read, assign and clear the control's user value. The constructor derives ControlTypeName
 * from the markup element name. Subclasses supply the value property text that GetValueStatement
 * and GetAssignmentStatement combine with the control ID.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
  public abstract class ASPInputWebControl : ASPWebControl, IUserInputStatement
  {

    private string _ControlTypeName;

    public abstract string UserValuePropertyStatment { get; }

    public abstract string DefaultValueStatment { get; }

    

    public virtual string ControlTypeName
    {
      get { return _ControlTypeName; }
    }

    protected ASPInputWebControl(string metaDataSource) : base(metaDataSource)
    {
      if (!string.IsNullOrEmpty(this.MarkUpElementName))
      {
        _ControlTypeName = GetControlTypeNameFromElementName();
      }
    }

    /// <summary>
    /// "asp:TextBox" yields "TextBox". A name without a colon is returned whole.
    /// </summary>
    private string GetControlTypeNameFromElementName()
    {
      string retVal = this.MarkUpElementName;
      if (!string.IsNullOrEmpty(this.MarkUpElementName))
      {

        var helper = this.MarkUpElementName.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
        if (helper.Length > 1)
        {
          retVal = helper[1];
        }
      }

      return retVal;
    }

    public StringBuilder GetValueStatement()
    {
      // With ID "txtName" and property "Text" this gives "txtName.Text", and
      // GetAssignmentStatement("name") gives "name = txtName.Text;".
      return new StringBuilder(30).Append(this.ID).Append('.').Append(UserValuePropertyStatment);
    }
    public virtual StringBuilder GetAssignmentStatement(string variableName)
    {
      return new StringBuilder(50).Append(variableName).Append(" = ").Append(this.GetValueStatement()).Append(';');
    }


    public virtual StringBuilder GetUserReinitializationStatement()
    {
      return new StringBuilder(30).Append("ClearControlValue(").Append(ID).Append(");");
    }


    /// <summary>
    /// Only the Brief and Mobile_Brief types on an ASPTextBox change anything; every other
    /// combination is left untouched.
    /// </summary>
    internal static void SetAttributesForControlType(ASPInputWebControl inputControl, InputControlTypes inputControlType)
    {
      switch (inputControlType)
      {
        case InputControlTypes.Brief:
        case InputControlTypes.Mobile_Brief:
          {
            if (inputControl is ASPTextBox)
              ASPTextBox.SetSingleLine((ASPTextBox)inputControl);
          }
          break;
      }
    }



  }
}
