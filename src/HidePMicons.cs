/*
 * Watches menu openings. When one of the listed currency menus opens, it hides advert icons for a
 * placement chosen by the current menu's name: EndGameMenu, Garage, or the levels placement for
 * anything else.
 */
using UnityEngine;
using ParkingGame.Settings;
using ParkingGame.UI;
using System.Collections.Generic;

public class HidePMicons : MonoBehaviour {

	/// <summary>
	/// Matched exactly against the opened MenuWindow's name; the five names are distinct, so at
	/// most one entry matches per event.
	/// </summary>
	List<string> disableIconInMenus = new List<string>() {"EndScreenCurrencyEnoughMenu", "EndScreenCurrencyNotEnoughMenu", "CongratulationsCurrencyPurchase", "CommonCurrencyEnoughMenu", "CommonCurrencyNotEnoughMenu"};

	void OnDestroy () {
		if (MenuManager.Instance != null)
			MenuManager.Instance.MenuOpen -= MenuManager_Instance_MenuOpen;
	}

	void Start () {
		MenuManager.Instance.MenuOpen += MenuManager_Instance_MenuOpen;
	}



	void MenuManager_Instance_MenuOpen (MenuWindow obj)
	{
		Debug.Log("&&&&&&&&&&&&  " + obj.name);
		// With no current menu, nothing is hidden, even if a listed menu opened.
		if (MenuManager.Instance.CurrentMenu != null) {
			Debug.Log("MenuManager.Instance.CurrentMenu.name: " + MenuManager.Instance.CurrentMenu.name);
			foreach(var v in disableIconInMenus) {
				if (obj.name == v) {

					if (MenuManager.Instance.CurrentMenu.name == "EndGameMenu") {
						Advertising.AdvertIconManager.Instance.HideIcons(Advertising.IconPlacementVariant.GameSceneEndGameMenu, 0f);
					} else if (MenuManager.Instance.CurrentMenu.name == "Garage") {
						Advertising.AdvertIconManager.Instance.HideIcons(Advertising.IconPlacementVariant.MenuSceneGarageMenu, 0f);
					} else {
						// Any current menu other than EndGameMenu or Garage falls through to the
						// CommonSceneLevelsMenu placement.
						Advertising.AdvertIconManager.Instance.HideIcons(Advertising.IconPlacementVariant.CommonSceneLevelsMenu, 0f);
					}
				}
			}
		}
	}
}
