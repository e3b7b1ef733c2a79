/*
 * Tests for menu switching and text labels. They check that MenuManager.OpenMenu raises MenuOpen
 * before changing CurrentMenu, and that HidePMicons hides the advert placement of the menu under
 * each currency menu. They also check that Label applies case, number formats and a scale that
 * fits its box.
 */
using System.Globalization;
using Advertising;
using ParkingGame.UI;
using UnityEngine;
using Xunit;

public class MenuTests : HostTest
{
	/// <summary>
	/// The window starts inactive, so the first test can show that OpenMenu is what activates it.
	/// </summary>
	static MenuWindow Window(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<MenuWindow>();
	}

	[Fact]
	public void OpenMenu_RaisesMenuOpenOverTheMenuBelow_ThenMakesItCurrent()
	{
		var manager = new GameObject("MenuManager").AddComponent<MenuManager>();
		var below = Window("EndGameMenu");
		var top = Window("Shop");
		manager.OpenMenu(below);
		MenuWindow heard = null, currentThen = null;
		// The handler is added after the first open, so it hears only the second one, and it
		// records CurrentMenu at that moment to show that the menu below is still current.
		manager.MenuOpen += w => { heard = w; currentThen = manager.CurrentMenu; };
		manager.OpenMenu(top);
		Assert.Same(top, heard);
		Assert.Same(below, currentThen);
		Assert.Same(top, manager.CurrentMenu);
		Assert.True(top.gameObject.activeSelf);
	}

	[Fact]
	public void HidePMicons_HidesThePlacementOfTheMenuBelowACurrencyMenu()
	{
		var hidden = AdvertIconManager.Instance.HiddenPlacements;
		hidden.Clear();
		var manager = new GameObject("MenuManager").AddComponent<MenuManager>();
		new GameObject("Icons").AddComponent<HidePMicons>();
		Host.Frame();
		// Each currency menu here follows a non-currency menu, so the expected hidden placements
		// belong to EndGameMenu, Garage and LevelsMenu, in that order.
		foreach (var name in new[] { "EndGameMenu", "EndScreenCurrencyEnoughMenu", "Garage", "CommonCurrencyNotEnoughMenu", "LevelsMenu", "CongratulationsCurrencyPurchase" })
			manager.OpenMenu(Window(name));
		Assert.Equal(new[] { IconPlacementVariant.GameSceneEndGameMenu, IconPlacementVariant.MenuSceneGarageMenu, IconPlacementVariant.CommonSceneLevelsMenu }, hidden);
	}

	[Fact]
	public void Label_ShowsTextInModeAndFormat_AndShrinksToFitFromItsFirstScale()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var go = new GameObject("Label");
		go.SetActive(false);
		var font = go.AddComponent<exSpriteFont>();
		var label = go.AddComponent<Label>();
		label.textDisplayMode = TextDisplayMode.Uppercase;
		label.scaleToArea = true; // 20x10 box; the font is one unit a character
		go.SetActive(true);

		label.Text = "abc";
		Assert.Equal("ABC", font.text);
		Assert.Equal(Vector2.one, font.scale);
		// 40 characters at one unit each need 40 units in a 20-unit box, so the scale becomes 0.5.
		// Four characters fit again at scale 1, so the shrink starts from the first scale, not
		// from the current one.
		label.Text = new string('a', 40);
		Assert.Equal(new Vector2(0.5f, 0.5f), font.scale);
		label.Text = "abcd";
		Assert.Equal(Vector2.one, font.scale);
		label.textFormat = Label.TextFormat.Time;
		label.Text = "83.456";
		Assert.Equal("1:23.45", font.text);
	}

	[Fact]
	public void FormatText_FormatsEachKind_AndReturnsUnparsableTextUnchanged()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// 83.456 s is 1 minute and 23.456 s, shown as 23.45, so the seconds are cut off rather
		// than rounded. The currency kinds likewise drop .89 without rounding up to 568.
		Assert.Equal("1:23.45", Label.FormatText("83.456", Label.TextFormat.Time));
		Assert.Equal("42", Label.FormatText("042", Label.TextFormat.Int));
		Assert.Equal("3.14", Label.FormatText("3.14159", Label.TextFormat.Float));
		Assert.Equal("1,234,567", Label.FormatText("1234567.89", Label.TextFormat.Currency2));
		Assert.Equal("1,234,567", Label.FormatText("1234567.89", Label.TextFormat.Currency));
		Assert.Equal("abc", Label.FormatText("abc", Label.TextFormat.Float));
	}
}
