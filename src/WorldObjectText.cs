/*
 * Shows the text held by a sibling TextProxy in a TextMeshPro field, falling back to textWhenNull
 * when the text is null or empty, and refreshes it on the proxy's OnTextUpdate. Reading and
 * writing go through the proxy, so the displayed label follows only through that event.
 */
using TMPro;
using UnityEngine;
using Unity.Netcode;

namespace SpaceCraft
{
	public class WorldObjectText : MonoBehaviour
	{

		public TextMeshProUGUI textContainer;

		public string textWhenNull = "...";

		private TextProxy _proxy;

	
		private void Start()
		{
			_proxy = GetComponent<TextProxy>();
			_proxy.OnTextUpdate += (text) =>
			{
				textContainer.text = string.IsNullOrEmpty(text) ? textWhenNull : text;
			};
			textContainer.text = string.IsNullOrEmpty(_proxy.GetText()) ? textWhenNull : _proxy.GetText();
		}

		public string GetText()
		{
			return _proxy.GetText();
		}

		public bool GetTextIsSet()
		{
			return (!string.IsNullOrEmpty(_proxy.GetText()));
		}

		public void SetText(string text)
		{
			_proxy.SetText(text);
		}
	}
}
