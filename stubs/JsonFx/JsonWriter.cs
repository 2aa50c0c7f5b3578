// Stand-in for the JsonFx.Json library's JsonWriter: only the static Serialize the app's scripts
// call, writing compact JSON as JsonFx does. Dictionaries (anything implementing IDictionary, so
// Dictionary<,>, Hashtable, SortedList) become objects, other enumerables (ArrayList, arrays, lists)
// become arrays, numbers are written in invariant culture, and any other object is written from
// its public fields and properties.

using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Turns an object graph into compact JSON in one StringBuilder. Write tests the value's type
	/// in a fixed order. A string is caught before the IEnumerable test, which would otherwise
	/// split it into chars, and dictionaries are matched before other enumerables. Each nested
	/// value goes one depth deeper through WriteMember or the array loop, and a value deeper than
	/// MaxDepth throws, which stops a cyclic graph from recursing without end.
	/// </summary>
	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, value, 0);
			return builder.ToString();
		}

		private const int MaxDepth = 64;

		private static void Write(StringBuilder builder, object value, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new InvalidOperationException("JSON nesting deeper than " + MaxDepth + "; is there a cycle?");
			}
			if (value == null || value is DBNull)
			{
				builder.Append("null");
				return;
			}
			if (value is string)
			{
				WriteString(builder, (string)value);
				return;
			}
			if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
				return;
			}
			if (value is char || value is Guid || value is Uri)
			{
				WriteString(builder, value.ToString());
				return;
			}
			if (value is Enum)
			{
				WriteString(builder, value.ToString());
				return;
			}
			if (value is DateTime)
			{
				WriteString(builder, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
				return;
			}
			if (value is float)
			{
				WriteFloating(builder, (float)value);
				return;
			}
			if (value is double)
			{
				WriteFloating(builder, (double)value);
				return;
			}
			if (value is int || value is long || value is short || value is sbyte || value is byte
				|| value is uint || value is ulong || value is ushort || value is decimal)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
				return;
			}
			if (value is IDictionary)
			{
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					WriteMember(builder, ref first, entry.Key, entry.Value, depth);
				}
				builder.Append('}');
				return;
			}
			if (value is IEnumerable)
			{
				builder.Append('[');
				bool firstItem = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!firstItem)
					{
						builder.Append(',');
					}
					firstItem = false;
					Write(builder, item, depth + 1);
				}
				builder.Append(']');
				return;
			}
			WriteFieldsAndProperties(builder, value, depth);
		}

		private static void WriteMember(StringBuilder builder, ref bool first, object key, object value, int depth)
		{
			if (!first)
			{
				builder.Append(',');
			}
			first = false;
			WriteString(builder, System.Convert.ToString(key, CultureInfo.InvariantCulture));
			builder.Append(':');
			Write(builder, value, depth + 1);
		}

		private static void WriteFieldsAndProperties(StringBuilder builder, object value, int depth)
		{
			builder.Append('{');
			bool first = true;
			Type type = value.GetType();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				WriteMember(builder, ref first, field.Name, field.GetValue(value), depth);
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.GetIndexParameters().Length == 0)
				{
					WriteMember(builder, ref first, property.Name, property.GetValue(value, null), depth);
				}
			}
			builder.Append('}');
		}

		private static void WriteFloating(StringBuilder builder, double value)
		{
			// JSON has no NaN or infinities.
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				builder.Append("null");
				return;
			}
			builder.Append(value.ToString("R", CultureInfo.InvariantCulture));
		}

		private static void WriteFloating(StringBuilder builder, float value)
		{
			if (float.IsNaN(value) || float.IsInfinity(value))
			{
				builder.Append("null");
				return;
			}
			builder.Append(value.ToString("R", CultureInfo.InvariantCulture));
		}

		// Escapes as JsonFx does: control characters and everything outside ASCII become \uXXXX,
		// so the scripts' ASCIIEncoding.GetBytes of the result loses nothing.
		private static void WriteString(StringBuilder builder, string value)
		{
			builder.Append('"');
			foreach (char c in value)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						if (c < ' ' || c >= '\u007F')
						{
							builder.Append("\\u");
							builder.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
