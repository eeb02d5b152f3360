using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Linq;

namespace Serialization
{
	/// <summary>
	/// Handles serializing and deserialziing complex .NET objects to/from JSON
	/// </summary>
	public static class Serializer
	{
		#region Constants
		const string INDENT_STRING = "    ";
		const int INDENT_SIZE = 4;
		#endregion

		#region Deserialization
		/// <summary>
		/// Deserialize the specified JSON and optionally reuse an existing object.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="json">Json.</param>
		/// <param name="proto">Proto.</param>
		public static object Deserialize( Type type, string json, object proto = null )
		{
			object jsonObj = MiniJSON.Json.Deserialize( json );
			return Deserialize( type, jsonObj, proto );
		}

		/// <summary>
		/// Deserialize the specified decoded JSON obj and optionally reuse an existing object.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="jsonObj">Json decoded obj.</param>
		/// <param name="proto">Proto.</param>
		public static object Deserialize( Type type, object jsonObj, object proto = null )
		{
			// Essentially null JSON (custom 'nothing')
			if( jsonObj == null )
			{
				// JSON null becomes the default for value types (0, false, zeroed struct) and null
				// for reference types.
				if( type.IsValueType ) return Activator.CreateInstance( type );
				else
				{
					return null;
				}
			}

			// Handle enumeration values
			else if( type.IsEnum )
			{
				// A non-string enum value falls back to the enum's zero value.
				if( ( jsonObj is string ) == false )
					return Activator.CreateInstance( type );

				// Loop through and try to match the enum value by sting name
				int[] enumValues = (int[])Enum.GetValues( type );
				string enumValueStr = jsonObj as string;
				for( int enumIdx = 0; enumIdx < enumValues.Length; enumIdx ++ )
				{
					string ithEnumValueStr = Enum.GetName( type, enumValues[ enumIdx ] );
					if( ( enumValueStr == ithEnumValueStr ) )
						return Enum.ToObject( type, enumValues[ enumIdx ] );
				}

				// An unmatched name returns a boxed int, not an enum value, so a caller casting to
				// the enum type gets an int instead.
				return enumValues[ 0 ];
			}

			// Handle primitive types (char, sbyte, byte, short, ushort, int, uint, long, ulong, float, double) 
			else if( type.IsPrimitive )
			{
				// The parser yields long for whole numbers and double for fractions: float and
				// double take both, int and long whole numbers only. A mismatch, or a primitive not
				// listed here, leaves this branch and gets the default at the end.
				if( type == typeof (int) )
				{
					if( jsonObj is long )
					{
						// Throws OverflowException when the number does not fit in 32 bits, for
						// example 3000000000.
						return Convert.ToInt32( jsonObj );
					}
				}

				else if( type == typeof (long) )
				{
					if( jsonObj is long )
					{
						return (long)( jsonObj );
					}
				}

				else if( type == typeof (bool) )
				{
					if( jsonObj is bool )
					{
						return (bool)( jsonObj );
					}
				}

				else if( type == typeof (float) )
				{
					if( jsonObj is double || jsonObj is long )
					{
						// Narrowing loses precision, for example 0.1 becomes 0.100000001490116.
						return Convert.ToSingle( jsonObj );
					}
				}

				else if( type == typeof (double) )
				{
					if( jsonObj is double || jsonObj is long )
						return Convert.ToDouble( jsonObj );
				}
			}

			// Handle string types
			else if( type == typeof (string) )
			{
				if( jsonObj.GetType() == typeof (string) )
				{
					return jsonObj.ToString();
				}
			}

			// Handle array types
			else if( type.IsArray )
			{
				if( ( jsonObj is IList ) == false )
					return null;

				IList jsonObjList = jsonObj as IList;
				Type objType = type.GetElementType();
				Array retVal = Array.CreateInstance( objType, jsonObjList.Count );
				for( int i = 0; i < jsonObjList.Count; i ++ )
				{
					retVal.SetValue( Deserialize( objType, jsonObjList[ i ], null ), i );
				}

				return retVal;
			}

