/*
 * Makes Json.NET read and write an ActionList or subtype as one compact JSON string instead of an
 * array; an empty string reads back as null.
 */
using System;
using Newtonsoft.Json;

namespace Model.Logic
{
	public class ActionListConverter : JsonConverter
	{
		public override bool CanConvert (Type objectType)
		{
			return typeof(ActionList).IsAssignableFrom (objectType);
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string serializedValue = serializer.Deserialize<string> (reader);
			return ActionList.DeserializeCompact (serializedValue);
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{	
			serializer.Serialize (writer, (value as ActionList).SerializeCompact ());
		}
	}
}
