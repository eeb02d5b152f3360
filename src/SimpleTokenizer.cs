using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class SimpleTokenizer  {

	public static string[] Tokenize (string rule, string stream, RegexOptions options = RegexOptions.None) {
		//We have to surround the rule with () so we use groups to compare with.
		var regex = new Regex(@"("+rule+")", options);
		MatchCollection matchesc = regex.Matches(stream);
		
		List<string> strings = new List<string>();
		
		for (int i = 0; i < matchesc.Count; i++) {
			// Empty matches are dropped. Lazy patterns such as ".*?" match empty at every
			// position, so ".*?" on "ab" gives an empty array.
			if (!string.IsNullOrEmpty(matchesc[i].Groups[1].Value)) {
				// We need all the information in the first group //
				// (.+)() //
				strings.Add(matchesc[i].Value);
			}
		}
		return strings.ToArray();
	}

	/// <summary>
	/// Matches the same way as above. The converter runs once per kept match, in order, and its
	/// exceptions propagate.
	/// </summary>
	public static T[] Tokenize <T> (string rule, string stream, Converter<string, T> converter, RegexOptions options = RegexOptions.None) {
		List<T> tokens = new List<T>();
		
		//We have to surround the rule with () so we use groups to compare with.
		var regex = new Regex(@"("+rule+")", options);
		MatchCollection matchesc = regex.Matches(stream);
		
		for (int i = 0; i < matchesc.Count; i++) {
			if (!string.IsNullOrEmpty(matchesc[i].Groups[1].Value)) {
				// We need all the information in the first group //
				// (.+)() //
				tokens.Add(converter(matchesc[i].Value));
			}
		}

		return tokens.ToArray();
	}

}
