using System.Collections.Generic;

public static class ComparerExtension
{
	/// <summary>
	/// Orders by first, and by second where first finds a tie.
	/// </summary>
	public static IComparer<T> Then<T>(this IComparer<T> first, IComparer<T> second)
	{
		return Comparer<T>.Create((a, b) =>
		{
			int result = first.Compare(a, b);
			return result != 0 ? result : second.Compare(a, b);
		});
	}
}
