/*
 * Makes Json.NET store a Condition as its compact expression string, such as "(hp>0) and alive",
 * and parse it back through Token; an empty string reads as null.
 */
using System;
using Newtonsoft.Json;

namespace Model.Logic
{
	public class ConditionConverter : JsonConverter
	{
		public override bool CanConvert (Type objectType)
		{
			return typeof(Condition) == objectType;
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string serializedValue = serializer.Deserialize<string> (reader);
			return Condition.FromCompactString (serializedValue);
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize (writer, (value as Condition).ToCompactString ());
		}
	}
}
