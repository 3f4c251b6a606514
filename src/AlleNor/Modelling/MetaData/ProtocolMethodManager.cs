/*
 * Maps a method signature to a transport method; only the HTTP protocol is mapped. The HTTP choice
 * starts from the query type: read operations suggest GET, deletes DELETE, and updates PUT, while
 * everything else becomes POST. GET and DELETE also fall back to POST when any input parameter is
 * neither a primitive value type nor a string. That check runs on the parameter list after
 * complex-type expansion.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    public class ProtocolMethodManager
    {
        public const string PROTOCOL_HTTP = "HTTP";
        public const string HTTP_METHOD_GET = "GET";
        public const string HTTP_METHOD_POST = "POST";
        public const string HTTP_METHOD_DELETE = "DELETE";
        public const string HTTP_METHOD_PUT = "PUT";

        /// <summary>gets the protocol (transport layer) specific attribute associated with the method signature (e.g, GET, POST for HTTP). caches result.</summary>
        internal static string GetProtocolMethod(MethodSignature mSign, string protocol)
        {
            string httpMethod;
            // The protocol match is exact and case-sensitive; any value other than "HTTP" gives
            // null.
            switch (protocol)
            {
                case PROTOCOL_HTTP:
                    httpMethod = GetHttpMethod(mSign); break;
                default:
                    httpMethod = null;
                    break;
            }

            // Stores the result on the signature even when it is null, overwriting any earlier
            // value.
            mSign.HttpMethod = httpMethod;
            return httpMethod;
        }

        /// <summary>gets the protocol (transport layer) specific attribute associated with the method signature (e.g, GET, POST for HTTP)</summary>
        private static string GetHttpMethod(MethodSignature mSign)
        {
            string method;
            string preMethod = null;
            string defMethod = HTTP_METHOD_POST;
            switch (mSign.QueryType)
            {
                case DataCentricOperationTypes.GetAll:
                case DataCentricOperationTypes.PrimaryKeys:
                case DataCentricOperationTypes.GetAllPaged:
                case DataCentricOperationTypes.ForeignKeys:
                case DataCentricOperationTypes.ForeignKeysPaged:
                case DataCentricOperationTypes.CustomSearchQuery:
                case DataCentricOperationTypes.CustomSearchQueryPaged:
                case DataCentricOperationTypes.CustomQuery:
                case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
                case DataCentricOperationTypes.ResolvedQuery:
                case DataCentricOperationTypes.EntityCount:
                case DataCentricOperationTypes.PrimaryKeysBinaryColumn:
                    preMethod = HTTP_METHOD_GET;
                    break;
                case DataCentricOperationTypes.PrimaryKeyDelete:
                case DataCentricOperationTypes.ForeignKeyDelete:
                    preMethod = HTTP_METHOD_DELETE;
                    break;
                case DataCentricOperationTypes.OptimisticUpdate:
                case DataCentricOperationTypes.Update:
                case DataCentricOperationTypes.ForeignKeyUpdate:
                    preMethod = HTTP_METHOD_PUT;
                    break;
            }

            // PUT is kept even with complex parameters. Example: a PrimaryKeys query with an int
            // and a string parameter gives GET, and the same query with a list parameter gives
            // POST. An Update with that list parameter stays PUT.
            if (string.IsNullOrEmpty(preMethod) || (UsesComplexInputParameters(mSign) && !preMethod.Equals(HTTP_METHOD_PUT)))
                method = defMethod;
            else
                method = preMethod;
            return method;
        }


        /// <summary>helper: does the method use complex parameters such as structures, lists etc.</summary>
        private static bool UsesComplexInputParameters(MethodSignature mSign)
        {
            List<ClassField> inputParams = mSign.InputParameters;
            // When a remapper is present, the expanded parameter list is checked instead of the
            // declared one.
            if (mSign.ComplexTypeRemapper != null)
                inputParams = mSign.ComplexTypeRemapper.CreateExpandedParamList(inputParams);

            // A method without parameters counts as all-primitive and keeps its preferred method.
            bool allPrimitives = true;
            foreach (ClassField cf in inputParams)
            {
                if (!MetaType.IsPrimitiveValueType(cf.TypeName) && !MetaType.IsString(cf.TypeName))
                {
                    allPrimitives = false;
                    break;
                }
            }
            return !allPrimitives;
        }
    }
}
