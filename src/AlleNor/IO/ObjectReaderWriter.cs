using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Attribute = AlleNor.Modelling.Attribute;
using AlleNor.Serialization;

namespace AlleNor.IO
{
    /// <summary>
    /// Keeps objects as XML files in one folder, each file named by the object's name (the name is
    /// the file name; no extension is added).
    /// </summary>
    public class ObjectReaderWriter
    {
        private static readonly Regex _AssemblyDetails = new Regex(@",\s*(Version|Culture|PublicKeyToken)=[^,\]]*");
        private readonly string _Folder;

        public ObjectReaderWriter(string folder)
        {
            InputValidator.ArgumentNullOrEmptyCheck(folder, "folder");
            _Folder = folder;
        }

        /// <summary>The object stored under name, or default(T) when there is no such file.</summary>
        public T ReadXml<T>(string name)
        {
            string path = GetPath(name);
            if (!File.Exists(path))
            {
                return default(T);
            }
            return (T)XmlSerializer.DeserializeFile2(path, typeof(T));
        }

        /// <summary>
        /// The object stored under name, named by it; null when the file is missing or can't be
        /// read as T.
        /// </summary>
        public T ReadNamedObject<T>(string name) where T : Attribute
        {
            T result;
            try
            {
                result = ReadXml<T>(name);
            }
            catch (InvalidOperationException)
            {
                result = null;
            }
            if (result != null)
            {
                result.Name = name;
            }
            return result;
        }

        /// <summary>Writes the object as XML under name; returns the file's full path.</summary>
        public string Write(object obj, string name)
        {
            InputValidator.ArgumentNullCheck(obj, "obj");
            string path = GetPath(name);
            Directory.CreateDirectory(_Folder);
            XmlSerializer.SerializeToFile2(obj, path);
            return path;
        }

        /// <summary>Writes the object as XML under its own Name.</summary>
        public string Write(Attribute namedObject)
        {
            InputValidator.ArgumentNullCheck(namedObject, "namedObject");
            return Write(namedObject, namedObject.Name);
        }

        /// <summary>
        /// Name and text of each file whose name ends with postfix (in subfolders too when
        /// recursive).
        /// </summary>
        public List<KeyValuePair<string, string>> ReadFiles(string postfix, bool recursive)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            if (Directory.Exists(_Folder))
            {
                foreach (string file in Directory.GetFiles(_Folder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    string name = Path.GetFileName(file);
                    if (name.EndsWith(postfix, StringComparison.Ordinal))
                    {
                        result.Add(new KeyValuePair<string, string>(name, File.ReadAllText(file)));
                    }
                }
            }
            return result;
        }

        /// <summary>The inverse of SerializeObject: text to a value of the type.</summary>
        public static object ParseObject(string text, Type type)
        {
            if (text == null || type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            return XmlSerializer.Deserialize(text, type);
        }

        /// <summary>A value as text: strings as they are, enums and numbers invariantly, anything else as XML.</summary>
        public static string SerializeObject(object value, Type type)
        {
            if (value == null || type == typeof(string))
            {
                return (string)value;
            }
            if (type.IsEnum || type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return XmlSerializer.SerializeToUTF8(value);
        }

        /// <summary>
        /// The assembly-qualified name without Version, Culture and PublicKeyToken (also inside
        /// generic arguments), so the type is found whatever version is loaded.
        /// </summary>
        public static string DeriveShortFullyQualifiedTypeName(string assemblyQualifiedName)
        {
            InputValidator.ArgumentNullOrEmptyCheck(assemblyQualifiedName, "assemblyQualifiedName");
            return _AssemblyDetails.Replace(assemblyQualifiedName, string.Empty);
        }

        private string GetPath(string name)
        {
            InputValidator.ArgumentNullOrEmptyCheck(name, "name");
            return Path.Combine(_Folder, name);
        }
    }
}
