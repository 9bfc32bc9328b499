/*
 * Fills the new-save form and writes the save. Init copies the standard preset, fills the planet
 * and mode dropdowns and proposes a free file name. Dropdown changes and the settings panel,
 * through its onValidateSettings callback, replace or edit the working settings object, and each
 * replacement runs naming again. CreateNewFile resolves the chosen planet, stamps the display name
 * and a fresh seed, writes the file and returns to the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
	public class SaveFilesCreateNew : MonoBehaviour
	{
		public SaveFilesSelector saveFilesSelector;
		public TMP_InputField newNameInput;
		public UiDropDownAndHover dropDownPlanet;
		public UiDropDownAndHover dropDownGameMode;
		public Button settingsButton;
		public Button createButton;
		public GameSettingsUi gameSettingsUi;
		public JsonableGameState standardGameSettingPreset;
		public PlanetList planets;

		private string _fileName = string.Empty;
		private JsonableGameState _jsonableGameSettings;

		public void OnEnable()
		{
			gameSettingsUi.gameObject.SetActive(false);
			// Settings confirmed in the panel come back through DefineJsonableGameSettings.
			gameSettingsUi.onValidateSettings = DefineJsonableGameSettings;
			if(GameConfig.IsPrologue)
			{
				dropDownPlanet.gameObject.SetActive(false);
				dropDownGameMode.gameObject.SetActive(false);
				settingsButton.gameObject.SetActive(false);
				// Navigation is a struct, so it is copied, edited and assigned back; here the name
				// field and the create button point at each other, skipping the hidden controls.
				var navigation = newNameInput.navigation;
				navigation.selectOnDown = createButton;
				newNameInput.navigation = navigation;
				navigation = createButton.navigation;
				navigation.selectOnUp = newNameInput;
				createButton.navigation = navigation;
			}
			else
			{
				var dropDownGameModeSelectable = dropDownGameMode.GetComponentInChildren<Selectable>();
				// Outside the prologue the planet dropdown is still hidden, so the name field
				// links straight to the game mode dropdown.
				dropDownPlanet.gameObject.SetActive(false);
				var navigation = newNameInput.navigation;
				navigation.selectOnDown = dropDownGameModeSelectable;
				newNameInput.navigation = navigation;
				navigation = dropDownGameModeSelectable.navigation;
				navigation.selectOnUp = newNameInput;
				dropDownGameModeSelectable.navigation = navigation;
			}
		}

		public void Init()
		{
			// Instantiate gives a copy, so later edits never change the preset asset. The copy
			// must exist before the dropdowns, which read its mode, and before naming.
			_jsonableGameSettings = Instantiate(standardGameSettingPreset);
			_jsonableGameSettings.planetId = planets.GetPlanetList(false)[0].id;
			SetPlanetsDropDown();
			SetGameModeDropDown();
			SetNameOfNewSave();
			gameSettingsUi.SetPresets(_jsonableGameSettings);
		}

		public bool IsDropDownOpen()
		{
			// A dropdown counts as open when its selectable has a child count other than three.
			var isShowingGameModeDropdown = dropDownGameMode.GetSelectable() != null && dropDownGameMode.GetSelectable().transform.childCount != 3;
			var isShowingPlanetDropdown = dropDownPlanet.GetSelectable() != null && dropDownPlanet.GetSelectable().transform.childCount != 3;
			return isShowingGameModeDropdown || isShowingPlanetDropdown;
		}
		
		private void SetGameModeDropDown()
		{
			dropDownGameMode.ClearOptions();
			List<string> optionNames = new List<string>();
			List<string> optionDescription = new List<string>();
			foreach (var preset in (DataConfig.GameSettingMode[])Enum.GetValues(typeof(DataConfig.GameSettingMode)))
			{					
				optionNames.Add(Readable.GetModeLabel(preset));
				optionDescription.Add(Readable.GetModeDescription(preset));
			}
			dropDownGameMode.AddOptions(optionNames, optionDescription);
			dropDownGameMode.SelectOption((int)_jsonableGameSettings.gameMode);
			// Removing the handler before adding it keeps a single subscription, since this runs
			// from Init and again on every settings callback.
			dropDownGameMode.onChangeSelection -= OnChangeSelectionGameMode;
			dropDownGameMode.onChangeSelection += OnChangeSelectionGameMode;
		}

		private void SetPlanetsDropDown()
		{
			dropDownPlanet.ClearOptions();
			List<string> optionNames = new List<string>();
			List<string> optionDescription = new List<string>();
			foreach (PlanetData availablePlanet in planets.GetPlanetList(false))
			{
				optionNames.Add(Readable.GetPlanetLabel(availablePlanet));
				optionDescription.Add(Readable.GetPlanetDescription(availablePlanet));
			}
			dropDownPlanet.AddOptions(optionNames, optionDescription);
			dropDownPlanet.SelectOption(0);
			dropDownPlanet.onChangeSelection -= OnChangeSelectionPlanet;
			dropDownPlanet.onChangeSelection += OnChangeSelectionPlanet;
		}

		private void SetNameOfNewSave()
		{
			var filePaths = Directory.GetFiles(Application.persistentDataPath, "*.json");
			var foundIndex = 1;
			// Tries the mode name plus an index for up to 199 passes. For example, with Standard-1
			// already saved, the first pass bumps the index to 2 and the second finds Standard-2
			// free and stops. If every pass clashes, the last name tried is kept.
			for (int j = 1; j < 200; j++)
			{
				var saveName = (_jsonableGameSettings == null ? DataConfig.GameSettingMode.Standard.ToString() : _jsonableGameSettings.GetGameMode().ToString()) + "-" + foundIndex;
				var notFound = false;
				foreach (var filePath in filePaths)
				{
					var serversFileName = saveFilesSelector.GetNameOfSave(filePath);
					if (serversFileName == saveName)
					{
						foundIndex++;
						notFound = true;
						break;
					}
				}
				_fileName = saveName;
				if (!notFound)
				{
					break;
				}
			}
			// A name the player typed is kept; only an empty field receives the proposed name.
			if (string.IsNullOrEmpty(newNameInput.text))
			{
				newNameInput.text = _fileName;
			}
		}

		public void CreateNewFile()
		{
			// Falls back to the first planet when no planet id matches.
			PlanetData planet = planets.GetPlanetList(false)[0];
			foreach (PlanetData availablePlanet in planets.GetPlanetList(false))
			{
				if (string.CompareOrdinal(_jsonableGameSettings.planetId, availablePlanet.id) == 0)
				{
					planet = availablePlanet;
					break;
				}
			}
			
			Managers.GetManager<StaticDataHandler>().LoadStaticData();
			_jsonableGameSettings.saveDisplayName = newNameInput.text;
			_jsonableGameSettings.RandomizeWorldSeed();
			JSONExport.CreateNewSaveFile(_fileName, _jsonableGameSettings, planet);
			saveFilesSelector.ReturnToList();
		}

		public void OnShowGameSettings()
		{
			gameSettingsUi.ShowGameSettingsUi(true, gameObject, "");
		}

		private void OnChangeSelectionGameMode(int index)
		{
			if (_jsonableGameSettings != null)
			{
				// A name that still starts with the old mode name is cleared, so the naming step
				// below proposes one for the new mode.
				if (newNameInput.text.StartsWith(_jsonableGameSettings.GetGameMode().ToString()))
				{
					newNameInput.text = string.Empty;
				}
			}
			// The mode dropdown lists every enum value, so any index past the available settings
			// loads the first preset and opens the settings panel.
			if (index >= gameSettingsUi.GetAllAvailableGameSettings().Count)
			{
				_jsonableGameSettings = gameSettingsUi.GetAllAvailableGameSettings()[0];
				SetNameOfNewSave();
				gameSettingsUi.SetPresets(_jsonableGameSettings);
				gameSettingsUi.ShowGameSettingsUi(true, gameObject, "");
			}
			else
			{
				_jsonableGameSettings = gameSettingsUi.GetAllAvailableGameSettings()[index];
				SetNameOfNewSave();
				gameSettingsUi.SetPresets(_jsonableGameSettings);
			}
		}

		private void OnChangeSelectionPlanet(int index)
		{
			var planetItem = planets.GetPlanetList(false)[index];
			_jsonableGameSettings.planetId = planetItem.id;
			// The start location becomes the planet's first spawn position, or empty when it has
			// none.
			_jsonableGameSettings.gameStartLocation = planetItem.spawnPositions.Length != 0 ? planetItem.spawnPositions[0].id : string.Empty;
			gameSettingsUi.SetPresets(_jsonableGameSettings);
		}

		public void DefineJsonableGameSettings(JsonableGameState _jsonableGameSettings)
		{
			// The parameter shadows the field, hence the this prefix.
			this._jsonableGameSettings = _jsonableGameSettings;
			SetNameOfNewSave();
			SetGameModeDropDown();
		}
	}
}
