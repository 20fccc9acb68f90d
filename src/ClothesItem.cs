/*
 * Plain data holder for one worn clothing item: its category pair, item, colour and style numbers,
 * copied unchanged from the constructor arguments.
 */
using UnityEngine;

public	class ClothesItem {
	public	int categoryMain;
	public	int categorySub;
	public	int	itemID;
	public	int	itemColorID;
	public	int	itemStyle;

	public	ClothesItem(	int tmpCategoryMain,
							int tmpCategorySub,
							int tmpItemID,
							int tmpItemColorID,
							int tmpItemStyle) {

		categoryMain = tmpCategoryMain;
		categorySub = tmpCategorySub;
		itemID = tmpItemID;
		itemColorID = tmpItemColorID;
		itemStyle = tmpItemStyle;
	}
}
