using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public delegate void OnOrientationChanged();

public class PBInfo
{
	public static OnOrientationChanged onOrientationChanged = delegate { };

	// the NGUI camera
	public static Camera MainUICamera
	{
		get { return UICamera.mainCamera; }
	}

	// splits a line at the separator; a separator inside quotes stays in its field, and the quotes go
	public static string[] splitQuotedString(string line, char separator)
	{
		List<string> parts = new List<string>();
		StringBuilder part = new StringBuilder();
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"')
			{
				quoted = !quoted;
			}
			else if (c == separator && !quoted)
			{
				parts.Add(part.ToString());
				part.Length = 0;
			}
			else
			{
				part.Append(c);
			}
		}
		parts.Add(part.ToString());
		return parts.ToArray();
	}

	// count values read from text split at the separator, whatever the culture; the ones missing take defaultValue
	public static T[] ArrayFromString<T>(string text, char separator, int count, T defaultValue)
	{
		T[] values = new T[count];
		string[] parts = text.Split(separator);
		for (int i = 0; i < count; i++)
		{
			values[i] = i < parts.Length ? (T)Convert.ChangeType(parts[i], typeof(T), CultureInfo.InvariantCulture) : defaultValue;
		}
		return values;
	}

	public static string StringFromArray<T>(T[] values, char separator)
	{
		return string.Join(separator.ToString(), Array.ConvertAll(values, value => Convert.ToString(value, CultureInfo.InvariantCulture)));
	}

	public static void DestoryAllChildren(Transform parent)
	{
		foreach (Transform child in parent)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
}
