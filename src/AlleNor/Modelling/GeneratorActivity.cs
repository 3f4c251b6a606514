using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// One run of a generator over the model, kept in EntityModel.GeneratorActivities.
	/// </summary>
	[Serializable]
	public class GeneratorActivity
	{
		public GeneratorActivity() { }

		public GeneratorActivity(string generatorName, Guid activityId)
		{
			GeneratorName = generatorName;
			ActivityId = activityId;
		}

		[XmlAttribute]
		public string GeneratorName { get; set; }

		[XmlAttribute]
		public Guid ActivityId { get; set; }

		[XmlAttribute]
		public DateTime StartTime { get; set; }

		[XmlAttribute]
		public DateTime EndTime { get; set; }
	}
}
