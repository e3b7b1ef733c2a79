using System;
using UnityEngine;

namespace ParkingGame.UI
{
	/// Opens menu windows over one another and tells listeners which window opens.
	public class MenuManager : MonoBehaviour
	{
		public static MenuManager Instance;

		public event Action<MenuWindow> MenuOpen;

		public MenuWindow CurrentMenu { get; private set; }

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		/// Listeners hear of the window while CurrentMenu is still the menu below it.
		public void OpenMenu(MenuWindow menu)
		{
			menu.gameObject.SetActive(true);
			if (MenuOpen != null)
				MenuOpen(menu);
			CurrentMenu = menu;
		}
	}
}
