/*
 * Builds the ASP.NET GridView template-field markup for one read-only column, along with the
 * data-binding expressions that link rows to detail views or file downloads. The constructor
 * assembles an optional clickable sort header and an item template. That template shows a
 * hyperlink for primary-key fields and a bound span otherwise. Link URLs come from the static
 * GetCreateSingleViewUrl overloads, which read the class's primary-key query method; GetCreateUrl
 * and GetCreateDownLoadUrl emit similar expressions. The view file-name format is cached in a
 * static field on first construction, taken from the active generation manager's context, so every
 * instance shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    public class ASPGridViewReadOnlyTemplateField : ASPTemplateField
    {
        public ASPGridViewReadOnlyTemplateField(InformationDisplayTypes displayType, ClassField field, RuntimeClass bizClass, string sortInfoStoreName)
            : base(field.Name)
        {
            // A column gets a clickable header only when a sort store name is given and the field
            // itself is sortable.
            bool sortableColumn = !string.IsNullOrEmpty(sortInfoStoreName) && field.IsSortable;
            HeaderText = field.Name;
            List<MarkUp> children = new List<MarkUp>(2);
            ASPChildTemplate itemTemplate = new ASPChildTemplate("ItemTemplate", displayType);
            // The header template is added first so it precedes the item template in the child
            // list.
            if (sortableColumn)
            {
                MarkUp headerTemplate = GetHeaderTemplate(field, sortInfoStoreName);
                children.Add(headerTemplate);
            }
            else
            {
                SortExpression = field.Name;
            }
            
            children.Add(itemTemplate);
            // Read from the active manager's context under a fixed key only while the cached value
            // is empty; once set, all later instances reuse it.
            if (string.IsNullOrEmpty(_MainViewFileFormat))
            {
                _MainViewFileFormat = (string)GenerationManagement.GenerationManager.ActiveManager.Context["ED2B12E81B9A48c4800B1B8DE06AB0CE"];
            }
            // Primary-key columns render as a link with the ID "lnk" plus the field name, text
            // bound through Eval, and the single-view URL of bizClass as its target.
            if (field.InPrimaryKey)
            {
                ASPHyperLink navLink = new ASPHyperLink(field.Name, "lnk" + field.Name, ASPBinder.GetSimpleEvalExpression(field.Name, false), GetCreateSingleViewUrl(bizClass, _MainViewFileFormat));
                itemTemplate.Children.Add(navLink);
            }
            else
            {
                itemTemplate.Children.Add(new HTMLBoundSpan(field.Name, "GdItmVal"));
            }

            Children.AddRange(children);
        }

        private MarkUp GetHeaderTemplate(ClassField field, string sortInfoStoreName)
        {
            // Field and store names are inserted verbatim; for example, field Name with store S
            // gives onclick="NavigateForDefaultSearchSort('Name', 'S')".
            return new TEXTLiteral(string.Format("<HeaderTemplate>\r\n    <a href=\"javascript:void(0)\" onclick=\"NavigateForDefaultSearchSort('{0}', '{1}')\">\r\n        {0}</a>\r\n</HeaderTemplate>", field.Name, sortInfoStoreName));
        }

        /// <summary>
        /// Builds a data-binding expression such as '&lt;%#
        /// AlleNor.UI.ApplicationManager.CreateUrl("~/Order/Order.aspx", "Id", Eval("Id")) %&gt;'
        /// when the format is "{0}.aspx".
        /// </summary>
        public static string GetCreateUrl(RuntimeClass bizClass, List<ClassField> primaryProperties, string basicViewFileNameFormat)
        {
            // InputValidator rejects a null or empty format; the path is "~/", then the class
            // name, "/", and the format applied to the class name.
            InputValidator.ArgumentNullOrEmptyCheck(basicViewFileNameFormat, "basicViewFileNameFormat");
            StringBuilder queryStringBuilder = new StringBuilder(100);
            queryStringBuilder.Append(@"'<%# AlleNor.UI.ApplicationManager.CreateUrl(""~/").Append(bizClass.Name).Append("/").AppendFormat(basicViewFileNameFormat, bizClass.Name).Append(@"""");
            if (primaryProperties != null && primaryProperties.Count > 0)
            {                
                queryStringBuilder.Append(',');
                foreach (ClassField field in primaryProperties)
                {
                    queryStringBuilder.Append(" \"").Append(field.Name).Append("\", ");
                    queryStringBuilder.Append("Eval(\"").Append(field.Name).Append("\"),");
                }
                // Each key/Eval pair ends with a comma, so dropping the last character leaves a
                // comma-separated list without a trailing comma.
                queryStringBuilder.Remove(queryStringBuilder.Length - 1, 1);
            }
            queryStringBuilder.Append(") %>'");
            return queryStringBuilder.ToString();
        }

        private static string _MainViewFileFormat;

        /// <summary>
        /// Links to the class's own single view; the primary-key parameters serve both as query
        /// keys and as Eval sources.
        /// </summary>
        public static string GetCreateSingleViewUrl(RuntimeClass parentClass, string fileNameFormat)
        {
            return GetCreateSingleViewUrl(parentClass, fileNameFormat, null);
        }

        public static string GetCreateSingleViewUrl(RuntimeClass parentClass, string fileNameFormat, RuntimeClass relatedClass)
        {
            InputValidator.ArgumentNullOrEmptyCheck(fileNameFormat, "fileNameFormat");
            InputValidator.ArgumentNullCheck(parentClass, "parentClass");
            
            // Uses the first method signature marked as a primary-key query; its input parameters
            // define the link's keys and their order.
            MethodSignature pkMethod = parentClass.MethodSignatures.Find((MethodSignature p) => p.QueryType == DataCentricOperationTypes.PrimaryKeys);
            if (pkMethod != null && pkMethod.InputParameters != null && pkMethod.InputParameters.Count > 0)
            {
                List<ClassField> relatedFields;
                // With a related class, the bound row belongs to that class, so its fields that
                // match the primary-key names supply the Eval values.
                if (relatedClass != null)
                {
                    relatedFields = relatedClass.GetRelatedFieldsByPrimaryFieldNames(pkMethod.InputParameters.ConvertAll<string>((ClassField p) => p.Name));
                }
                else
                {
                    relatedFields = pkMethod.InputParameters;
                }
                return GetCreateSingleViewUrl(parentClass, pkMethod.InputParameters, fileNameFormat, pkMethod, relatedFields).ToString();
            }
            else
            {
                // Without a primary-key method that has parameters, the result is an empty string,
                // meaning no URL expression.
                return new StringBuilder(0).ToString();
            }
        }

        /// <summary>
        /// Returns an empty builder when the two lists differ in length or hold a null at any
        /// position. Otherwise the i-th parent field's NameAsParam becomes the query key and the
        /// i-th related field's Name the Eval source.
        /// </summary>
        private static StringBuilder GetCreateSingleViewUrl(RuntimeClass parentClass, List<ClassField> parentFields, string fileNameFormat, MethodSignature pkMethod, List<ClassField> relatedFields)
        {   
            StringBuilder queryStringBuilder;
            bool noFullPrimaryArgument = false;
            if (parentFields.Count == relatedFields.Count)
            {
                // Trimming the leading slash means an empty UI group name yields just the class
                // name, e.g. "Order" rather than "/Order".
                string groupNameForUI = string.Format("{0}/{1}", SiteNode.GetUIGroupName(parentClass.GroupName), parentClass.Name).TrimStart('/');                
                queryStringBuilder = new StringBuilder(100);                
                // Example: with UI group Sales, class Order, format "{0}.aspx" and method GetById,
                // the text starts with CreateSingleViewUrl("~/Sales/Order/Order.aspx","GetById"
                // and the key pairs follow.
                queryStringBuilder.AppendFormat(@"'<%# AlleNor.UI.ApplicationManager.CreateSingleViewUrl(""~/{0}/{1}"",""{2}""", groupNameForUI, string.Format(fileNameFormat, parentClass.Name), pkMethod.Name);
                if (parentFields != null && parentFields.Count > 0)
                {
                    queryStringBuilder.Append(',');
                    for (int i = 0; i < parentFields.Count; i++)
                    {
                        ClassField qsField = parentFields[i];
                        ClassField rField = relatedFields[i];
                        if (qsField != null && rField != null)
                        {
                            queryStringBuilder.Append(" \"").Append(qsField.NameAsParam).Append("\", ");
                            queryStringBuilder.Append("Eval(\"").Append(rField.Name).Append("\"),");
                        }
                        else
                        {
                            noFullPrimaryArgument = true;
                        }
                    }
                    // Removes the comma ending the last pair; if any pair was skipped for a null
                    // field, the whole text is discarded just below.
                    queryStringBuilder.Remove(queryStringBuilder.Length - 1, 1);
                }
                queryStringBuilder.Append(") %>'");
            }
            else
            {
                queryStringBuilder = new StringBuilder(0);
            }
            if (noFullPrimaryArgument)
            {
                queryStringBuilder = new StringBuilder(0);
            }
            return queryStringBuilder;
        }

        /// <summary>
        /// Builds a CreateDownLoadUrl expression aimed at ~/GetFile.aspx, carrying the binary-read
        /// method name, the class's full name and one key/Eval pair per primary-key field. An empty
        /// field list or any null field yields an empty builder instead.
        /// </summary>
        public static StringBuilder GetCreateDownLoadUrl(RuntimeClass parentClass, List<ClassField> pkFields, MethodSignature getBinaryMethod)
        {
            StringBuilder queryStringBuilder;
            bool noFullPrimaryArgument = false;
            if (pkFields.Count > 0)
            {
                queryStringBuilder = new StringBuilder(100);
                queryStringBuilder.AppendFormat(@"'<%# AlleNor.UI.ApplicationManager.CreateDownLoadUrl(""~/GetFile.aspx"",""{0}"",""{1}""", getBinaryMethod.Name, parentClass.GetAsFullName());
                if (pkFields != null && pkFields.Count > 0)
                {
                    queryStringBuilder.Append(',');
                    for (int i = 0; i < pkFields.Count; i++)
                    {
                        ClassField qsField = pkFields[i];
                        if (qsField != null)
                        {
                            queryStringBuilder.Append(" \"").Append(qsField.NameAsParam).Append("\", ");
                            queryStringBuilder.Append("Eval(\"").Append(qsField.Name).Append("\"),");
                        }
                        else
                        {
                            noFullPrimaryArgument = true;
                        }
                    }
                    queryStringBuilder.Remove(queryStringBuilder.Length - 1, 1);
                }
                queryStringBuilder.Append(") %>'");
            }
            else
            {
                queryStringBuilder = new StringBuilder(0);
            }
            if (noFullPrimaryArgument)
            {
                queryStringBuilder = new StringBuilder(0);
            }
            return queryStringBuilder;
        }
    }
}
