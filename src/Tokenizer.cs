using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Splits a text into typed tokens. At each position the rules are tried in the order they were
/// added and the first one that matches there makes the token; text that no rule matches (such as
/// spaces and line breaks) is skipped.
/// </summary>
public class Tokenizer<T> {

	public class Rule {
		public readonly T type;
		public readonly Regex regex;

		public Rule (string pattern, T type) {
			this.type = type;
			// \G anchors the match at the position it is asked for.
			regex = new Regex(@"\G(?:" + pattern + ")");
		}
	}

	public class Token {
		public T type;
		public string value;

		public Token (T type, string value) {
			this.type = type;
			this.value = value;
		}
	}

	List<Rule> rules = new List<Rule>();
	string text = string.Empty;
	int position;

	/// <summary>
	/// The token found by the last NextToken that returned true.
	/// </summary>
	public Token currentToken { get; private set; }

	public void AddRule (Rule rule) {
		rules.Add(rule);
	}

	/// <summary>
	/// Starts reading the text from its beginning.
	/// </summary>
	public void Load (string text) {
		this.text = text ?? string.Empty;
		position = 0;
		currentToken = null;
	}

	/// <summary>
	/// Moves to the next token; false at the end of the text.
	/// </summary>
	public bool NextToken () {
		while (position < text.Length) {
			foreach (Rule rule in rules) {
				Match match = rule.regex.Match(text, position);
				// Empty matches would not move on, so they do not count.
				if (match.Success && match.Length > 0) {
					currentToken = new Token(rule.type, match.Value);
					position += match.Length;
					return true;
				}
			}
			position++;
		}
		return false;
	}
}
