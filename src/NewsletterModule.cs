/*
 * Sends the typed email to the configured newsletter address as one GET request and switches to
 * the after-submit view. The request is started but never awaited, so the view changes whether or
 * not it succeeds; with a gamepad in use, the default control is selected again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace SpaceCraft
{
	public class NewsletterModule : MonoBehaviour
	{
		private string _urlNewsletter => GameConfig.newsletterUrl;
		private string _urlNewsletterSource = "&source=PlanetCrafterInGame";
		
		public TMP_InputField emailInput;
		public GameObject toShowAfterSubmit;
		public GameObject toHideAfterSubmit;
		
		private void Start()
		{
			toShowAfterSubmit.SetActive(false);
			toHideAfterSubmit.SetActive(true);
		}

		public void OnSubmitNewsletter()
		{
			UnityWebRequest.Get(_urlNewsletter + UnityWebRequest.EscapeURL(emailInput.text ?? string.Empty) + _urlNewsletterSource).SendWebRequest();
			toShowAfterSubmit.SetActive(true);
			toHideAfterSubmit.SetActive(false);
			if (GamepadConfig.Instance.GetIsUsingController())
			{
				GamepadConfig.Instance.SelectCurrentDefault();
			}
		}
	}
}
