/*
 * Splits a string at each occurrence of a multi-character delimiter, walking forward with IndexOf
 * from just past the previous match.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Com.SelteTro.Loaded8s.Tools
{
	public static class StringExtensions 
	{
		
		public static List<string> Split (this string self, string delimiter)
		{
			var list = new List<string>();
			var i = 0;
			while (i < self.Length && i > -1)
			{
				var index = self.IndexOf(delimiter, i);
				if (index > -1) {
					list.Add(self.Substring(i, index - i));
				} else {
					list.Add(self.Substring(i));
					break;
				}
				// On empty input the loop never runs, giving an empty list, and "a,b," yields only
				// "a" and "b".
				i = index + delimiter.Length;
			}
			return list;
		}	
	}
}
