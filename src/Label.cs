/*
 * Sets text on a sibling exSpriteFont after applying a display mode and a format, and can shrink
 * the font so its rendered bounds fit limitBoxSize. Awake records the starting scale, which each
 * SetText restores before measuring, so fitting never compounds across calls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Label : MonoBehaviour
{
  public enum TextFormat
  {
    Default,
    Time,
    Currency,
    Int,
    Float,
    Currency2
  }
  public exSpriteFont spriteFont;
  public TextDisplayMode textDisplayMode;
  public TextFormat textFormat;
  public Vector2 limitBoxSize = new Vector2(20f, 10f);
  public bool scaleToArea;
  private Vector2 startScale;

  public string Text
  {
    get { return spriteFont.text; }
    set { SetText(value); }
  }

  public exSpriteFont SpriteFont
  {
    get
    {
      if (spriteFont == null) spriteFont = GetComponent<exSpriteFont>();
      return spriteFont;
    }
  }

  protected virtual void Awake()
  {
    spriteFont = GetComponent<exSpriteFont>();
    startScale = SpriteFont.scale;
  }

  protected virtual void SetText(string text)
  {
    SpriteFont.text = FormatText(TextUtils.ApplyDisplayMode(text, textDisplayMode), textFormat);

    if (scaleToArea)
    {
      // Falls back to the current scale when Awake has not yet recorded one.
      if (startScale == Vector2.zero)
        startScale = SpriteFont.scale;
      SpriteFont.scale = startScale;
      SpriteFont.Commit();

      // Commit must run first so the renderer bounds reflect the new text. Example: limit 20x10,
      // bounds 40x5 and local scale 1 give min(0.5, 2) = 0.5.
      Bounds realBound = SpriteFont.GetComponent<Renderer>().bounds;
      float rate = Mathf.Min(limitBoxSize.x / realBound.size.x * transform.localScale.x,
            limitBoxSize.y / realBound.size.y * transform.localScale.y);
      // Only shrinks; text that already fits keeps its start scale.
      if (rate < 1)
      {
        SpriteFont.scale = SpriteFont.scale * rate;
        SpriteFont.Commit();
      }
    }
  }

  public static string FormatText(string text, TextFormat format)
  {
    switch (format)
    {
      case TextFormat.Time:
        float time;
        if (float.TryParse(text, out time))
          return TextUtils.TimeFormater(time);
        // Unparsable input falls through and is returned unchanged.
        break;
      case TextFormat.Currency:
        return TextUtils.CurrencyFormater(text);
      case TextFormat.Currency2:
        return TextUtils.CurrencyFormater2(text);
      case TextFormat.Int:
        int i;
        if (int.TryParse(text, out i))
          return i.ToString();
        break;
      case TextFormat.Float:
        float f;
        if (float.TryParse(text, out f))
          return f.ToString("F2");
        break;
    }
    return text;
  }
}
