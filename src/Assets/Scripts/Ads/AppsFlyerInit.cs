/*
 * A component holding one public AppsFlyer key string and no behaviour.
 */
using UnityEngine;

public class AppsFlyerInit : MonoBehaviour
{
	public string appsFlyerKey;
}
