/*
 * Replaces legacy UI Text, LocalizedText and InputField components under this object with
 * TextMeshPro equivalents. It carries over the text, font size, colour and alignment, plus a font
 * asset mapped from the old font's name. convertDisabled decides whether inactive children are
 * included. Convert removes this component when done, while ConvertInputFields leaves it in place;
 * GetTMPFont and UpdateTextAlignmentOption are the shared mapping steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextToTMPConverter : MonoBehaviour
{
	public bool convertDisabled;
	public void Convert()
	{
		MonoBehaviour.print("Convert");
		// convertDisabled is passed as includeInactive.
		Text[] texts = base.GetComponentsInChildren<Text>(this.convertDisabled);
		MonoBehaviour.print("Converting " + texts.Length + " text components");
		foreach (Text text in texts)
		{
			Transform transform = text.transform;
			RectTransform component = text.transform.GetComponent<RectTransform>();
			Vector2 sizeDelta = component.sizeDelta;
			string textValue = text.text;
			int fontSize = text.fontSize;
			Color color = text.color;
			string name = text.font.name;
			TextAnchor alignment = text.alignment;
			// Values are read first because the component is gone after DestroyImmediate. It must
			// go at once, since a GameObject holds only one Graphic, so TextMeshProUGUI could not
			// be added beside Text.
			UnityEngine.Object.DestroyImmediate(text);
			TextMeshProUGUI textMeshProUGUI = transform.gameObject.AddComponent<TextMeshProUGUI>();
			textMeshProUGUI.text = textValue;
			textMeshProUGUI.fontSize = (float)fontSize;
			textMeshProUGUI.color = color;
			// The new text ignores raycasts, overflows and doesn't wrap, whatever the old Text
			// did.
			textMeshProUGUI.raycastTarget = false;
			textMeshProUGUI.overflowMode = TextOverflowModes.Overflow;
			textMeshProUGUI.enableWordWrapping = false;
			TextToTMPConverter.UpdateTextAlignmentOption(textMeshProUGUI, alignment);
			TMP_FontAsset font;
			if (this.GetTMPFont(name, out font))
			{
				textMeshProUGUI.font = font;
			}
			// The sizeDelta saved before the swap is restored so the rect keeps its old size.
			component.sizeDelta = sizeDelta;
		}
		LocalizedText[] localizedTexts = base.GetComponentsInChildren<LocalizedText>(this.convertDisabled);
		MonoBehaviour.print("Converting " + localizedTexts.Length + " localizedText components");
		for (int j = 0; j < localizedTexts.Length; j++)
		{
			LocalizedText localizedText = localizedTexts[j];
			Transform localizedTextTransform = localizedText.transform;
			string key = localizedText.key;
			// Only the key is carried over to LocalizedTextMeshPro.
			UnityEngine.Object.DestroyImmediate(localizedText);
			LocalizedTextMeshPro localizedTextMeshPro = localizedTextTransform.gameObject.AddComponent<LocalizedTextMeshPro>();
			localizedTextMeshPro.key = key;
		}
		// The converter removes itself, so Convert can run only once per component.
		UnityEngine.Object.DestroyImmediate(this);
	}
	public void ConvertInputFields()
	{
		foreach (InputField inputField in base.GetComponentsInChildren<InputField>(this.convertDisabled))
		{
			string name = inputField.textComponent.font.name;
			int fontSize = inputField.textComponent.fontSize;
			TextAnchor alignment = inputField.textComponent.alignment;
			Color color = inputField.textComponent.color;
			Text oldTextComponent = inputField.textComponent;
			GameObject textObject = oldTextComponent.gameObject;
			GameObject fieldObject = inputField.gameObject;
			// Both the field and its Text are destroyed before TMP_InputField and TextMeshProUGUI
			// are added to the same objects; the old text object is reused for the new
			// textComponent.
			UnityEngine.Object.DestroyImmediate(inputField);
			UnityEngine.Object.DestroyImmediate(oldTextComponent);
			TMP_InputField tmp_InputField = fieldObject.AddComponent<TMP_InputField>();
			tmp_InputField.textComponent = textObject.AddComponent<TextMeshProUGUI>();
			TMP_FontAsset font;
			if (this.GetTMPFont(name, out font))
			{
				tmp_InputField.textComponent.font = font;
			}
			tmp_InputField.textComponent.fontSize = (float)fontSize;
			TextToTMPConverter.UpdateTextAlignmentOption(tmp_InputField.textComponent as TextMeshProUGUI, alignment);
			tmp_InputField.textComponent.color = color;
		}
	}
	public bool GetTMPFont(string fontName, out TMP_FontAsset tmpFont)
	{
		// Matching is case-insensitive. All three OpenSans bold weights map to the one OpenSans
		// Bold asset, and "courier" maps to Cousine.
		string lowerName = fontName.ToLower();
		if (!(lowerName == "opensans bold") && !(lowerName == "opensans semibold") && !(lowerName == "opensans extrabold"))
		{
			if (lowerName == "opensans regular")
			{
				tmpFont = Resources.Load<TMP_FontAsset>("Fonts/OpenSans Regular SDF");
			}
			else if (lowerName == "bebasneue bold")
			{
				tmpFont = Resources.Load<TMP_FontAsset>("Fonts/BebasNeue Bold SDF");
			}
			else if (lowerName == "bebasneue regular")
			{
				tmpFont = Resources.Load<TMP_FontAsset>("Fonts/BebasNeue Regular SDF");
			}
			else if (lowerName == "courier" || lowerName == "cousine-regular")
			{
				tmpFont = Resources.Load<TMP_FontAsset>("Fonts/Cousine-Regular SDF");
			}
			else
			{
				// Unknown names return false with null, and callers then keep TMP's default font.
				MonoBehaviour.print("couldn't find TMP font " + fontName);
				tmpFont = null;
				return false;
			}
		}
		else
		{
			tmpFont = Resources.Load<TMP_FontAsset>("Fonts/OpenSans Bold SDF");
		}
		return true;
	}
	private static void UpdateTextAlignmentOption(TextMeshProUGUI targetComponent, TextAnchor anchor)
	{
		// Each of the nine TextAnchor values maps to the TMP option at the same corner or edge,
		// with the middle row using Midline; any other value leaves the alignment unchanged.
		switch (anchor)
		{
		case TextAnchor.UpperLeft:
			targetComponent.alignment = TextAlignmentOptions.TopLeft;
			return;
		case TextAnchor.UpperCenter:
			targetComponent.alignment = TextAlignmentOptions.Top;
			return;
		case TextAnchor.UpperRight:
			targetComponent.alignment = TextAlignmentOptions.TopRight;
			return;
		case TextAnchor.MiddleLeft:
			targetComponent.alignment = TextAlignmentOptions.MidlineLeft;
			return;
		case TextAnchor.MiddleCenter:
			targetComponent.alignment = TextAlignmentOptions.Midline;
			return;
		case TextAnchor.MiddleRight:
			targetComponent.alignment = TextAlignmentOptions.MidlineRight;
			return;
		case TextAnchor.LowerLeft:
			targetComponent.alignment = TextAlignmentOptions.BottomLeft;
			return;
		case TextAnchor.LowerCenter:
			targetComponent.alignment = TextAlignmentOptions.Bottom;
			return;
		case TextAnchor.LowerRight:
			targetComponent.alignment = TextAlignmentOptions.BottomRight;
			return;
		default:
			return;
		}
	}
}
