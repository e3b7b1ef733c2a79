using UnityEngine;

namespace ParkingGame.UI
{
	/// A menu window; its object's name identifies the menu.
	public class MenuWindow : MonoBehaviour
	{
	}
}
