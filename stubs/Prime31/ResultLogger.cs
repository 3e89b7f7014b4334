// Stand-in for Prime31's demo ResultLogger: logObject writes a decoded JSON result (dictionaries, lists, values) to
// the log.
using System.Collections;
using System.Text;
using UnityEngine;

public static class ResultLogger
{
	public static void logObject(object result)
	{
		StringBuilder text = new StringBuilder();
		Append(text, result);
		Debug.Log(text.ToString());
	}

	static void Append(StringBuilder text, object value)
	{
		if (value is string) text.Append('"').Append(value).Append('"');
		else if (value is IDictionary)
		{
			text.Append('{');
			string separator = string.Empty;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				text.Append(separator).Append('"').Append(entry.Key).Append("\": ");
				Append(text, entry.Value);
				separator = ", ";
			}
			text.Append('}');
		}
		else if (value is IList)
		{
			text.Append('[');
			string separator = string.Empty;
			foreach (object item in (IList)value)
			{
				text.Append(separator);
				Append(text, item);
				separator = ", ";
			}
			text.Append(']');
		}
		else text.Append(value == null ? "null" : value.ToString());
	}
}