			// Handle IList ([]) types
			else if( typeof (IList).IsAssignableFrom( type ) )
			{
				if( ( jsonObj is IList ) == false )
					return null;

				// A plain IList gets the parsed list back as-is, with no element conversion.
				if( type == typeof(IList) )
				{
					return jsonObj;
				}

				IList jsonObjList = jsonObj as IList;
				// Assumes a generic list with one type argument; a non-generic IList other than
				// IList itself throws here.
				Type objType = type.GetGenericArguments()[ 0 ];
				IList retVal = Activator.CreateInstance( type ) as IList;
				for( int i = 0; i < jsonObjList.Count; i ++ )
				{
					retVal.Add( Deserialize( objType, jsonObjList[ i ], null ) );
				}

				return retVal;
			}

			// Handle IDictionary ({}) types
			else if( typeof (IDictionary).IsAssignableFrom( type ) )
			{
				if( ( jsonObj is IDictionary ) == false )
					return null;

				if( type == typeof(IDictionary) )
				{
					return jsonObj;
				}

				Type objType = type.GetGenericArguments()[ 1 ];
				Type keyType = type.GetGenericArguments()[ 0 ];
				// Keys that are not enum, primitive or string make the whole dictionary null.
				if( ( keyType.IsEnum || keyType.IsPrimitive || keyType == typeof (string) ) == false )
				{
					return null;
				}

				IDictionary jsonObjDict = jsonObj as IDictionary;
				IDictionary retVal = Activator.CreateInstance( type ) as IDictionary;

				// Loop through and convert each entry in hte dictionary
				foreach( object key in jsonObjDict.Keys )
				{
					// JSON keys are always strings: a primitive key is read from the JSON text inside
					// it, as the writer below puts it there ("7" for 7).
					retVal.Add( Deserialize( keyType, keyType.IsPrimitive ? MiniJSON.Json.Deserialize( (string)key ) : key ), Deserialize( type.GetGenericArguments()[ 1 ], jsonObjDict[ key ] ) );
				}

				return retVal;
			}

			// Handle dynamic (object) type
			else if( type == typeof (object) )
			{
				// Return JSON object (no deserialization required)
				return jsonObj;
			}

			// Handle general objects
			else if( jsonObj is IDictionary )
			{
				// Get fields of my object
				FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
				// When proto is given, its fields are overwritten in place and fields missing from
				// the JSON keep their current values.
				object retVal;
				if( proto != null )
				{
					retVal = proto;
				}
				else
				{
					retVal = Activator.CreateInstance( type );
				}

				// Get JSON object data
				IDictionary jsonDict = jsonObj as IDictionary;

				// Loop through my object's members and handle recursively as needed
				for( int fieldId = 0; fieldId < fields.Length; fieldId ++ )
				{
					// A backing field is looked up by the name the writer below gives it.
					string fieldName = fields[ fieldId ].Name.Replace( "<", string.Empty ).Replace( ">", string.Empty );
					// Does the JSON object contain a member with the same name as mine?
					if( jsonDict.Contains( fieldName ) )
					{
						// Yes, so restore this object
						object value;
						// A non-null current value is handed down as proto, so nested objects are
						// updated rather than rebuilt.
						object protoValue = fields[ fieldId ].GetValue( retVal );

						if( protoValue != null )
						{
							value = Deserialize( fields[ fieldId ].FieldType, jsonDict[ fieldName ], protoValue );
						}
						else
						{
							value = Deserialize( fields[ fieldId ].FieldType, jsonDict[ fieldName ] );
						}
						
						fields[ fieldId ].SetValue( retVal, value );
					}
                }

				// Return reconstructed object
				return retVal;
			}

            // Nothing matched the JSON data - fall back to the default value for the type.
            if ( type.IsValueType ) {
                return Activator.CreateInstance( type );
            } else {
                return null;
            }
    	  }
		#endregion

