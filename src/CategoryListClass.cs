/*
 * Holds static tables of avatar editor category names, each mapped to a bool flag, split into one
 * main list and one sub-list per main category. CreateLists fills them once per process, guarded
 * by a static flag. ReturnCatList maps a numeric category id to its table, with unknown ids
 * falling back to the main list.
 */
using System.Collections.Generic;

public class CategoryListClass
{

	/// <summary>
	/// Static, so the guard covers every caller; a second CreateLists call would otherwise throw on
	/// duplicate keys.
	/// </summary>
	static bool areDefinitionsAlreadySetUp = false;
	public static Dictionary<string,bool> myCategoriesMain = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesHead = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesHair = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesTorso = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesLegs = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesShoes = new Dictionary<string, bool>();
	public static Dictionary<string,bool> myCategoriesGadgets = new Dictionary<string, bool>();
	/// <summary>
	/// Nothing here adds entries to myCategoriesShoes or myCategoriesGadgets, so they stay empty
	/// unless other code fills them.
	/// </summary>
	public static void CreateLists ()
	{
		if (!CategoryListClass.areDefinitionsAlreadySetUp) {
			CategoryListClass.myCategoriesMain.Add ("HEAD", true);
			CategoryListClass.myCategoriesMain.Add ("HAIR", true);
			CategoryListClass.myCategoriesMain.Add ("TORSO", true);
			CategoryListClass.myCategoriesMain.Add ("LEGS", true);
			CategoryListClass.myCategoriesMain.Add ("SHOES", false);
			CategoryListClass.myCategoriesMain.Add ("GADGETS", false);
			CategoryListClass.myCategoriesHead.Add ("Faces", false);
			CategoryListClass.myCategoriesHead.Add ("Eyes", false);
			CategoryListClass.myCategoriesHair.Add ("Short Hair", false);
			CategoryListClass.myCategoriesHair.Add ("Long Hair", false);
			CategoryListClass.myCategoriesHair.Add ("Headwear", false);
			CategoryListClass.myCategoriesTorso.Add ("T-Shirts", false);
			CategoryListClass.myCategoriesTorso.Add ("Shirts", false);
			CategoryListClass.myCategoriesTorso.Add ("Pullovers", false);
			CategoryListClass.myCategoriesTorso.Add ("Sweatshirts", false);
			CategoryListClass.myCategoriesTorso.Add ("Jackets", false);
			CategoryListClass.myCategoriesTorso.Add ("Dresses", false);
			CategoryListClass.myCategoriesLegs.Add ("Short", false);
			CategoryListClass.myCategoriesLegs.Add ("Long", false);
		}
		CategoryListClass.areDefinitionsAlreadySetUp = true;
	}

	/// <summary>
	/// Ids 0 to 6 follow the order main, head, hair, torso, legs, shoes, gadgets; for example 3
	/// gives the six torso entries.
	/// </summary>
	public static Dictionary<string,bool> ReturnCatList (int tmpCategoryID)
	{
		if (tmpCategoryID == 0) {
			return CategoryListClass.myCategoriesMain;
		}
		if (tmpCategoryID == 1) {
			return CategoryListClass.myCategoriesHead;
		}
		if (tmpCategoryID == 2) {
			return CategoryListClass.myCategoriesHair;
		}
		if (tmpCategoryID == 3) {
			return CategoryListClass.myCategoriesTorso;
		}
		if (tmpCategoryID == 4) {
			return CategoryListClass.myCategoriesLegs;
		}
		if (tmpCategoryID == 5) {
			return CategoryListClass.myCategoriesShoes;
		}
		if (tmpCategoryID == 6) {
			return CategoryListClass.myCategoriesGadgets;
		}
		// Any other id, such as 7 or -1, returns the main list rather than null.
		return CategoryListClass.myCategoriesMain;
	}
}
