public static class MathUtils
{
	/// <summary>
	/// 1st, 2nd, 3rd, 4th; 11th, 12th and 13th, but 21st, 22nd and 23rd.
	/// </summary>
	public static string IntToOrdinalString(int number)
	{
		if (number % 100 >= 11 && number % 100 <= 13)
		{
			return number + "th";
		}
		switch (number % 10)
		{
			case 1:
				return number + "st";
			case 2:
				return number + "nd";
			case 3:
				return number + "rd";
			default:
				return number + "th";
		}
	}
}
