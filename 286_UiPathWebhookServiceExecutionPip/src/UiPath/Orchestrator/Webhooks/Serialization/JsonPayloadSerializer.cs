/*
 * Serializes payloads to UTF-8 JSON without a byte order mark; TrySerialize caps the size by
 * writing into a memory stream that throws once a write would pass the limit, and turns that into
 * a false result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.Orchestrator.Webhooks.Serialization
{
	internal sealed class BoundedCapacityMemoryStream : MemoryStream
	{
		public BoundedCapacityMemoryStream(int boundedCapacity)
		{
			BoundedCapacity = boundedCapacity;
		}

		public int BoundedCapacity { get; }

		public override void Write(byte[] buffer, int offset, int count)
		{
			// With 900 bytes written and a 1000-byte limit, a 200-byte write throws while a
			// 100-byte write succeeds.
			if (Length + count > BoundedCapacity)
				throw new InvalidOperationException($"Stream max capacity quota ({BoundedCapacity}) as reached");

			base.Write(buffer, offset, count);
		}
	}

	public sealed class JsonPayloadSerializer : IPayloadSerializer
	{
		// https://stackoverflow.com/a/2595421 Avoid BOM
		private static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false, true);

		private readonly JsonSerializer _serializer;
		private readonly MediaTypeHeaderValue _contentType;

		public JsonPayloadSerializer()
		{
			_contentType = new MediaTypeHeaderValue("application/json")
			{
				CharSet = "utf-8" // Avoid UTF8 BOM
			};

			// Enums are written as their names and null members are left out.
			var isoSettings = new JsonSerializerSettings();
			isoSettings.Converters.Add(new StringEnumConverter());
			isoSettings.NullValueHandling = NullValueHandling.Ignore;
			isoSettings.MaxDepth = 10;
			_serializer = JsonSerializer.CreateDefault(isoSettings);
		}

		public void Serialize(Stream stream, object payload)
		{
			// leaveOpen keeps the caller's stream usable after the writer is disposed, and the
			// flush pushes buffered text into it before ToArray reads it.
			using (var sw = new StreamWriter(stream, Utf8NoBom, bufferSize: 1024, leaveOpen: true))
			using (var jw = new JsonTextWriter(sw))
			{
				_serializer.Serialize(jw, payload);
				jw.Flush();
			}
		}

		public void SetContentType(HttpContent content)
		{
			content.Headers.ContentType = _contentType;
		}
	}

	public static class PayloadSerializerExtensions
	{
		/// <summary>
		/// On overflow the buffer is empty and false is returned; otherwise the buffer holds
		/// exactly the serialized bytes.
		/// </summary>
		public static bool TrySerialize(this IPayloadSerializer serializer, object payload, int maxSize, out byte[] buffer)
		{
			try
			{
				using (var stream = new BoundedCapacityMemoryStream(maxSize))
				{
					serializer.Serialize(stream, payload);
					buffer = stream.ToArray();
					return true;
				}
			}
			catch (InvalidOperationException)
			{
				// Stream maximum capacity reached
				buffer = Array.Empty<byte>();
				return false;
			}
		}
	}
}