		#region Serialization
		/// <summary>
		/// Serialize the specified object into a JSON string
		/// </summary>
		/// <param name="obj">Object.</param>
		public static string Serialize( object obj )
		{
			// JSON null for null objects
			if( obj == null )
				return "null";

			Type type = obj.GetType();

			// Handle primitive types (char, sbyte, byte, short, ushort, int, uint, long, ulong, float, double) 
			if( type.IsPrimitive )
			{
				// A char is written as a one-character string. Other primitives are written in the
				// invariant culture (a point before decimals) and lower-cased so booleans print as
				// true/false.
				if( type == typeof (char) )
					return Serialize( obj.ToString() );
				else
					return Convert.ToString( obj, System.Globalization.CultureInfo.InvariantCulture ).ToLower();
			}

			// Handle string and enumeration types
			else if( ( obj is string ) || ( type.IsEnum == true ) )
			{
				// Quotes, backslashes and control characters are escaped. Enums are written by
				// name, which the enum reader above matches.
				StringBuilder retVal = new StringBuilder( "\"" );
				foreach( char c in obj.ToString() )
				{
					if( c == '"' || c == '\\' )
						retVal.Append( '\\' ).Append( c );
					else if( c < ' ' )
						retVal.Append( "\\u" ).Append( ( (int)c ).ToString( "x4" ) );
					else
						retVal.Append( c );
				}
				return retVal.Append( "\"" ).ToString();
			}

			// Handle IList-inherited (array) types
			else if( obj is IList )
			{
				// Cast to IList so we can handle it correctly
				IList jsonObjList = obj as IList;

				// Create a string builder for the output data and begin appending
				StringBuilder retVal = new StringBuilder();
				retVal.Append( "[" );

				// Loop through all values in the list
				bool firstPassCompleted = false;
				foreach( object val in jsonObjList )
				{
					if( firstPassCompleted == false )
					{
						firstPassCompleted = true;
					}
					else
					{
						retVal.Append( ", " );
					}

					retVal.Append( Serialize( val ) );
				}
				retVal.Append( "]" );

				return retVal.ToString();
			}
			// Handle IDictionary-inherited (dictionary) types
			else if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof (Dictionary<,>) )
			{
				Type keyType = type.GetGenericArguments()[ 0 ];

				// Enforce that the dictionary keys are primitive, enum or string
				if( !( keyType.IsEnum || keyType.IsPrimitive || keyType == typeof (string) ) )
				{
					// Written as null, which the reader above also gives for such a dictionary.
					return "null";
				}

				StringBuilder retVal = new StringBuilder();
				retVal.Append( "{" );

				IDictionary jsonObjDict = obj as IDictionary;
				bool firstPassCompleted = false;
				foreach( object key in jsonObjDict.Keys )
				{
					if( firstPassCompleted == false )
					{
						firstPassCompleted = true;
					}
					else
					{
						retVal.Append( ", " );
					}

					// JSON keys are strings: a primitive key is written as its JSON text in quotes.
					retVal.Append( Serialize( key.GetType().IsPrimitive ? Serialize( key ) : key ) + ": " + Serialize( jsonObjDict[ key ] ) );
				}
				retVal.Append( "}" );
				return retVal.ToString();
			}

			// Handle general object types
			else
			{
                
                // Create output container
				StringBuilder retVal = new StringBuilder();
				retVal.Append( "{" );

				// Reflect over our object
				FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );

				// Loop over all fields in the object
				bool firstPassCompleted = false;

				for( int fieldId = 0; fieldId < fields.Length; fieldId ++ )
				{

					if( firstPassCompleted == false )
					{
						firstPassCompleted = true;
					}
					else
					{
						retVal.Append( ", " );
					}

					// Append the member's name and then recursively handle the member,
					// cleaning up the name of a backing field first.
					string retFieldName = fields[ fieldId ].Name;

					// An auto-property backing field named "<Name>k__BackingField" becomes
					// "Namek__BackingField" here, the name the reader above looks it up by.
					if( retFieldName.Contains("<") )
					{
						retFieldName = retFieldName.Replace("<",string.Empty);
						retFieldName = retFieldName.Replace(">",string.Empty);
					}

					retVal.Append( "\"" + retFieldName + "\": " + Serialize( fields[ fieldId ].GetValue( obj ) ) );
				}

