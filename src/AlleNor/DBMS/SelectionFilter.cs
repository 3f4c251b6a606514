/*
 * Decides whether an object name passes a name filter. One criterion is chosen from prefix, suffix
 * or regular-expression matching, each in an include or exclude form, or None to accept all. A
 * static overload combines several filters so a name must pass every one.
 */
using System;
using System.Text.RegularExpressions;

namespace AlleNor.DBMS
{
  public class SelectionFilter
  {
    private readonly string _Filter;
    private readonly SelectionCriteria _SelectionCriteria;

    public SelectionCriteria SelectionCriteria
    {
      get { return this._SelectionCriteria; }
    }

    public string Filter
    {
      get { return this._Filter; }
    }

    public SelectionFilter() { }

    public SelectionFilter(string filter, SelectionCriteria selectionCriteria)
    {
      InputValidator.ArgumentNullOrEmptyCheck(filter);
      this._Filter = filter;
      this._SelectionCriteria = selectionCriteria;
    }

    /// <summary>
    /// The Exclude cases are the exact negation of the Include cases. With filter "tmp_",
    /// IncludeByPrefix accepts "tmp_orders" and ExcludeByPrefix rejects it. StartsWith and EndsWith
    /// compare under the current culture. A criterion outside the listed values throws
    /// InvalidOperationException.
    /// </summary>
    public bool IsIncluded(string target)
    {
        InputValidator.ArgumentNullOrEmptyCheck(target);
        bool isIncluded = false;

        switch (this._SelectionCriteria)
        {
            case SelectionCriteria.None:
                isIncluded = true;
                break;
            case SelectionCriteria.IncludeByPrefix:
                isIncluded = target.StartsWith(this._Filter);
                break;
            case SelectionCriteria.IncludeBySuffix:
                isIncluded = target.EndsWith(this._Filter);
                break;
            // The filter text is used as a regular-expression pattern that may match anywhere in
            // target unless it is anchored; an invalid pattern makes Regex.IsMatch throw.
            case SelectionCriteria.IncludeByRegEx:
                isIncluded = Regex.IsMatch(target, this._Filter);
                break;
            case SelectionCriteria.ExcludeByPrefix:
                isIncluded = !target.StartsWith(this._Filter);
                break;
            case SelectionCriteria.ExcludeBySuffix:
                isIncluded = !target.EndsWith(this._Filter);
                break;
            case SelectionCriteria.ExcludeByRegEx:
                isIncluded = !Regex.IsMatch(target, this._Filter);
                break;
            default:
                throw new InvalidOperationException("The SelectionCriteria is invalid");
        }

        return isIncluded;
    }

    /// <summary>
    /// Logical AND over all filters that stops at the first rejecting filter. A null or empty
    /// filter array includes every target.
    /// </summary>
    public static bool IsIncluded(string target, params SelectionFilter[] listOfFilter)
    {
        bool isIncluded = true;
        if(listOfFilter != null)
        {
          bool iI;

          foreach (SelectionFilter sf in listOfFilter)
          {
            iI = sf.IsIncluded(target);
            if(!iI)
            {
              isIncluded = false;
              break;
            }
          }
        }

        return isIncluded;
    }
  }
}
