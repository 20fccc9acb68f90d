/*
 * Keeps four numbered avatar outfits in static dictionaries, each mapping a part name to a
 * ClothesItem, plus a skin number for each outfit. SetupAvatarPartsNames must run first, because
 * AddItemToDescription turns an item's two category numbers into a part name through its table.
 * Every accessor picks the outfit with an if-chain over 1 to 4. Reads use the dictionary indexer,
 * so they throw for absent keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public	class MyAvatarDescriptions : MonoBehaviour {

	public	static	Dictionary<string, ClothesItem>	myAvtrDescr1 = new Dictionary<string, ClothesItem>();
	public	static	Dictionary<string, ClothesItem>	myAvtrDescr2 = new Dictionary<string, ClothesItem>();
	public	static	Dictionary<string, ClothesItem>	myAvtrDescr3 = new Dictionary<string, ClothesItem>();
	public	static	Dictionary<string, ClothesItem>	myAvtrDescr4 = new Dictionary<string, ClothesItem>();

	public	static	Dictionary<string, int> myAvtrSkins = new Dictionary<string, int>();

	/// <summary>
	/// Defaults to outfit 1; nothing in this class reads or changes it.
	/// </summary>
	public	static	int	myAvtrDescrCurrent = 1;

	public	static	Dictionary<string, string>	myPartsNames = new Dictionary<string, string>();



	/// <summary>
	/// Keys are the main and sub category digits joined as text, so categoryMain 3 with categorySub
	/// 2 gives "32", the shirt.
	/// </summary>
	public	static	void SetupAvatarPartsNames() {
		//Head & Face
		myPartsNames["11"] = "myAvatarHead";
		myPartsNames["12"] = "myAvatarEyes";

		//Hair
		myPartsNames["21"] = "myAvatarHairShort";
		myPartsNames["22"] = "myAvatarHairLong";
		myPartsNames["23"] = "myAvatarHairWear";

		//Tops
		myPartsNames["31"] = "myAvatarTshirt";
		myPartsNames["32"] = "myAvatarShirt";
		myPartsNames["33"] = "myAvatarPullover";
		myPartsNames["34"] = "myAvatarSweatShirt";
		myPartsNames["35"] = "myAvatarJacket";
		myPartsNames["36"] = "myAvatarDress";

		//Bottoms
		myPartsNames["41"] = "myAvatarLegsShort";
		myPartsNames["42"] = "myAvatarLegsLong";

		//Shoes
		myPartsNames["51"] = "myAvatarShoes";		
	}


	//=============================================================================

	public	static	void AddSkinToDescription(int tDescr, int tSkin) {

		// Numbers outside 1 to 4 are ignored without a log, and a repeat call for the same outfit
		// replaces the skin.
		if(tDescr == 1)	myAvtrSkins["skin1"] = tSkin;
		if(tDescr == 2)	myAvtrSkins["skin2"] = tSkin;
		if(tDescr == 3)	myAvtrSkins["skin3"] = tSkin;
		if(tDescr == 4)	myAvtrSkins["skin4"] = tSkin;
	}

	//=============================================================================

	public	static	int GetSkinFromDescription(int tDescr) {

		// Throws KeyNotFoundException if no skin was added for this outfit. The log and the 0 are
		// reached only for numbers outside 1 to 4.
		if(tDescr == 1)	return myAvtrSkins["skin1"];
		if(tDescr == 2)	return myAvtrSkins["skin2"];
		if(tDescr == 3)	return myAvtrSkins["skin3"];
		if(tDescr == 4)	return myAvtrSkins["skin4"];

		Debug.LogError("GetSkinFromDescription - item not found!");
		return 0;
	}

	//=============================================================================

	public	static	void AddItemToDescription(int tDescr, ClothesItem tCloth) {

		// Throws if the joined code is not in the table, which includes any call made before
		// SetupAvatarPartsNames runs.
		string	tmpKey = myPartsNames[	tCloth.categoryMain.ToString() +
										tCloth.categorySub.ToString()];					

		// Each part name holds one item: a second shirt replaces the first, but a T-shirt and a
		// jacket have different names and can both be kept.
		if(tDescr == 1)	myAvtrDescr1[tmpKey] = tCloth;
		if(tDescr == 2)	myAvtrDescr2[tmpKey] = tCloth;
		if(tDescr == 3)	myAvtrDescr3[tmpKey] = tCloth;
		if(tDescr == 4)	myAvtrDescr4[tmpKey] = tCloth;
	}

	//=============================================================================

	public	static	ClothesItem GetItemFromDescription(int tDescr, string tName) {

		// The error log below is reached only for outfit numbers outside 1 to 4, since a missing
		// name throws instead.
		if(tDescr == 1)	return myAvtrDescr1[tName];
		if(tDescr == 2)	return myAvtrDescr2[tName];
		if(tDescr == 3)	return myAvtrDescr3[tName];
		if(tDescr == 4)	return myAvtrDescr4[tName];

		Debug.LogError("GetItemFromDescription - item not found!");
		return null;
	}

	//=============================================================================

	public	static	string GetItemFromDescriptionAsString(int tDescr, string tName) {

		string	returnVal = string.Empty;

		// Builds main.sub.item.colour.style, so the numbers 3, 2, 15, 4 and 1 give "3.2.15.4.1".
		if(tDescr == 1)	{
			returnVal = 	myAvtrDescr1[tName].categoryMain + "." +
							myAvtrDescr1[tName].categorySub + "." +
							myAvtrDescr1[tName].itemID + "." +
							myAvtrDescr1[tName].itemColorID + "." +
							myAvtrDescr1[tName].itemStyle;
			return returnVal;
		}

		if(tDescr == 2)	{
			returnVal = 	myAvtrDescr2[tName].categoryMain + "." +
							myAvtrDescr2[tName].categorySub + "." +
							myAvtrDescr2[tName].itemID + "." +
							myAvtrDescr2[tName].itemColorID + "." +
							myAvtrDescr2[tName].itemStyle;
			return returnVal;
		}

		if(tDescr == 3)	{
			returnVal = 	myAvtrDescr3[tName].categoryMain + "." +
							myAvtrDescr3[tName].categorySub + "." +
							myAvtrDescr3[tName].itemID + "." +
							myAvtrDescr3[tName].itemColorID + "." +
							myAvtrDescr3[tName].itemStyle;
			return returnVal;
		}

		if(tDescr == 4)	{
			returnVal = 	myAvtrDescr4[tName].categoryMain + "." +
							myAvtrDescr4[tName].categorySub + "." +
							myAvtrDescr4[tName].itemID + "." +
							myAvtrDescr4[tName].itemColorID + "." +
							myAvtrDescr4[tName].itemStyle;
			return returnVal;
		}

		Debug.LogError("GetItemFromDescriptionAsString - item not found!");
		return null;
	}

	//=============================================================================

	public	static	IDictionary GetDescriptionNr(int tDescr) {

		// Numbers other than one to four give null.
		if(tDescr == 1)	return myAvtrDescr1;
		if(tDescr == 2)	return myAvtrDescr2;
		if(tDescr == 3)	return myAvtrDescr3;
		if(tDescr == 4)	return myAvtrDescr4;

		Debug.LogError("GetDescriptionNr - description not found!");
		return null;
	}

	//=============================================================================


}
