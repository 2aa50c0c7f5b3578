// Stand-in for the JsonFx.Json library's JsonReader: only the members the app's scripts call,
// handing on to System.Text.Json (JsonDocument). Values come back in JsonFx's loose shapes:
// objects as Dictionary<string, object>, arrays as object[], whole numbers as int (long when too
// big for int), other numbers as double, strings as string, true/false as bool, null as null.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		private string text;

		public JsonReader(string input)
		{
			text = input;
		}

		// As in the original, Deserialize reads the reader's input to its end: a second call on the
		// same reader finds nothing left and gives null.
		public T Deserialize<T>()
		{
			string input = text;
			text = null;
			return Coerce<T>(Read(input));
		}

		public static T Deserialize<T>(string value)
		{
			return Coerce<T>(Read(value));
		}

		private static object Read(string input)
		{
			// JsonFx returns null for empty input rather than failing.
			if (input == null || input.Trim().Length == 0)
			{
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(input, Options))
			{
				return Convert(document.RootElement);
			}
		}

		private static T Coerce<T>(object value)
		{
			if (value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
			{
				return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			throw new InvalidCastException("JSON value of type " + value.GetType() + " cannot be read as " + typeof(T) + ".");
		}

		private static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// A repeated key keeps its last value, as in JsonFx.
						dictionary[property.Name] = Convert(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					object[] array = new object[element.GetArrayLength()];
					int i = 0;
					foreach (JsonElement item in element.EnumerateArray())
					{
						array[i++] = Convert(item);
					}
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return ReadNumber(element);
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static object ReadNumber(JsonElement element)
		{
			string raw = element.GetRawText();
			bool whole = raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
			if (whole)
			{
				int intValue;
				if (element.TryGetInt32(out intValue))
				{
					return intValue;
				}
				long longValue;
				if (element.TryGetInt64(out longValue))
				{
					return longValue;
				}
			}
			double doubleValue;
			if (element.TryGetDouble(out doubleValue))
			{
				return doubleValue;
			}
			// Out of double range: double.Parse gives an infinity instead of failing.
			return double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
