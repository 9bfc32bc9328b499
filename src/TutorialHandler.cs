/*
 * Runs the opening tutorial checklist. StartTutorial fills a UI grid with one entry per step and,
 * once the local player has started, launches a loop that every half second looks at the player's
 * backpack, the player's equipment and the objects built in the world. Each satisfied step has its
 * entry destroyed through Validate, which plays a tick sound once the first few seconds have
 * passed. Steps are kept in a dictionary keyed by "Create" or "Equip" plus the group id, and
 * higher-tier variants of a group clear the base group's entry. The whole object destroys itself
 * when the grid empties or the blue-sky stage is passed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SpaceCraft
{
    public class TutorialHandler : MonoBehaviour
    {
        /// <summary>
        /// Base groups supply the step keys, icons and names; the t2 to t4 and T2 fields are only
        /// checked, and they validate the base group's step.
        /// </summary>
        public GroupData backPackGroup;
        public GroupData backPackGroupt2;
        public GroupData backPackGroupt3;
        public GroupData backPackGroupt4;
        public GroupData podGroup;
        public GroupData doorGroup;
        public GroupData oxygenTankGroup;
        public GroupData oxygenTankGroupt2;
        public GroupData oxygenTankGroupt3;
        public GroupData oxygenTankGroupt4;
        public GroupData buildChipGroup;
        public GroupData windTurbineGroup;
        public GroupData solarPanelGroup;
        public GroupData drillGroup;
        public GroupData drillGroupT2;
        public GroupData heaterGroup;
        public GroupData heaterGroupT2;
        public GroupData screenTerraformation;
        public GroupData screenUnlockables;
        public GroupData screenTerraStage;
        public GroupData vegetubeGroup;
        public GroupData vegetubeGroupT2;

        public GameObject informationDisplayerGameObject;
        public GameObject grid;

        /// <summary>
        /// Maps a step key such as "Create" plus a group id to its grid entry; the loop indexes it
        /// directly, so every key it reads must have been added by StartTutorial.
        /// </summary>
        private Dictionary<string, GameObject> informationsGameObjects = new Dictionary<string, GameObject>();

        /// <summary>
        /// Refreshed at the top of each loop pass; the two Check methods iterate these, so they
        /// must be set before either is called.
        /// </summary>
        private ReadOnlyCollection<WorldObject> playerInventoryWorldObjects;
        private ReadOnlyCollection<WorldObject> playerEquipmentWorldObjects;

        /// <summary>
        /// Passed to HasConstructedPanel to decide the door step, which is checked by panel rather
        /// than by group.
        /// </summary>
        private int panelDoorId = 4;

        private float startTutoTime;
        private float checkInterval = 0.5f;
        // Cause when we launch the game it takes some time for items to be sucked into the inventory
        // OxygenSystem/HeatSystem/etc... - FX trigger the sound...
        private float dontPlaySoundUntilTimeHasPassed = 5f;

        public Sprite spriteForText;

        public TerraformStage blueSkyTerraStage;

        public TextMeshProUGUI textFirstStep;
        /// <summary>
        /// Snapshot of textFirstStep taken after setup and after every pass; a difference means the
        /// text changed, and the checklist is then rebuilt.
        /// </summary>
        private string lastKnowFirstStepsText;
        public void StartTutorial()
        {
            // Validate compares against this to hold back the tick sound; with startTutoTime at 10
            // and the 5 second delay, sounds play only after 15.
            startTutoTime = Time.time;
            // Calls GameObjects.DestroyAllChildren on the grid before adding entries, so a rebuild
            // from CheckConditions starts from an empty grid.
            GameObjects.DestroyAllChildren(grid, false);
            // Trailer version - Simple tuto
            if (GameConfig.IsTrailerBuild)
            {
                // In trailer builds the tutorial object is switched off and the first-step text is
                // emptied, and no checking loop is started.
                gameObject.SetActive(false);
                textFirstStep.text = "";
                return;
            }
            // Kept hidden while entries are added; the loop turns it back on after its first pass
            // has applied the five-entry limit.
            grid.SetActive(false);
            // Displayed in the tutorial - these statements are placed higher to only translate once to save on performance.
            string buildstring = Localization.GetLocalizedString("Tutorial_craft");
            string equipString = Localization.GetLocalizedString("Tutorial_equip");
            string reachstring = Localization.GetLocalizedString("Tutorial_construct");



            // The order of these calls is the order of the grid's children, which decides which
            // five steps are shown first.
            AddTutorialGroup("Create" + backPackGroup.id, backPackGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(backPackGroup.id)));
            AddTutorialGroup("Equip" + backPackGroup.id, backPackGroup, equipString + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(backPackGroup.id)));

            AddTutorialGroup("Create" + oxygenTankGroup.id, oxygenTankGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(oxygenTankGroup.id)));
            AddTutorialGroup("Equip" + oxygenTankGroup.id, oxygenTankGroup, equipString + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(oxygenTankGroup.id)));

            AddTutorialGroup("Create" + buildChipGroup.id, buildChipGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(buildChipGroup.id)));
            AddTutorialGroup("Equip" + buildChipGroup.id, buildChipGroup, equipString + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(buildChipGroup.id)));


            AddTutorialGroup("Create" + podGroup.id, podGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(podGroup.id)));
            AddTutorialGroup("Create" + doorGroup.id, doorGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(doorGroup.id)));
            AddTutorialGroup("Create" + drillGroup.id, drillGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(drillGroup.id)));
            AddTutorialGroup("Create" + windTurbineGroup.id, windTurbineGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(windTurbineGroup.id)));
            AddTutorialGroup("Create" + screenTerraformation.id, screenTerraformation, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(screenTerraformation.id)));
            AddTutorialGroup("Create" + screenUnlockables.id, screenUnlockables, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(screenUnlockables.id)));
            AddTutorialGroup("Create" + heaterGroup.id, heaterGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(heaterGroup.id)));
            AddTutorialGroup("Create" + vegetubeGroup.id, vegetubeGroup, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(vegetubeGroup.id)));
            AddTutorialGroup("Create" + screenTerraStage.id, screenTerraStage, buildstring + ": " + Readable.GetGroupName(GroupsHandler.GetGroupViaId(screenTerraStage.id)));

            lastKnowFirstStepsText = textFirstStep.text;

            // Stops any earlier loop so that a rebuild leaves only the new one running once the
            // local player has started.
            StopAllCoroutines();
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => {
                StartCoroutine(CheckConditions(checkInterval));
            });
        }

        private IEnumerator CheckConditions(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);
            bool textAdded = false;
            while (true)
            {
                // Waiting at the top means the first check comes half a second after start, and
                // every skipped pass below still waits.
                yield return wait;
                // Each guard skips the pass until the world handler, the active player and its
                // backpack inventory all exist.
                if (WorldObjectsHandler.Instance == null) continue;
                if (Managers.GetManager<PlayersManager>().GetActivePlayerController() == null) continue;
                if (Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory() == null)
                    continue;

                WorldUnitsHandler wuh = Managers.GetManager<WorldUnitsHandler>();
                // textAdded is local to this run, so the blue-sky step is added once per loop, and
                // again after a rebuild starts a new loop.
                if (!textAdded && wuh != null && wuh.AreUnitsInited())
                {
                    // Formats the stage's start value with the unit's own display string, so the
                    // step shows the target to reach.
                    string styleString = wuh.GetUnit(blueSkyTerraStage.GetWorldUnitType()).GetDisplayStringForValue(blueSkyTerraStage.GetStageStartValue(), true, 0);
                    AddTutorialText("ReachBlueSky", Localization.GetLocalizedString("Tutorial_reachBlueSky") + ": " + styleString);
                    textAdded = true;
                }

                playerInventoryWorldObjects = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory().GetInsideWorldObjects();
                playerEquipmentWorldObjects = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetInventory().GetInsideWorldObjects();

                // If backPack was created - (in inventory or equiped on the playe)
                if (CheckIfGroupInInventory(backPackGroup) || CheckIfGroupEquiped(backPackGroup))
                    Validate(informationsGameObjects["Create" + backPackGroup.id]);
                // Any higher backpack tier counts as having made the backpack, so each one clears
                // the base backpack's Create entry.
                if (CheckIfGroupInInventory(backPackGroupt2) || CheckIfGroupEquiped(backPackGroupt2))
                    Validate(informationsGameObjects["Create" + backPackGroup.id]);
                if (CheckIfGroupInInventory(backPackGroupt3) || CheckIfGroupEquiped(backPackGroupt3))
                    Validate(informationsGameObjects["Create" + backPackGroup.id]);
                if (CheckIfGroupInInventory(backPackGroupt4) || CheckIfGroupEquiped(backPackGroupt4))
                    Validate(informationsGameObjects["Create" + backPackGroup.id]);


                if (CheckIfGroupInInventory(oxygenTankGroup) || CheckIfGroupEquiped(oxygenTankGroup))
                    Validate(informationsGameObjects["Create" + oxygenTankGroup.id]);
                if (CheckIfGroupInInventory(oxygenTankGroupt2) || CheckIfGroupEquiped(oxygenTankGroupt2))
                    Validate(informationsGameObjects["Create" + oxygenTankGroup.id]);
                if (CheckIfGroupInInventory(oxygenTankGroupt3) || CheckIfGroupEquiped(oxygenTankGroupt3))
                    Validate(informationsGameObjects["Create" + oxygenTankGroup.id]);
                if (CheckIfGroupInInventory(oxygenTankGroupt4) || CheckIfGroupEquiped(oxygenTankGroupt4))
                    Validate(informationsGameObjects["Create" + oxygenTankGroup.id]);

                if (CheckIfGroupInInventory(buildChipGroup) || CheckIfGroupEquiped(buildChipGroup))
                    Validate(informationsGameObjects["Create" + buildChipGroup.id]);



                // Building steps look at the whole world's objects, not at the player's inventory
                // or equipment.
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(podGroup))
                    Validate(informationsGameObjects["Create" + podGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(drillGroup))
                    Validate(informationsGameObjects["Create" + drillGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(drillGroupT2))
                    Validate(informationsGameObjects["Create" + drillGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(windTurbineGroup))
                    Validate(informationsGameObjects["Create" + windTurbineGroup.id]);
                // Just like wind turbine - one is enough
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(solarPanelGroup))
                    Validate(informationsGameObjects["Create" + windTurbineGroup.id]);

                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(heaterGroup, true))
                    Validate(informationsGameObjects["Create" + heaterGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(heaterGroupT2, true))
                    Validate(informationsGameObjects["Create" + heaterGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(screenUnlockables))
                    Validate(informationsGameObjects["Create" + screenUnlockables.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(screenTerraformation))
                    Validate(informationsGameObjects["Create" + screenTerraformation.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(vegetubeGroup))
                    Validate(informationsGameObjects["Create" + vegetubeGroup.id]);
                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(vegetubeGroupT2))
                    Validate(informationsGameObjects["Create" + vegetubeGroup.id]);

                if (WorldObjectsHandler.Instance.HasObjectInWorldObjects(screenTerraStage))
                    Validate(informationsGameObjects["Create" + screenTerraStage.id]);

                if (WorldObjectsHandler.Instance.HasConstructedPanel(panelDoorId))
                    Validate(informationsGameObjects["Create" + doorGroup.id]);


                // If backPack is equipped
                if (CheckIfGroupEquiped(backPackGroup))
                    Validate(informationsGameObjects["Equip" + backPackGroup.id]);
                // Equip steps need the item in an equipment slot; a backpack only carried in the
                // inventory clears Create but not Equip.
                if (CheckIfGroupEquiped(backPackGroupt2))
                    Validate(informationsGameObjects["Equip" + backPackGroup.id]);
                if (CheckIfGroupEquiped(backPackGroupt3))
                    Validate(informationsGameObjects["Equip" + backPackGroup.id]);
                if (CheckIfGroupEquiped(backPackGroupt4))
                    Validate(informationsGameObjects["Equip" + backPackGroup.id]);

                if (CheckIfGroupEquiped(oxygenTankGroup))
                    Validate(informationsGameObjects["Equip" + oxygenTankGroup.id]);
                if (CheckIfGroupEquiped(oxygenTankGroupt2))
                    Validate(informationsGameObjects["Equip" + oxygenTankGroup.id]);
                if (CheckIfGroupEquiped(oxygenTankGroupt3))
                    Validate(informationsGameObjects["Equip" + oxygenTankGroup.id]);
                if (CheckIfGroupEquiped(oxygenTankGroupt4))
                    Validate(informationsGameObjects["Equip" + oxygenTankGroup.id]);

                if (CheckIfGroupEquiped(buildChipGroup))
                    Validate(informationsGameObjects["Equip" + buildChipGroup.id]);

                // Passing the blue-sky stage's start value ends the tutorial at once, whatever
                // steps are left; Destroy takes effect after the frame, so the rest of this pass
                // still runs.
                if (wuh != null && wuh.AreUnitsInited() && wuh.GetUnit(blueSkyTerraStage.GetWorldUnitType()).GetValue() > blueSkyTerraStage.GetStageStartValue())
                {
                    Validate(informationsGameObjects["ReachBlueSky"]);
                    Destroy(gameObject);
                }

                // Shows only the first five children; with eight steps left, children 0 to 4 are
                // active and 5 to 7 are hidden, and as validated entries leave the grid, later
                // steps move up.
                int count = 5;
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    grid.transform.GetChild(i).gameObject.SetActive(i < count);
                }
                // If the first-step text changed since the last pass, the checklist is rebuilt
                // from scratch through StartTutorial.
                if (lastKnowFirstStepsText != textFirstStep.text)
                {
                    StartTutorial();
                }
                lastKnowFirstStepsText = textFirstStep.text;
                grid.SetActive(true);

                // If tuto has been fully done - destroy it
                if (grid.transform.childCount == 0)
                    Destroy(gameObject);
            }
        }

        private void Validate(GameObject _gameObject)
        {
            // The sound is held back until the start delay has passed, so items that land in the
            // inventory at load are ticked off silently.
            bool passedTimeLimit = Time.time > startTutoTime + dontPlaySoundUntilTimeHasPassed;
            // Later passes call Validate again with entries already destroyed; Unity's object
            // equality makes those compare equal to null, so the sound plays only for a step's
            // first validation.
            if (passedTimeLimit && _gameObject != null) Managers.GetManager<GlobalAudioHandler>().PlayCheckTutorial();
            Destroy(_gameObject);
        }

        private bool CheckIfGroupEquiped(GroupData _groupData)
        {
            foreach (WorldObject worldObject in playerEquipmentWorldObjects)
            {
                // Matches by group id, so any object of that group in any equipment slot counts.
                if (worldObject.GetGroup().GetId() == _groupData.id)
                    return true;
            }
            return false;
        }

        private bool CheckIfGroupInInventory(GroupData _groupData)
        {
            foreach (WorldObject worldObject in playerInventoryWorldObjects)
            {
                if (worldObject.GetGroup().GetId() == _groupData.id)
                    return true;
            }
            return false;
        }

        public void AddTutorialGroup(string id, GroupData _group, string _text)
        {
            // Each entry is a copy of the displayer prefab parented to the grid, with its text and
            // the group's icon.
            GameObject go = Instantiate(informationDisplayerGameObject, grid.transform);
            go.GetComponent<InformationDisplayer>().SetDisplay(_text, _group.icon, DataConfig.UiInformationsType.Tutorial);

            // Indexer assignment replaces an existing key without throwing, while the older object
            // stays in the grid.
            informationsGameObjects[id] = go;
        }

        public void AddTutorialText(string id, string _text)
        {
            GameObject go = Instantiate(informationDisplayerGameObject, grid.transform);
            // Works like AddTutorialGroup but with no icon, for steps not tied to a group.
            go.GetComponent<InformationDisplayer>().SetDisplay(_text, null, DataConfig.UiInformationsType.Tutorial);

            informationsGameObjects[id] = go;
        }
    }
}
