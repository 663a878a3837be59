/*
 * Generic deserialize-only converter: the subclass decides which instance to create from the
 * loaded JSON, and the serializer then fills that instance's members.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.WebhookService.Model
{
	internal abstract class JsonCreationConverter<T> : JsonConverter
	{
		protected abstract T Create(Type objectType, JToken jObject);

		/// <summary>
		/// False makes Json.NET serialize T normally, so WriteJson is never called.
		/// </summary>
		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType)
		{
			return typeof(T).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null becomes a null reference without calling Create.
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			// Load JObject from stream
			var jObject = JToken.Load(reader);

			// Create target object based on JObject
			var target = Create(objectType, jObject);

			// Populate the object properties
			serializer.Populate(jObject.CreateReader(), target);

			return target;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}
	}
}
