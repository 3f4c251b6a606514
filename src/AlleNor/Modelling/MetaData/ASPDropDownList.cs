/*
 * Models an asp:DropDownList element for generated markup. Each string property reads and writes a
 * same-named attribute through the base attribute store, so every value is held as text. The first
 * constructor sets up a data-bound list: data source and field names, an optional blank first
 * item, and an optional bound SelectedValue. The second builds a fixed list from strings, with
 * postback settings and an optional indentation depth.
 */
using System;
using AlleNor.Diagnostics;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.MetaData {
public class ASPDropDownList : ASPWebControl {

  private string _MarkUpElementName = "asp:DropDownList";

   public override string FullTypeName {
      get { 
	    // The base value is filled on first read only, so a type name set earlier is kept.
	    if (base.FullTypeName==null)
		  base.FullTypeName = "System.Web.UI.WebControls.DropDownList";
		return base.FullTypeName; 
      }
    }

    public string onchange {
	  set { SetAttributeValue("onchange", value);  }
	  get { return GetAttributeValue("onchange"); }
    }

	public string CausesValidation {
	  set { SetAttributeValue("CausesValidation", value); }
	  get { return GetAttributeValue("CausesValidation"); }
    }

    public string AppendDataBoundItems {
	  set { SetAttributeValue("AppendDataBoundItems", value); }
	  get { return GetAttributeValue("AppendDataBoundItems"); }
    }

   public string DataSourceID {
	  set { SetAttributeValue("DataSourceID", value); }
	  get { return GetAttributeValue("DataSourceID"); }
    }

    public string DataTextField {
	  set { SetAttributeValue("DataTextField", value); }
	  get { return GetAttributeValue("DataTextField"); }
    }

    public string DataValueField {
	  set { SetAttributeValue("DataValueField", value); }
	  get { return GetAttributeValue("DataValueField"); }
    }

    public string SelectedValue {
  	  set { SetAttributeValue("SelectedValue", value); }
	  get { return GetAttributeValue("SelectedValue"); }
    }
	    
    public string AutoPostBack {
      set { SetAttributeValue("AutoPostBack", value); }
      get { return GetAttributeValue("AutoPostBack") ; }
    }

    public string OnSelectedIndexChanged {
      // The attribute key is lowercase while the property is not; getter and setter share the key,
      // so values round-trip.
      set { SetAttributeValue("onselectedindexchanged", value); }
      get { return GetAttributeValue("onselectedindexchanged") ; }
    }

    public override string MarkUpElementName {
      set { _MarkUpElementName = value; }
      get { return _MarkUpElementName ; }
    }

    public ASPDropDownList(bool showSelectedValue, string fieldName, bool causesValidation, bool appendDataBoundItems, string serverSideID, string dataSourceID,
		string dataTextField,string dataValueField, bool includeEmptyInitialListItem, string clientSideOnChangeEvent):base(fieldName){

	  this.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
	  // bool.ToString writes "True" or "False" as the attribute text.
	  CausesValidation = causesValidation.ToString();
	  AppendDataBoundItems = appendDataBoundItems.ToString();
	  // Null or empty arguments are skipped, which leaves those attributes unset.
	  if (!String.IsNullOrEmpty(serverSideID))
		this.ID = serverSideID;
	  if (!String.IsNullOrEmpty(dataSourceID))
		DataSourceID = dataSourceID;
	  if (!String.IsNullOrEmpty(dataTextField))
		DataTextField = dataTextField;
	  if (!String.IsNullOrEmpty(dataValueField))
		DataValueField = dataValueField;
	  if (!String.IsNullOrEmpty(clientSideOnChangeEvent))
		this.onchange = clientSideOnChangeEvent;
	  // The blank item is inserted as raw markup. In ASP.NET, data binding keeps declared items
	  // only when AppendDataBoundItems is true.
	  if (includeEmptyInitialListItem)
		Children.Add(new TEXTLiteral("<asp:ListItem Selected=\"True\" Text=\"\" Value=\"\" ></asp:ListItem>"));
	  // SelectedValue becomes a binding expression for fieldName, built by ASPBinder.
	  if (showSelectedValue) 
		SelectedValue = ASPBinder.GetSimpleEvalExpression(fieldName, false);
	}

    public ASPDropDownList(string fieldName, string serverSideID, bool autoPostBack, string onselectedindexchanged, 
      System.Collections.Generic.IEnumerable<string> listItems, int? indentationDepth):base(fieldName){

      this.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
      // Without a depth, Level keeps the base default.
      if (indentationDepth.HasValue)
        Level = indentationDepth.Value;
      // Unlike the first constructor, ID, AutoPostBack and the change handler are assigned even
      // when null or empty.
      this.ID = serverSideID;
      AutoPostBack = autoPostBack.ToString();
      OnSelectedIndexChanged = onselectedindexchanged;
      // A null sequence adds no items; otherwise each string becomes one ASPListItem, in order.
      if (listItems!=null) {
          foreach (string item in listItems)
            this.Children.Add(new ASPListItem(item));
      }
    }


    }
} // ends namespace AlleNor.Modelling.MetaData
