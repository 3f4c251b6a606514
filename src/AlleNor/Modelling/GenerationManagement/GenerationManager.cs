using System.Collections.Generic;

using AlleNor.Collections;

namespace AlleNor.Modelling.GenerationManagement
{
	/// <summary>
	/// The state shared by the generators of one run: the configuration, the dynamic constants,
	/// per-generator attributes (generator name, key) and the context (documents read from the
	/// data-exchange folder and values generators hand to each other). Create makes the new
	/// manager the active one.
	/// </summary>
	public class GenerationManager : IGrouped<object>
	{
		private static GenerationManager _ActiveManager;

		private readonly Configuration _Configuration;
		private readonly Dictionary<string, object> _Context = new Dictionary<string, object>();
		private readonly Dictionary<string, Dictionary<string, object>> _GeneratorAttributes = new Dictionary<string, Dictionary<string, object>>();
		private IdentifierNamingSetting _IdentifierNamingSetting;

		private GenerationManager(Configuration configuration)
		{
			_Configuration = configuration;
		}

		public static GenerationManager ActiveManager
		{
			get { return _ActiveManager; }
		}

		public static GenerationManager Create(Configuration configuration)
		{
			InputValidator.ArgumentNullCheck(configuration, "configuration");
			_ActiveManager = new GenerationManager(configuration);
			return _ActiveManager;
		}

		public static string GetGeneratorOutputName(string generatorName)
		{
			return generatorName + "_Output";
		}

		public Configuration Configuration
		{
			get { return _Configuration; }
		}

		public Dictionary<string, object> Context
		{
			get { return _Context; }
		}

		public DynamicConstantsProvider DynamicConstants { get; set; }

		public IdentifierNamingSetting IdentifierNamingSetting
		{
			get
			{
				if (_IdentifierNamingSetting == null)
					_IdentifierNamingSetting = IdentifierNamingSetting.GetStandardMicrosoftClassLibrarySetting();
				return _IdentifierNamingSetting;
			}
			set { _IdentifierNamingSetting = value; }
		}

		public bool WriteClassComments
		{
			get { return _Configuration.WriteClassComments; }
		}

		public string UniversalClassHeader
		{
			get { return _Configuration.UniversalClassHeader; }
		}

		/// <summary>
		/// Null when the key is not in the context.
		/// </summary>
		public object GetContextValue(string key)
		{
			object value;
			_Context.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Null when the generator has no attribute under the key.
		/// </summary>
		public object GetGeneratorAttribute(string generatorName, string key)
		{
			Dictionary<string, object> attributes;
			object value = null;
			if (_GeneratorAttributes.TryGetValue(generatorName, out attributes))
				attributes.TryGetValue(key, out value);
			return value;
		}

		public void SetGeneratorAttribute(string generatorName, string key, object value)
		{
			Dictionary<string, object> attributes;
			if (!_GeneratorAttributes.TryGetValue(generatorName, out attributes))
			{
				attributes = new Dictionary<string, object>();
				_GeneratorAttributes[generatorName] = attributes;
			}
			attributes[key] = value;
		}

		public void SetGroup(string groupName, string key, object value)
		{
			SetGeneratorAttribute(groupName, key, value);
		}

		public void SetContext(List<KeyValuePair<string, string>> contextDocuments)
		{
			foreach (KeyValuePair<string, string> document in contextDocuments)
				_Context[document.Key] = document.Value;
		}
	}
}
