/*
 * Drives one entry in the save list. SetData fills its labels and remembers the file name, the
 * selector and the terraformation value, and the buttons route loading, settings and deletion back
 * to that selector. Deleting takes two steps, with a swap to a confirm panel first. Hovering the
 * entry or selecting its load button previews that save's terraformation on the menu planet and
 * plays the hover sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
	public class SaveFileDisplayer : MonoBehaviour
	{
		public TextMeshProUGUI nameText;
		public TextMeshProUGUI informationsText;
		public TextMeshProUGUI gameModeText;
		public GameObject defaultContainer;
		public GameObject confirmDeleteContainer;
		public GameObject deleteIcon;
		public GameObject deleteCancelButton;
		public GameObject loadButton;

		private SaveFilesSelector _saveFilesSelector;
		private string _saveFileName;
		private bool _isCorrupted;
		private float _terraformationValue;

		public void Start()
		{
			ShowOriginalContent();
			EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnHovered);
			gameObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent(new Vector3(0.02f, 0.02f, 0.02f)); 
			EventsHelpers.AddTriggerEvent(loadButton, EventTriggerType.Select, OnHovered);
		}

		public void SetData(string fileName, string name, WorldUnit terraformationUnit, SaveFilesSelector saveFilesSelector, bool isCorrupted, string gameMode)
		{
			// With a null unit, the stored value and the information text both keep their previous
			// contents.
			if(terraformationUnit != null)
			{
				_terraformationValue = terraformationUnit.GetValue();
			}

			_saveFileName = fileName;
			nameText.text = name;

			if(terraformationUnit != null)
			{
				informationsText.text = terraformationUnit.GetValueString();
			}

			gameModeText.text = gameMode;

			_saveFilesSelector = saveFilesSelector;
			_isCorrupted = isCorrupted;
			// The error text replaces any terraformation text set above.
			if (_isCorrupted)
				informationsText.text = Localization.GetLocalizedString("Menu_Save_Error");
		}

		public void SelectSaveFile()
		{
			if (_isCorrupted)
			{
				// A corrupted entry opens the configured corrupted-file URL instead of loading.
				Application.OpenURL(GameConfig.CorruptedFileUrl);
				return;
			}
			_saveFilesSelector.SelectedSaveFile(_saveFileName);
		}

		public void TryToDeleteSaveFile()
		{
			defaultContainer.SetActive(false);
			confirmDeleteContainer.SetActive(true);
			deleteIcon.SetActive(false);
			if (GamepadConfig.Instance.GetIsUsingController())
			{
				deleteCancelButton.GetComponent<Selectable>().Select();
			}
			// Registers the cancel button for gamepad start input; CancelDelete pops this entry
			// again.
			GamepadConfig.Instance.AddCurrentStartOnInputChange(deleteCancelButton.GetComponent<Selectable>(), (context) => CancelDelete());
		}

		public void CancelDelete()
		{
			GamepadConfig.Instance.PopCurrentStartOnInputChange();
			ShowOriginalContent();
			if (GamepadConfig.Instance.GetIsUsingController())
			{
				loadButton.GetComponent<Selectable>().Select();
			}
		}

		public void ConfirmDelete()
		{
			ShowOriginalContent();
			_saveFilesSelector.DestroySave(_saveFileName);
		}

		private void ShowOriginalContent()
		{
			defaultContainer.SetActive(true);
			confirmDeleteContainer.SetActive(false);
			deleteIcon.SetActive(true);
		}

		public void OnClickSettings()
		{
			// Settings clicks are ignored while the delete confirmation is showing.
			if (!confirmDeleteContainer.activeSelf)
			{
				_saveFilesSelector.ShowSettingsForFile(_saveFileName);
			}
		}

		private void OnHovered(EventTriggerCallbackData eventTriggerCallbackData)
		{
			// The planet preview is looked up on each hover; with no preview present, only the
			// sound plays.
			var planetChanger = FindFirstObjectByType<IntroChangePlanet>();
			if (planetChanger != null)
			{
				planetChanger.SetColors(_terraformationValue);
			}
			Managers.GetManager<IntroGameFeedback>().PlayIntroButtonHover();
		}
	}
}
