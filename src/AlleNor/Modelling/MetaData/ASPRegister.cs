/*
 * Models a Register directive whose five attributes (Namespace, Assembly, TagPrefix, TagName and
 * Src) are joined with '|' into a signature string. Each setter marks the signature stale.
 * ToString rebuilds the signature and its hash only while it is stale, and the private HashCode
 * property calls ToString first so the cached hash is current. Equals compares registrations by
 * that hash, and IsContained uses Equals to report whether a matching registration is already in a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    public class ASPRegister : GenericDirective
    {
        public const string PLACEHOLDER_REGISTER_CONTROLS = "<!-- Register controls -->";

        private Int32 _HashCode;
        private String _SignatureString;
        /// <summary>
        /// Starts true so the first ToString builds the signature even when no setter has run.
        /// </summary>
        private bool _RecreateSignatureString = true;

        /// <summary>
        /// ToString is called only for its side effect of refreshing _HashCode while the signature
        /// is stale.
        /// </summary>
        private Int32 HashCode
        {
            get
            {
                this.ToString();
                return _HashCode;
            }
        }

        /// <summary>
        /// If the user control is in the same namespace as the containing page , then this attribute is empty
        /// </summary>
        [XmlIgnore]
        public string Namespace
        {
            get
            {
                return GetAttributeValue("Namespace");
            }
            set
            {
                this.SetAttributeValue("Namespace", value);
                this._RecreateSignatureString = true;
            }
        }

        /// <summary>
        /// Assembly is used for nested references 
        /// </summary>
        [XmlIgnore]
        public string Assembly
        {
            get
            {
                return GetAttributeValue("Assembly");
            }
            set
            {
                this.SetAttributeValue("Assembly", value);
                this._RecreateSignatureString = true;
            }
        }


        /// <summary>
        /// TagPrefix controls library tag name 
        /// </summary>
        [XmlIgnore]
        public string TagPrefix
        {
            get
            {
                return GetAttributeValue("TagPrefix");
            }
            set
            {
                this.SetAttributeValue("TagPrefix", value);
                this._RecreateSignatureString = true;
            }
        }



        /// <summary>
        /// The name of the type that describes the user control
        /// </summary>
        [XmlIgnore]
        public string TagName
        {
            get
            {
                return GetAttributeValue("TagName");
            }
            set
            {
                this.SetAttributeValue("TagName", value);
                this._RecreateSignatureString = true;
            }
        }

        /// <summary>
        /// Path of the source file on the disk 
        /// </summary>
        [XmlIgnore]
        public string Src
        {
            get
            {
                return GetAttributeValue("Src");
            }
            set
            {
                this.SetAttributeValue("Src", value);
                this._RecreateSignatureString = true;
            }
        }




        public ASPRegister()
            : base("Register")
        {

        }





        /// <summary>
        /// Each of the three arguments must be non-null and non-empty, as checked by InputValidator
        /// before any assignment. Namespace and Assembly stay unset.
        /// </summary>
        public ASPRegister(string src, string tagName, string tagPrefix)
            : this()
        {
            InputValidator.ArgumentNullOrEmptyCheck(src, "src");
            InputValidator.ArgumentNullOrEmptyCheck(tagName, "tagName");
            InputValidator.ArgumentNullOrEmptyCheck(tagPrefix, "tagPrefix");


            this.Src = src;
            this.TagName = tagName;
            this.TagPrefix = tagPrefix;


        }


        public override string ToString()
        {


            if (this._RecreateSignatureString)
            {
                StringBuilder strBldr = new StringBuilder(30);
                // Example: TagPrefix "uc", TagName "Menu" and Src "~/Menu.ascx", with Namespace
                // and Assembly reading as null or empty, give "||uc|Menu|~/Menu.ascx", because
                // StringBuilder appends nothing for those.
                strBldr.Append(this.Namespace).Append('|').Append(Assembly).Append('|').Append(TagPrefix).Append('|').Append(TagName).Append('|').Append(Src);
                this._SignatureString = strBldr.ToString();
                // Two registrations with the same signature string always get the same hash here.
                this._HashCode = this._SignatureString.GetHashCode();
                // Cleared only after both the string and the hash are stored, so the next setter
                // call forces a rebuild of both.
                this._RecreateSignatureString = false;
            }

            return this._SignatureString;

        }

        /// <summary>
        /// Compares only the cached hashes, with both sides refreshed through HashCode first. obj
        /// must not be null.
        /// </summary>
        public bool Equals(ASPRegister obj)
        {
            bool b = false;

            if (this.HashCode == obj.HashCode)
            {
                b = true;
            }

            return b;
        }

        /// <summary>
        /// A null list or a list with no match gives false. The loop stops at the first element
        /// that Equals accepts, and elements must not be null.
        /// </summary>
        public bool IsContained(IEnumerable<ASPRegister> registerationList)
        {

            bool b = false;

            if (registerationList != null)
            {
                foreach (ASPRegister register in registerationList)
                {
                    if (this.Equals(register))
                    {
                        b = true;
                        break;
                    }
                }

            }
            return b;
        }



    }
}
