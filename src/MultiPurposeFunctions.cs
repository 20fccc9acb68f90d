/// <summary>
/// Helpers shared by several scripts.
/// </summary>
public class MultiPurposeFunctions {

	/// <summary>
	/// Splits an item string "main.sub.item.colour.style", such as "3.1.7.2.0", into its five
	/// numbers in that order.
	/// </summary>
	public static int[] SplitClothesArrayString(string tString) {
		string[] tParts = tString.Split('.');
		int[] tValues = new int[tParts.Length];
		for (int i = 0; i < tParts.Length; i++) {
			tValues[i] = int.Parse(tParts[i]);
		}
		return tValues;
	}
}
