/*
 * Data holder for a clothing item offered in the shop: the same five identifying numbers as
 * ClothesItem plus two prices, all copied unchanged from the constructor.
 */
using UnityEngine;

public	class ShopClothesItem {
	public	int categoryMain;
	public	int categorySub;
	public	int	itemID;
	public	int	itemColorID;
	public	int	itemStyle;
	public	int	priceCDT;
	public	int	pricePTS;

	public	ShopClothesItem(int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID, int tmpItemStyle, int tmpPriceCDT, int tmpPricePTS) {
		categoryMain = tmpCategoryMain;
		categorySub = tmpCategorySub;
		itemID = tmpItemID;
		itemColorID = tmpItemColorID;
		itemStyle = tmpItemStyle;
		priceCDT = tmpPriceCDT;
		pricePTS = tmpPricePTS;
	}
}
