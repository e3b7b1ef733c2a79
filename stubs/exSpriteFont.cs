// Stand-in for exSpriteFont, the ex2D sprite-font component: Commit sizes the object's Renderer
// bounds to the text (one unit per character, one unit high), times scale and the object's localScale.
using UnityEngine;

public class exSpriteFont : MonoBehaviour
{
	public string text = "";
	public Vector2 scale = Vector2.one;

	public void Commit()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null)
			r = gameObject.AddComponent<Renderer>();
		Vector3 s = transform.localScale;
		int length = string.IsNullOrEmpty(text) ? 0 : text.Length;
		float height = length == 0 ? 0f : scale.y * s.y;
		r.bounds = new Bounds(transform.position, new Vector3(length * scale.x * s.x, height, 0f));
	}
}
