/*
 * Holds references to the city screen's UI pieces, set in the Unity inspector. They cover currency
 * and online-count texts, the main buttons and panels, and a room selector with five room buttons
 * and five count texts. There is also a restaurant count shown through a TextMesh, and an in-app
 * purchase panel with five tiers. Each tier has a buy button, a block button, a price text and a
 * label text. The class holds no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class MngrCityUI : MonoBehaviour {
	public	bool blockMapColliders;

	public	Text guiCoinsValueText;
	public	Text guiCashValueText;
	public	Text guiUsersOnlineValueText;
	public	Button guiButtonCoins;
	public	Button guiButtonCash;
	public	Button guiButtonShop;
	public	Button guiButtonIAP;
	public	Button guiButtonMyAvatar;
	public	Text guiButtonTextMyAvatar;
	public	Button guiButtonMyHome;
	public	Text guiButtonTextMyHome;
	public	Button guiButtonMyFriends;
	public	Text guiButtonTextMyFriends;
	public	GameObject guiPanelMainButtons;
	public	GameObject guiPanelRoomSelector;
	public	GameObject guiPanelIAP;
	public	GameObject guiPanelMessenger;

	public	Button guiButtonMessengerClose;

	public	Text guiPanelRoomName;

	public	Button guiButtonCloseRoomSelector;
	public	Button guiButtonRoom1;
	public	Button guiButtonRoom2;
	public	Button guiButtonRoom3;
	public	Button guiButtonRoom4;
	public	Button guiButtonRoom5;
	public	Text guiPanelRoom1_uCountText;
	public	Text guiPanelRoom2_uCountText;
	public	Text guiPanelRoom3_uCountText;
	public	Text guiPanelRoom4_uCountText;
	public	Text guiPanelRoom5_uCountText;

	public	GameObject guiUCount_Restaurant;
	public	TextMesh guiUCount_RestaurantText;

	/// <summary>
	/// The purchase panel has two sub-panels, one for the buy buttons and one for a message with an
	/// OK button.
	/// </summary>
	public	GameObject uiIAP_subPanelButtons;
	public	GameObject uiIAP_subPanelMessage;
	public	Button uiIAP_btnClose;
	public	Button uiIAP_btnMessageOK;
	public	Button uiIAP_btnBuy_Tier1;
	public	Button uiIAP_btnBuy_Tier2;
	public	Button uiIAP_btnBuy_Tier3;
	public	Button uiIAP_btnBuy_Tier4;
	public	Button uiIAP_btnBuy_Tier5;
	public	Button uiIAP_blockBuy_Tier1;
	public	Button uiIAP_blockBuy_Tier2;
	public	Button uiIAP_blockBuy_Tier3;
	public	Button uiIAP_blockBuy_Tier4;
	public	Button uiIAP_blockBuy_Tier5;
	public	Text uiIAP_HeaderText;
	public	Text uiIAP_DisclaimerText;
	public	Text uiIAP_HeaderMessage;
	public	Text uiIAP_MessageText;
	public	Text uiIAP_PriceText_tier1;
	public	Text uiIAP_PriceText_tier2;
	public	Text uiIAP_PriceText_tier3;
	public	Text uiIAP_PriceText_tier4;
	public	Text uiIAP_PriceText_tier5;
	public	Text uiIAP_btnBuy_Tier1text;
	public	Text uiIAP_btnBuy_Tier2text;
	public	Text uiIAP_btnBuy_Tier3text;
	public	Text uiIAP_btnBuy_Tier4text;
	public	Text uiIAP_btnBuy_Tier5text;
}
