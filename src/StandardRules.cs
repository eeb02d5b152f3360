//Ref: https://msdn.microsoft.com/en-IN/library/aa332064(v=vs.90).aspx

public static class StandardRules {
	//	Single point Decimal Representation
	public static string FloatRule = @"[-+]?[0-9]*\.?[0-9]*[eE]?[-+]?[0-9]+";
	// Any Character (including "\n" new-line character (works don't ask why))
	public static string AnythingRule = @"[.\s\S]*?";
	// Any Character, but only one line
	public static string SingleLineAnything = ".*?";
}
