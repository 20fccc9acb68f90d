/*
 * Groups the public Text, Image and GameObject references that make up one shop item button,
 * including two separate price tags, each with its own text and icon, and a buy button; it defines
 * no methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine.EventSystems;

public class ShopPanelButtonCategory : UnityEngine.MonoBehaviour {

    public Text btnLabelMain;
    public Text btnItemCode;
    public Image btnThumbnailMain;
    public GameObject panelOutline;
    public GameObject panelPriceTag;
    public Text priceText;
    public Image priceIcon;
    public GameObject panelPriceTagTop;
    public Text priceTextTop;
    public Image priceIconTop;
    public GameObject buttonBuy;
}
