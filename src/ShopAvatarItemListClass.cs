/*
 * Keeps one static list of ShopClothesItem entries that all callers share, so anything added
 * through AddClothItemToList stays visible until ClearClothItemList empties it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopAvatarItemListClass : MonoBehaviour {	
	
	public static List<ShopClothesItem> shopAvatarClothesList = new List<ShopClothesItem>();
	
	public static void ClearClothItemList() {
		shopAvatarClothesList.Clear();
	}
	
	public static void AddClothItemToList(ShopClothesItem tCloth) {
		shopAvatarClothesList.Add(tCloth);
	}
}
