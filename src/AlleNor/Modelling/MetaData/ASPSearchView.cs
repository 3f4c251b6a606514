/*
 * Specializes the method view for search methods. It adds a "how to use search" intro and builds a
 * single results grid over the business class's scalar properties, with a hidden sort field.
 * Custom paging is keyed to a different query type, and no results textbox is created. Because the
 * base constructor calls Initialize, these overrides run during base construction, before this
 * constructor's body.
 */
using System.Collections.Generic;
using AlleNor.Diagnostics;
using AlleNor.Data;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData {
#region ASPSearchView
  public class ASPSearchView : ASPMethodView {


	/// <summary>
	/// Custom paging here depends on CustomSearchQueryPaged instead of the base query type.
	/// </summary>
	public override bool UseCustomPaging { get { return (IsPagingEnabled && Method.QueryType == DataCentricOperationTypes.CustomSearchQueryPaged); } }


  public ASPSearchView(MarkUp parent, RuntimeClass bizClass, EntityModel em, bool isPagingEnabled, 
    string controlId, MethodSignature method, int instanceNumber, string uiNamespace, string controlBaseClass) : 
      base(parent, bizClass, em, isPagingEnabled, controlId, method, instanceNumber, uiNamespace, controlBaseClass, InputControlTypes.Brief){
	}

    /// <summary>
    /// Returns a collapsible, center-aligned panel holding the search description text from
    /// Comments.
    /// </summary>
    internal override MarkUp GetIntroSection() {
      HTMLCollapsibleDIV intro = new HTMLCollapsibleDIV("description", "searchDescription", "How to use search", true,
        new string[] { "text-align:center;" });
      intro.Container.Children.Add(new TEXTLiteral(Comments.HTML_SearchDescription));
      return intro;
    }

	internal override ASPGridView AddOutputDisplayControls(out List<string> resultGridNames, out MarkUp resultsContainer, out ASPTextBox resultsTextbox,
	  out List<ControlDeclarationInfo> controlsToDeclare, out List<ClassField> activeFields) {


	  resultsContainer = new HTMLDiv("results", null, "ResultsSection");

      //we must filter all the non-collection biz properties because we are not interested in displaying them in a results grid.
      List<ClassProperty> additonalClasses;
      // Columns come from the business class itself, not from the method's return type.
      List<ClassProperty> allClassProperties = BusinessClass.GetAllProperties(EntityModel, out additonalClasses);
      List<ClassProperty> cmNonBizProps = allClassProperties.FindAll(
        delegate(ClassProperty cp) {
		  return !cp.ReturnType.IsCollection;
		});


	  List<ClassField> resultFields = ClassProperty.GetEncapsulatedFields(cmNonBizProps);
      activeFields = resultFields;
      string sortInputName = GetSortInputName(Method.Name);
      // The same sort input name goes to the hidden field and to the grid. The field is declared
      // with a "protected override " modifier under the name ResultSortField.
      ASPHiddenField sortOrder = new ASPHiddenField(sortInputName);
	  ASPGridView resultGrid = new ASPGridView("ResultsGridView", DisplayType, BusinessClass.Name, "ResultsGrid", 
	    false, null, resultFields, BusinessClass, true, "The search yielded no results. See the 'how to use search' section", sortInputName);
	  resultGrid.AllowPaging=(UseCustomPaging)?"false":"true";


      //lets build the resulting markup for the results (except textbox)
      //The paging markup is also added as needed
      controlsToDeclare = new List<ControlDeclarationInfo>();
      // The grid's fixed ID "ResultsGridView" is in the base-class list, so it is dropped from
      // declarations on the non-script path.
      controlsToDeclare.Add(new ControlDeclarationInfo (resultGrid));
	  controlsToDeclare.Add(new ControlDeclarationInfo ("protected override ", "ResultSortField", sortOrder));


      // Custom paging declares the paging controls and turns off built-in paging. Otherwise the
      // grid gets the page-change handler and built-in paging.
      if (UseCustomPaging) {
            
            controlsToDeclare.AddRange(GetCustomPagingMarkUpControls());
		    resultGrid.AllowPaging = "false";
      }
      else {
	    resultGrid.OnPageIndexChanging = ("ResultsGridView_PageIndexChanging");
	    resultGrid.AllowPaging = "true";
	  }
	  
	  // The hidden sort field comes before the grid, and the paging literal follows it.
	  resultsContainer.Children.Add(sortOrder);
      resultsContainer.Children.Add(resultGrid);
      if (UseCustomPaging)
       resultsContainer.Children.Add(new TEXTLiteral(MarkupResources.SearchViewPagingMarkUp));

      resultGridNames = new List<string>(1);
      resultGridNames.Add(resultGrid.ID);

      // With no textbox, the base Initialize passes a null result grid ID on to code generation.
      resultsTextbox = null;
      return resultGrid;
    }
  
    } // ends public class ASPSearchView : ASPMethodView
#endregion
} // ends namespace AlleNor.Modelling.MetaData
