/*
 * Shows any network disconnect reason as a localized error line when the menu starts, and clears
 * it ten seconds later.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
	public class ConnectionErrorDisplayer : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text _text;

		private void Start()
		{
			if (_text != null && !string.IsNullOrEmpty(NetworkManager.Singleton.DisconnectReason))
			{
				// The disconnect reason string itself is used as a localization key.
				_text.text = $"{Localization.GetLocalizedString("MENU_Network_Error")}: {Localization.GetLocalizedString(NetworkManager.Singleton.DisconnectReason)}";
				Invoke("HideText", 10f);
			}
		}

		private void HideText()
		{
			_text.text = string.Empty;
		}
	}
}
