/*
 * Describes a property of a generated C# class and writes its source text. Template mode fills a
 * template's access key, default value, name and type placeholders. Otherwise the text is built
 * from an accessibility, a modifier, a type and nested Get and Set objects that each render their
 * body. The property's comment comes from the encapsulated field when one is set, otherwise from
 * its own description, and GetDescriptors caches it on first use. Static helpers wrap a method in
 * a caching property, collect the encapsulated fields, check a class hierarchy for a property of
 * the same name, and produce the XML for a new property.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using CG=AlleNor.Modelling.Generators.BaseClassCreator;
using AlleNor.Modelling.Generators;

namespace AlleNor.Modelling.MetaData
{
	
	[Serializable()]
	public class ClassProperty:Attribute
		, IInterfaceSource
		, IMetaDataDescriptorProvider<CommentSummaryElement>
	{
        
		#region Template placeholder constants
		/// <summary>
		/// Markers replaced in Template by CreateTemplatebasedText; every occurrence of a marker is
		/// replaced.
		/// </summary>
		private const string PLACEHOLDER_PROPERTYNAME="/-PropertyName-/";
		private const string PLACEHOLDER_ACCESSKEY="/-AccessKey-/";
		private const string PLACEHOLDER_DEFAULTVALUE="/-DefaultValue-/";
		private const string PLACEHOLDER_TYPENAME="/-TypeName-/";
		#endregion
        
		private ClassProperty.Get _getAccessor;
		private ClassProperty.Set _setAccessor;
		private string _PropertyAccessibility;
		private ReturnType _ReturnType;
		private ClassField _EncapsulatedField;
		/// <summary>
		/// This defaults to true, so a property is rendered virtual unless the flag is cleared or
		/// the property is a redefinition.
		/// </summary>
		private bool _IsVirtualProperty = true;
		/// <summary>
		/// A more permanent descriptor list (over the MetaDataDescriptor property) based on the ClassField encapsulated by the property.
		/// </summary>
		private List<MetaDataDescriptor> _Comment;
		/// <summary>
		/// Used for properties based on non-encapsulation scenarios. For encapsulated properties, use the CodeAttributes defined on the ClassField.
		/// </summary>
		private List<CodeAttribute> _CodeAttributes;

		private string _EncapsulatedMethodName;
        
		private bool _IsRedefinition;
		private string _Template;
		private string _ValueAccessKey;
		private bool _IsTemplateBased;

		/// <summary>
		/// These attribute names are what appear in the serialised XML, so renaming one stops
		/// existing XML from loading into the property.
		/// </summary>
		[XmlAttribute ("IVP")]
		public bool IsVirtualProperty
		{
			get { return _IsVirtualProperty; }
			set { _IsVirtualProperty = value; }
		}

		/// <summary>
		/// The template settings are excluded from XML, so after deserialisation they have to be
		/// set again through SetTemplateProperties.
		/// </summary>
		[XmlIgnore ()]
		public bool IsTemplateBased
		{
			get { return _IsTemplateBased; }
			set { _IsTemplateBased = value; }
		}

		[XmlIgnore ()]
		public string ValueAccessKey
		{
			get { return _ValueAccessKey; }
			set { _ValueAccessKey = value; }
		}

		[XmlIgnore ()]
		public string Template
		{
			get { return _Template; }
			set { _Template = value; }
		}

		[XmlAttribute ("IRD")]
		public bool IsRedefinition
		{
			get { return _IsRedefinition; }
			set { _IsRedefinition = value; }
		}

		[XmlAttribute (AttributeName="EMN")]
		public string EncapsulatedMethodName
		{
			get { return _EncapsulatedMethodName; }
			set { _EncapsulatedMethodName = value; }
		}
		
		/// <summary>
		/// Used for properties based on non-encapsulation scenarios. For encapsulated properties, use the CodeAttributes defined on the ClassField.
		/// </summary>
		[XmlIgnore]
		public List<CodeAttribute> CodeAttributes
		{
			get { return _CodeAttributes; }
			set { _CodeAttributes = value; }
		}

		#region IMetaDataDescriptorProvider<MetaDataDescriptor> Members

		/// <summary>
		/// The list is built on the first call and then cached in _Comment, so later changes to the
		/// field or the description are not picked up. It uses the encapsulated field's descriptor
		/// when a field is set, otherwise GetDescriptor.
		/// </summary>
		public IList<MetaDataDescriptor> GetDescriptors()
		{
			if (_Comment == null)
			{
				_Comment = new List<MetaDataDescriptor>(1);
				if (_EncapsulatedField != null)
                {
                    _Comment.Add(_EncapsulatedField.GetDescriptor(false));
                } else {
                	_Comment.Add(GetDescriptor());
                }
			}
            return _Comment;
		}

		#endregion
        
		/// <summary>
		/// Gets the descriptor for this property
        /// </summary>
        /// <returns>CommentSummaryElement</returns>
		public CommentSummaryElement GetDescriptor()
		{
			// The field's descriptor must be a CommentSummaryElement, or the cast throws
			// InvalidCastException.
			if (_EncapsulatedField != null) return (CommentSummaryElement)_EncapsulatedField.GetDescriptor(false);
			return new CommentSummaryElement(this.Description, null, null);
		}


		private bool _UseReturnTypeNamespace;
		[XmlAttribute ("URTN")]
		public bool UseReturnTypeNamespace
		{
			get { return _UseReturnTypeNamespace; }
			set { _UseReturnTypeNamespace = value; }
		}

		public ClassField EncapsulatedField
		{
			get { return _EncapsulatedField; }
			set { _EncapsulatedField = value; }
		}
        
		public ReturnType ReturnType
		{
			get { return _ReturnType; }
			set { _ReturnType = value; }
		}
        
		public Set SetAccessor
		{
			get { return _setAccessor; }
			set { _setAccessor = value; }
		}
        
		public Get GetAccessor
		{
			get { return _getAccessor; }
			set { _getAccessor = value; }
		}
        
		[XmlAttribute ("PropA")]
		public string PropertyAccessibility
		{
			get { return _PropertyAccessibility; }
			set { _PropertyAccessibility = value; }
		}
        
		public ClassProperty ()
			: base ()
		{ }
        
		/// <summary>
		/// Uses the same value for get and set, with neither accessor complex. Each accessor's
		/// accessibility is empty for a "public" property and otherwise copies the property's
		/// accessibility.
		/// </summary>
		public ClassProperty (ReturnType returnType, string propertyName, string AccessorValue, string propertyAccessibility, bool HideSet, bool HideGet)
			: this (returnType, false, propertyName, propertyAccessibility, HideSet, HideGet, AccessorValue, AccessorValue, 
			propertyAccessibility == "public" ? "" : propertyAccessibility, propertyAccessibility == "public" ? "" : propertyAccessibility)
		{ }
        
		/// <summary>
		/// A null returnType or an empty name throws. HideSet or HideGet leaves that accessor null,
		/// and CreateText then writes an empty line in its place while GetInterface leaves it out.
		/// </summary>
		public ClassProperty (ReturnType returnType, bool isComplex, string propertyName, string propertyAccessibility, bool HideSet, bool HideGet, string setAccessorValue, string getAccessorValue, string setAccessibility, string getAccessibility)
			: base (propertyName, string.Empty)
		{
            
			if (returnType == null) throw new ArgumentNullException ("returnType");
			if (string.IsNullOrEmpty (propertyName)) throw new ArgumentException ("propertyName");
            
			_ReturnType = returnType;
			_PropertyAccessibility = propertyAccessibility;
            
			if (!HideSet) _setAccessor = new ClassProperty.Set (setAccessorValue, setAccessibility, isComplex);
			if (!HideGet) _getAccessor = new ClassProperty.Get (getAccessorValue, getAccessibility, isComplex);
            
		}
        
		/// <summary>
		/// Switches CreateText into template mode.
		/// </summary>
		public void SetTemplateProperties (string template, string valueAccessKey)
		{
			_IsTemplateBased = true;
			_ValueAccessKey = valueAccessKey;
			_Template = template;
		}
        
		/// <summary>
		/// StringBuilder.Replace acts on the whole builder, so any marker in the comment or
		/// attribute text that CreateText wrote earlier is replaced too.
		/// </summary>
		internal void CreateTemplatebasedText (StringBuilder target)
		{
            
			target.Append (_Template)
				.Replace (PLACEHOLDER_ACCESSKEY, _ValueAccessKey);
            
			// The default-value text depends on whether the return type is a nullable value type.
			target.Replace (PLACEHOLDER_DEFAULTVALUE, _ReturnType.GetDefaultAsString (_ReturnType.IsNullableValueType ()))
				.Replace (PLACEHOLDER_PROPERTYNAME, this.Name)
				.Replace (PLACEHOLDER_TYPENAME, _ReturnType.TypeName);
            
		}
        
		/// <summary>
		/// Returns true when any class after index 0 in the hierarchy has a property with the same
		/// name. Entry 0 is not checked. Because the signature is the name alone, differing types
		/// still count as a match. A null hierarchy, or one with a single class, returns false.
		/// </summary>
		public static bool HideBaseOperation (ClassProperty property, List<RuntimeClass> classHierarchy)
		{
			if (classHierarchy != null && classHierarchy.Count > 1)
			{
				MemberSignatureManager sigMgr = new MemberSignatureManager ();
				
				for (int i = 1; i < classHierarchy.Count; i++)
				{
					RuntimeClass rClass = classHierarchy[i];
					foreach (ClassProperty prop in rClass.Properties)
					{
						sigMgr.SetExistingSignatures (prop.GetDefinitiveSignature ());
					}
				}
				
				if (sigMgr.DoesMethodSignatureExist (property.GetDefinitiveSignature ()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
        
		private IList<string> GetDefinitiveSignature ()
		{
			return new string[]{this.Name};
		}
		
		/// <summary>
		/// Properties without an encapsulated field are skipped. A null list throws on the Count
		/// access.
		/// </summary>
		public static List<ClassField> GetEncapsulatedFields (List<ClassProperty> properties)
		{
			List<ClassField> fields = new List<ClassField>(properties.Count);
			foreach (ClassProperty prop in properties)
			{
				if (prop.EncapsulatedField != null) fields.Add (prop.EncapsulatedField);
			}
			return fields;
		}
		
		
		
		#region Factory methods

			
		/// <summary>
		/// Creates a backing field and a getter-only property. On first access, or whenever the
		/// field is null, the getter calls the method and stores the result in the field. It then
		/// returns the cached value. The field and property names pass through GetSafeName relative
		/// to the containing class.
		/// </summary>
		internal static ClassProperty WrapMethodInProperty (MethodSignature mSign, ReturnType returnType, string propertyName, out ClassField cf, string containingClassName)
		{
			string rawPropertyName = propertyName;
			string cleanName = CG.SafeRuntimeName.GetSafeName (rawPropertyName, containingClassName);
			
			cf = new ClassField (cleanName, returnType.TypeName, false, false, false, cleanName, false, false, false, String.Format (Comments.Comment_ChildProperties, returnType.ItemTypeName, containingClassName), false, -1, false, false, false, false, false, false, false);
			// The field's Value is its private field name, and the getter uses it as the cache
			// variable.
			cf.Value = cf.NameAsPrivateField;
			
			StringBuilder accessorValue = new StringBuilder(150);
			// Produces "if(field==null)", then "{ field=<method call>; }", then "return field;".
			// The indents are 15 spaces, and 18 for the assignment line.
			accessorValue.AppendLine ()
				/*3*/.Append ("            ").Append("   ").Append ("if(").Append (cf.Value).AppendLine ("==null)")
				/*3*/.Append ("            ").Append("   ").AppendLine ("{")
				/*6*/.Append ("            ").Append("   ").Append("   ").Append (cf.Value).Append ("=").Append (mSign.GetMethodCallStatement (null)).AppendLine (";")
				/*3*/.Append ("            ").Append("   ").AppendLine ("}")
				.AppendLine ()
				/*3*/.Append ("            ").Append("   ").Append ("return").Append(" ").Append (cf.Value).Append (";");
			
			// With isComplex true the getter writes this text verbatim, and with HideSet true the
			// property has no setter.
			ClassProperty prop = new ClassProperty (returnType, true, propertyName, "public", true, false, string.Empty, accessorValue.ToString (), string.Empty, string.Empty);
			prop.EncapsulatedField = cf;
			//Used to ensure that the collection returned by the property does not re-fetch results each time.
			prop.EncapsulatedField.IsEntityCollection = true;
			prop.EncapsulatedMethodName = mSign.Name;
			
			return prop;
		}

		#endregion

		#region ContentManager Members

		/// <summary>
		/// Get the text that represents this instance of ClassProperty as a string.
		/// </summary>
		/// <returns>string</returns>
		public override string GetText ()
		{
			return CreateText ().ToString ();
		}
		
		/// <summary>
		/// Get the text that represents this instance of ClassProperty as a StringBuilder instance.
		/// </summary>
		/// <returns>StringBuilder</returns>
		public StringBuilder CreateText ()
		{
            
			// The output order is the comment text, then any code attributes, then either the
			// template text or the standard property.
			StringBuilder result = CodeDescriptor.GetCommentText <CommentSummaryElement>(this, "        ");
			
			if (_CodeAttributes != null) CodeAttribute.WriteCodeAttributes (result, _CodeAttributes, "        ");
			
			if (_IsTemplateBased)
			{
				CreateTemplatebasedText (result);
			}
			else
			{

                // The modifier is override when IsRedefinition is set, else virtual when
                // IsVirtualProperty is set, else nothing. For example, this gives "public virtual
                // string Name" followed by the braces and accessor bodies.
                result.Append("        ")
					.Append (_PropertyAccessibility)
					.Append (_IsRedefinition ? " override " : (_IsVirtualProperty ? " virtual " : " "))
					.Append (_UseReturnTypeNamespace ? _ReturnType.GetFullTypeName () : _ReturnType.TypeName)
					.Append (" ").AppendLine (this.Name)
					.Append ("        ").AppendLine ("{")
					.AppendLine (_getAccessor == null ? string.Empty : _getAccessor.GetText ())
					.AppendLine (_setAccessor == null ? string.Empty : _setAccessor.GetText ())
					.Append ("        ").AppendLine ("}");
			}
            
			return result;
		}

		/// <summary>
		/// Checks the required names. For a non-collection, the item type and namespace default to
		/// the property's own type and namespace. The property is named by the field's
		/// NameAsProperty and is created with neither accessor.
		/// </summary>
		public static string CreateXml (string propertyName, string description, string typeName, string namespaceName, bool isCollection, string itemType, string itemNamespace)
		{
			InputValidator.ArgumentNullOrEmptyCheck (propertyName, "propertyName");
			InputValidator.ArgumentNullOrEmptyCheck (typeName, "typeName");
			InputValidator.ArgumentNullOrEmptyCheck (namespaceName, "namespaceName");
			if (isCollection)
			{
				InputValidator.ArgumentNullOrEmptyCheck (itemType, "itemType");
				InputValidator.ArgumentNullOrEmptyCheck (itemNamespace, "itemNamespace");
			}
			else
			{
				itemType = typeName;
				itemNamespace = namespaceName;
			}

			ClassField field = ClassField.CreateDetachedClassField (propertyName, typeName, namespaceName, description, -1, false);
			field.IsEntityCollection = isCollection;

            ReturnType returnType = new ReturnType(typeName, namespaceName, isCollection, itemType, itemNamespace);

			return XmlCreator.CreateXml<ClassProperty>(new ClassProperty(returnType, field.NameAsProperty, null, "public", true, true)
                                                                                   {
                                                                                   	Description = description,
                                                                                   	EncapsulatedField = field
                                                                                   });
		}
        
		#endregion

		#region IInterfaceSource Members

		/// <summary>
		/// Writes the comment followed by one interface member line, such as "string Name{get; set;
		/// }", listing only the accessors that exist.
		/// </summary>
		public StringBuilder GetInterface (params InterfaceSections[] exclusionList)
		{
			StringBuilder result = new StringBuilder(300);
			result.Append (CodeDescriptor.GetCommentText <CommentSummaryElement>(this, "        "));
			result.Append ("        ").Append (_ReturnType.GetFullTypeName ()).Append (" ").Append (this.Name).Append ("{");
			if (_getAccessor != null) result.Append ("get; ");
			if (_setAccessor != null) result.Append ("set; ");
			result.Append ("}");
			
			return result;
		}

		#endregion

		#region Operator and accessor types
		/// <summary>
		/// Base class representing either getter or setter inside a property
		/// </summary>
		[Serializable()]
		public abstract class Accessor:Attribute
		{
            
			private string _Accessibility;
            
			/// <summary>
			/// When IsComplex is true, GetText writes Value verbatim as the body. When it is false,
			/// the subclass writes a one-line default statement built from Value.
			/// </summary>
			private bool _IsComplex;
            
			[XmlAttribute]
			public string Accessibility
			{
				get { return _Accessibility; }
				set { _Accessibility = value; }
			}
            
			[XmlAttribute]
			public bool IsComplex
			{
				get { return _IsComplex; }
				set { _IsComplex = value; }
			}
            
			public Accessor ()
				: base ()
			{ }
            
			public Accessor (string name, string value, bool isComplex, string accessibility)
				: base (name, value)
			{
				_Accessibility = accessibility;
				_IsComplex = isComplex;
			}
            
			protected abstract void GetDefaultStatment (StringBuilder target);
            
			/// <summary>
			/// Removes every ';' and every "return" substring from anywhere in Value, including
			/// inside identifiers.
			/// </summary>
			protected StringBuilder StripValue ()
			{
                
				StringBuilder val = new StringBuilder(this.Value);
                
				return val.Replace (";", string.Empty).Replace ("return", string.Empty);
                
			}
            
			/// <summary>
			/// Writes a line break, then the accessor keyword, then an opening brace, the body and
			/// a closing brace, all indented by 12 spaces.
			/// </summary>
			public override string GetText ()
			{
				StringBuilder item = new StringBuilder(300).AppendLine ();
				item.Append ("            ").Append (this.Name).AppendLine ()
					.Append ("            ").AppendLine ("{")
					.Append ("            ").Append ("   ");
				if (!this.IsComplex)
				{
                    
					GetDefaultStatment (item);

				}
				else
				{
                    
					item.AppendLine (this.Value);
                    
				}
				item.Append ("            ")
					.Append ('}');
				return item.ToString ();
			}
			
			public override string ToString ()
			{
				return GetText ();
			}
		}
		
		[Serializable()]
		public class Get:Accessor
		{
            
			public const string TEXT_GET = "get";
            
			public Get ()
				: base ()
			{ }
            
			public Get (string value, string accessibility, bool isComplex)
				: base (Get.TEXT_GET, value, isComplex, accessibility)
			{ }
            
			protected override void GetDefaultStatment (StringBuilder target)
			{
				if (target == null) throw new ArgumentNullException ("target");
				// For example, a Value of _name gives "return _name;".
				target.Append ("return").Append (" ").Append (this.Value).AppendLine (";");
			}
            
		}
        
		[Serializable()]
		public class Set:Accessor
		{
            
			public const string TEXT_SET = "set";
            
			public Set ()
				: base ()
			{ }
            
			public Set (string value, string accessibility, bool isComplex)
				: base (Set.TEXT_SET, value, isComplex, accessibility)
			{ }
            
			protected override void GetDefaultStatment (StringBuilder target)
			{
                
				if (target == null) throw new ArgumentNullException ("target");
                
				// For example, a Value of _name gives "_name = value;".
				target.Append (this.Value).AppendLine (" = value;");
                
			}
            
		}
		#endregion
	}
}
