namespace Lanretor.Config
{
	// How a filter compares the player's value with the filter's value
	public enum FilterRule
	{
		EqualValue,
		HigherThanValue,
		HigherOrEqualValue,
		LowerThanValue,
		LowerOrEqualValue
	}

	public static class FilterRuleExtensions
	{
		public static FilterRule ToFilterRule (this string str)
		{
			switch (str) {
			case ">": return FilterRule.HigherThanValue;
			case ">=": return FilterRule.HigherOrEqualValue;
			case "<": return FilterRule.LowerThanValue;
			case "<=": return FilterRule.LowerOrEqualValue;
			default: return FilterRule.EqualValue;
			}
		}
	}
}
