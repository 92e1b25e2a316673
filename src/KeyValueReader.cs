/*
 * Parses key=value text into a case-insensitive lookup: keys are lowercased both when stored and
 * when queried. Blank lines and lines starting with # are skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class KeyValueReader 
{
	Dictionary<string, string> dict = new Dictionary<string, string>();
	
	public KeyValueReader()
	{
	}
	
	public void Parse(string text)
	{
		StringReader stringReader = new StringReader(text);
		string line;
		while((line = stringReader.ReadLine()) != null)
		{
			line = line.Trim();
			if(string.IsNullOrEmpty(line)) continue;
            if(line.StartsWith("#")) continue;
			string key, value;
			if(ReadKeyValue(line, out key, out value))
				Add(key, value);
		}
	}

	void Add (string key, string value)
	{
		key = key.ToLower();
		// Dictionary.Add throws ArgumentException on a duplicate key, including keys that differ
		// only by case.
		dict.Add(key, value);
	}

	bool ReadKeyValue (string line, out string key, out string value)
	{
		int nIndex = line.IndexOf('=');
		// Needs '=' after at least one character, so "=x" and lines without '=' are dropped; "Name
		// = Bob" gives key "Name" and value "Bob".
		if(nIndex > 0)
		{
			key = line.Substring(0, nIndex).Trim();
			value = line.Substring(nIndex + 1).Trim();
			return true;
		}
		key = null;
		value = null;
		return false;
	}

	public bool Contains (string key)
	{
		return dict.ContainsKey(key.ToLower());
	}
	
	public bool TryGetValue (string key, out string value)
	{
		return dict.TryGetValue(key.ToLower(), out value);
	}

	public string[] Keys {
		get {
			// Returns a copy of the keys, in lowercase.
			return dict.Keys.ToArray();
		}
	}

	public string this [string key] {
		get {
			string value;
			if(dict.TryGetValue(key.ToLower(), out value))
				return value;
			// Unlike TryGetValue, a missing key throws here.
			throw new KeyNotFoundException(key);
		}
	}
}
