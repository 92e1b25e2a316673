/*
 * Parses a text asset of key=value lines into a lookup the first time a string is requested, then
 * returns strings by key. A missing key comes back wrapped in percent signs.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;


namespace Assets.CommonB
{

	public class Lang : MonoBehaviour
	{
		public TextAsset textAsset;
		
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		
		bool inited;
		
		void Init()
		{
			if(!inited)
			{
				if(textAsset)
				{
					StringReader stringReader = new StringReader(textAsset.text);
					string line;
					while((line = stringReader.ReadLine()) != null)
					{
						int nIndex = line.IndexOf('=');
						string key, value;
						if(nIndex == -1)
						{
							// A line without '=' maps to itself, so "Play" yields key and value
							// "Play".
							key = value = line;
						}
						else
						{
							key = line.Substring(0, nIndex);
							value = line.Substring(nIndex + 1, line.Length - nIndex - 1);
						}
						key = key.Trim();
						if(string.IsNullOrEmpty(key)) continue;
						// The first occurrence of a key wins; later duplicates are skipped instead
						// of making Add throw.
						if(dictionary.ContainsKey(key)) continue;
						value = value.Trim();
						if(value.Contains(@"\n"))
						{
							// Turns the two characters backslash and n into a real line break.
							value = value.Replace(@"\n", "\n");
						}
						dictionary.Add(key, value);
					}
				}
				// Set even when textAsset is unassigned, so every lookup then returns the
				// placeholder.
				inited = true;
			}
		}

		public string Get(string key)
		{
			Init();
			
			string value;
			if(dictionary.TryGetValue(key, out value)) return value;
			
			// A missing key "title" returns "%title%".
			return "%" + key + "%";
		}
	}
}