				// Finish building object output
				retVal.Append( "}" );

				// Output finished
				return retVal.ToString();
			}
		}
		#endregion


        public static string FormatJson(string json) {
			var indent = 0;
			var quoteCount = 0;
			// Commas inside strings are detected by quote parity, but braces are not. An escaped
			// quote also flips the parity. The let clauses run in order for every character, so
			// indent changes on each brace before later characters are read.
			var result =
				from ch in json
				let quotes = (ch == '"') ? quoteCount++ : quoteCount
				let lineBreak = ch == ',' && quotes % 2 == 0 ? ch + Environment.NewLine + string.Concat(Enumerable.Repeat(INDENT_STRING, indent)) : null
				let openChar = ch == '{' || ch == '[' ? ch + Environment.NewLine + string.Concat(Enumerable.Repeat(INDENT_STRING, ++indent)) : ch.ToString()
				let closeChar = ch == '}' || ch == ']' ? Environment.NewLine + string.Concat(Enumerable.Repeat(INDENT_STRING, --indent)) + ch : ch.ToString()
				select lineBreak == null
					? openChar.Length > 1 ? openChar : closeChar
					: lineBreak;

			return string.Concat(result);
		}

		/// <summary>
		/// Changes are recorded as position, line change, spaces before and spaces after, then
		/// replayed in order. Example: "{" at depth 0 gives a newline and then 4 spaces after it.
		/// </summary>
		public static string FormatJson2(string str)
		{
            var indent = 0;
            
            // Set aside empty {} and [] so they are not expanded; they are restored at the end.
            str = (str ?? string.Empty).Replace("{}","\\{\\}").Replace("[]","\\[\\]");

            // Find the navigation characters outside of quotes and escaped characters.
            var changes = new List<int[]>();
            bool isQuoteActive = false;
            bool isSpecialChar = false;

            for (int i = 0, ln = str.Length; i < ln; i++)
            {
                char c = str[i];
                if (!isSpecialChar && !isQuoteActive)
                {
                    if (c == '[' || c == '{'  )             { changes.Add(new[] { i, 1,  0, INDENT_SIZE*++indent }); }
                    else if (c == ',')                      { changes.Add(new[] { i, 1,  0, INDENT_SIZE*indent }); }
                    else if (c == ']' || c == '}' )         { changes.Add(new[] { i,-1,  INDENT_SIZE*--indent, 0 }); }
                    else if (c == ':')                      { changes.Add(new[] { i, 0,  1, 1 });     }
                }

                isQuoteActive = c == '"' ? !isQuoteActive : isQuoteActive;
                // A double backslash cancels itself, so only an odd backslash escapes the next
                // character.
                isSpecialChar = c == '\\' ? !isSpecialChar : false; // Always skip whatever character comes next if this one was a special character.
            }
            // Apply changes in order into a new string
            if (changes.Count > 0)
            {
                StringBuilder newStr = new StringBuilder(str.Length * 2);
                int lastIdx = 0;
                foreach (var change in changes)
                {
                    int i = change[0];
                    int spacesBefore = change[2];
                    int indentAmount = change[3];
                    bool negLineChange = change[1] == -1;
                    bool posLineChange = change[1] == 1;

                    // Copies the text between the previous recorded character and this one
                    // unchanged.
                    newStr.Append(str.Substring(lastIdx, i - lastIdx));

                    if (negLineChange)
                    {
                        newStr.AppendLine();
                    }
                    if (spacesBefore > 0)
                    {
                        newStr.Append(new string(' ', spacesBefore));
                    }

                    newStr.Append(str[i]);

                    if (posLineChange)
                    {
                        newStr.AppendLine();
                    }
                    if (indentAmount > 0)
                    {
                        newStr.Append(new string(' ', indentAmount));
                    }

                    lastIdx = i + 1;
                }
                str = newStr.ToString();
            }
			// A "{}" or "[]" inside a string value is also turned back, because the placeholders
			// were set without regard to quotes.
			return str.Replace("\\{\\}","{}").Replace("\\[\\]","[]");
		}
	}
}
