/*
 * Hides obj at Start when the screen's aspect variant equals disableAspect.
 */
using UnityEngine;

public class DisableOnAspect : MonoBehaviour {

	public AdIconScreenVariant disableAspect;
	public GameObject obj;

	void Start () {
		if (asp == disableAspect)
		{
			obj.SetActive(false);
		}
	}

	private AdIconScreenVariant asp {
		get {
			float value = (float)Screen.width / Screen.height;

			// For example, 1920x1080 gives about 1.78, which is above the cutoff, so Aspect_16x9;
			// 1024x768 gives 1.33, so Aspect_4x3.
			if (value >= 1.7277778f)
				return AdIconScreenVariant.Aspect_16x9;
			else
				return AdIconScreenVariant.Aspect_4x3;
		}
	}
}
