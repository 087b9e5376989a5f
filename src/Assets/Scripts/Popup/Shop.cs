/*
 * Shop popup that fills its five store packages with localized prices and titles from
 * InAppPurchaser on Awake. It also rearranges the layout when no-ads is already owned.
 * CompletedPurchase grants the content for a package id, and ShowAds offers diamonds for a
 * rewarded video.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class Shop : PopupUI {
	public static Shop instance;
	public Text title;
	private string[] originalPrice;
	void Awake() {
		instance = this;
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SHOP, true);
		transform.Find("Window/Package0/Title").GetComponent<Text>().text = "+"+RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st);
		if(Configuration.instance.isNoAds == true) {
			UpdateNoAds();
		}
		AnalyticHelper.IAP_Impression();

		originalPrice = new string[5];
		// Packages 1 to 5 map to originalPrice indexes 0 to 4. The prefab price is saved before a
		// store price overwrites it; a missing product keeps the prefab text.
		for(int i=1;i<6;i++) {
			Text priceText = transform.Find("Window/Package"+i+"/Icon").GetChild(0).GetComponent<Text>();
			originalPrice[i-1] = priceText.text;
			
			Product product = InAppPurchaser.instance.GetProduct(i);
			if(product!=null) {
				priceText.text = product.metadata.localizedPriceString;
				// Removes everything from the first "(" to the last ")", so "100 Gems (Pack)"
				// becomes "100 Gems ".
				string title = System.Text.RegularExpressions.Regex.Replace(product.metadata.localizedTitle, @"\((.*)\)", string.Empty);
				transform.Find("Window/Package"+i+"/Title").GetComponent<Text>().text = title;
				if(RemoteCfg.GetBool(RemoteCfg.Key.Enable_SaleOffIAP) == true && i == 5) {
					Transform label = transform.Find("Window/Package"+i+"/Label");
					if(label!=null) {
						label.gameObject.SetActive(true);
						label.GetChild(0).GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("LIMITED_SALE");
					}
				}
			}
		}
	}

	private void UpdateNoAds() {
		GameObject package1 = transform.Find("Window/Package1").gameObject;
		GameObject package2 = transform.Find("Window/Package2").gameObject;
		GameObject package3 = transform.Find("Window/Package3").gameObject;
		GameObject noadspackage = transform.Find("Window/Package4").gameObject;
		// The three gem packages move into the hidden no-ads slot, 100 units apart. With the slot
		// at y -50, they land at -50, -150 and -250.
		package1.transform.localPosition = noadspackage.transform.localPosition;
		package2.transform.localPosition = noadspackage.transform.localPosition+Vector3.down*100;
		package3.transform.localPosition = noadspackage.transform.localPosition+Vector3.down*200;
		noadspackage.SetActive(false);
	}

	public void SetNeedMore(int x) {
		title.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_DIAMONDS").Replace("{0}", x.ToString());
	}

	public void ShowAds() {
		SoundManager.instance.PlayGameButton();
		AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND, null, true);
	}

	public void PurchasePackage(int id) {
		SoundManager.instance.PlayGameButton();
		InAppPurchaser.instance.BuyProduct(id);
	}

	public void CompletedPurchase(int id) {
		AnalyticHelper.IAP_Click(InAppPurchaser.instance.GetProductID(id));
		if(id == 5) {
			TopBar.instance.UpdateDiamond(4000, Income_Type.IAP);
			Configuration.instance.AddNoAds();
			UpdateNoAds();
		}
		else if(id == 4) {
			Configuration.instance.AddNoAds();
			UpdateNoAds();
		}
		else {
			// The amount comes from the package label: "+500" gives 500. A label that is not a
			// number once "+" is removed makes int.Parse throw.
			int gem = int.Parse(transform.Find("Window/Package"+id+"/Text").GetComponent<Text>().text.Replace("+", string.Empty));
			TopBar.instance.UpdateDiamond(gem, Income_Type.IAP);
		}
		Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_SUCCESS"));
	}
}
