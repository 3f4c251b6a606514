/*
 * Adds a GroupName to a RuntimeClass and can be built from an existing RuntimeClass by copying its
 * descriptive properties one by one.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    public class BusinessServiceClass : RuntimeClass
    {

        private string _GroupName;

        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                _GroupName = value;
            }
        }
        public BusinessServiceClass()
        {
        }
        /// <summary>
        /// Copies each listed property of rtClass by assignment, so rtClass must not be null.
        /// GroupName is left unset and must be assigned separately.
        /// </summary>
        public BusinessServiceClass(RuntimeClass rtClass)
        {

            this.AccessibilityLevel = rtClass.AccessibilityLevel;
            this.Description = rtClass.Description;
            this.Fields = rtClass.Fields;
            this.Id = rtClass.Id;
            this.StructureType = rtClass.StructureType;
            this.MethodSignatures = rtClass.MethodSignatures;
            this.Name = rtClass.Name;
            this.Namespace = rtClass.Namespace;
            this.NamespaceStatements = rtClass.NamespaceStatements;
            this.PrimaryKeyUpdateable = rtClass.PrimaryKeyUpdateable;
            this.Properties = rtClass.Properties;
            this.Type = rtClass.Type;
            this.Value = rtClass.Value;

        }
    }
}
