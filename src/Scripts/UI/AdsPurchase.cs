/*
 * Ad purchase popup that records itself and its analytics location; its button only plays a click.
 */
using UnityEngine;

public class AdsPurchase : PopupUI
{
  public static AdsPurchase instance;

  void Awake()
  {
    instance = this;
    AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ADS_PURCHASE, true);
  }

  public void PurchaseButton()
  {
    SoundManager.instance.PlayGameButton();
  }
}
