/*
 * Keeps one static list of ClothesItem entries that all callers share, emptied and filled through
 * two static methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyClothesListClass : MonoBehaviour {	
	
	public static List<ClothesItem> myClothesList = new List<ClothesItem>();
	
	public static void ClearClothItemList() {
		myClothesList.Clear();
	}
	
	public static void AddClothItemToList(ClothesItem tCloth) {
		myClothesList.Add(tCloth);
	}
}
