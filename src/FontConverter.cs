/*
 * Only on processors whose name starts with "Apple M", it replaces the font of each child text,
 * inactive ones included, that matches a brokenFont entry with that entry's replacingFont. The
 * first matching entry wins. It runs in both Awake and Start.
 */
using UnityEngine;
using TMPro;

public class FontConverter : MonoBehaviour {
	public FontFallback[] fontFallbacks;

	public void Awake () {
		ConvertFonts ();
	}
	public void Start () {
		ConvertFonts ();
	}

	public void ConvertFonts () {
		if (SystemInfo.processorType.StartsWith ("Apple M")) {
			TextMeshProUGUI[] childrenText = GetComponentsInChildren<TextMeshProUGUI>(true);
			print ("Found " + childrenText.Length + " in " + transform.name);
			for (int i = 0; i < childrenText.Length; i++) {
				TextMeshProUGUI tempText = childrenText[i];
				for (int j = 0; j < fontFallbacks.Length; j++) {
					if (tempText.font == fontFallbacks[j].brokenFont) {
						tempText.font = fontFallbacks[j].replacingFont;
						break;
					}
				}
			}
		}
	}
}
