// Stand-in for the ad-icon service (Advertising SDK): HideIcons only records the hidden placements.
using System.Collections.Generic;

public enum AdIconScreenVariant
{
	Aspect_16x9,
	Aspect_4x3
}

namespace Advertising
{
	public enum IconPlacementVariant
	{
		GameSceneEndGameMenu,
		MenuSceneGarageMenu,
		CommonSceneLevelsMenu
	}

	public class AdvertIconManager
	{
		private static AdvertIconManager instance;
		public static AdvertIconManager Instance
		{
			get { return instance ?? (instance = new AdvertIconManager()); }
		}

		/// Placements hidden so far, in call order; a host clears it between runs.
		public readonly List<IconPlacementVariant> HiddenPlacements = new List<IconPlacementVariant>();

		public void HideIcons(IconPlacementVariant placement, float delay)
		{
			HiddenPlacements.Add(placement);
		}
	}
}
