using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// A session started from the menu on a save written as the game writes it.
    /// </summary>
    static class Session
    {
        public const string Heater = "{\"id\":201000001,\"gId\":\"Heater1\",\"pos\":\"5:0:5\",\"rot\":\"0:0:0:1\"}";

        public static void Start(string worldState, string worldObjects = "", string save = "World")
        {
            Game.Reset();
            File.WriteAllText(Path.Combine(Application.persistentDataPath, save + ".json"), "{\n\"gameState\":{\"saveDisplayName\":\"" + save + "\",\"planetId\":\"Prime\",\"gameMode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\"},\n"
                + "\"worldState\":{" + worldState + "},\n\"worldObjects\":[" + worldObjects + "]\n}\n");
            Open(save);
        }

        public static void Open(string save)
        {
            SceneManager.LoadScene("Intro");
            Game.Frames(2);
            Object.FindFirstObjectByType<Intro>(FindObjectsInactive.Include).saveFileSelector.SelectedSaveFile(save);
            Seconds(3);
        }

        /// <summary>Saves, goes back to the menu and opens the save again.</summary>
        public static void Reload(string save = "World")
        {
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            Open(save);
        }

        public static void Seconds(float seconds, float deltaSeconds = 0.1f) => Game.Frames((int)System.Math.Ceiling(seconds / deltaSeconds), deltaSeconds);

        public static WorldUnit Unit(DataConfig.WorldUnitType unitType) => Managers.GetManager<WorldUnitsHandler>().GetUnit(unitType);

        public static PlayerMainController Player => Managers.GetManager<PlayersManager>().GetActivePlayerController();

        public static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>(FindObjectsInactive.Include);
    }

    /// <summary>
    /// Terraformation, unlocks, things by stage, environment, terrain, story events and the tutorial (jobs H1–H7), from the
    /// start: the menu opens a save and the session runs frame by frame.
    /// </summary>
    public class TerraformationTests
    {
        [Fact]
        public void H1_MachinesRaiseTheUnitsAndTheStageMovesOnWithItsCompletion()
        {
            Session.Start("\"unitHeatLevel\":995", Session.Heater);
            TerraformStagesHandler stages = Managers.GetManager<TerraformStagesHandler>();
            Assert.Equal("Barren", stages.GetCurrentGlobalStage().GetTerraId());
            Assert.Equal("BlueSky", stages.GetNextGlobalStage().GetTerraId());
            float completion = stages.GetNextGlobalStageCompletion();
            Assert.InRange(completion, 99.5f, 100f);

            Session.Seconds(30);

            float terraformation = Session.Unit(DataConfig.WorldUnitType.Terraformation).GetValue();
            Assert.True(Session.Unit(DataConfig.WorldUnitType.Heat).GetValue() > 1000);
            Assert.Equal(terraformation, Session.Unit(DataConfig.WorldUnitType.Heat).GetValue());
            Assert.Equal("BlueSky", stages.GetCurrentGlobalStage().GetTerraId());
            Assert.Equal("Clouds", stages.GetNextGlobalStage().GetTerraId());
            Assert.Equal((terraformation - 1000) / 9000 * 100, stages.GetNextGlobalStageCompletion(), 1);
        }

        [Fact]
        public void H2_CrossingAUnitThresholdUnlocksItsGroupsWithAnAlert()
        {
            Session.Start("\"unitHeatLevel\":995", Session.Heater);
            Group portal = GroupsHandler.GetGroupViaId("PortalGenerator1");
            UnlockingHandler unlocking = Managers.GetManager<UnlockingHandler>();
            Assert.Empty(unlocking.GetUnlockableGroupsUnderUnit(DataConfig.WorldUnitType.Terraformation));
            TextMeshProUGUI popupText = Session.Find<PopupDisplayer>().textPlaceholder;
            List<string> popups = new List<string>();

            for (int i = 0; i < 300; i++)
            {
                Session.Seconds(0.1f);
                if (popupText.gameObject.activeInHierarchy && !popups.Contains(popupText.text)) popups.Add(popupText.text);
            }

            Assert.True(portal.GetUnlockingInfos().GetIsUnlocked());
            Assert.Equal(new[] { portal }, unlocking.GetUnlockableGroupsUnderUnit(DataConfig.WorldUnitType.Terraformation));
            Assert.Contains(popups, text => text.Contains(Readable.GetGroupName(portal)));
            Assert.Contains(unlocking.GetUnlockableGroup().GetId(), new[] { "SpaceTrader1", "Teleporter1" });
        }

        [Fact]
        public void H3_ThingsAreShownHiddenAndMovedWhenTheirStageIsReached()
        {
            Session.Start("\"unitHeatLevel\":99997", Session.Heater);
            GameObject frost = GameObject.Find("Frost"), flowers = Session.Find<ShowDependingOnTerraStage>().toShow;
            WaterVolume lake = Session.Find<WaterVolume>();
            Assert.True(frost.activeSelf);
            Assert.False(lake.gameObject.activeSelf);
            Assert.False(flowers.activeSelf);

            Session.Seconds(20);

            Assert.True(lake.gameObject.activeSelf);
            Assert.True(lake.transform.position.y > -20f);
            Assert.True(lake.transform.localScale.x > 1);
            Assert.False(flowers.activeSelf);
            SpaceViewHandler spaceView = Session.Find<SpaceViewHandler>();
            spaceView.SetVisibiltity(true, 3);
            Assert.True(spaceView.mainContainer.activeSelf);
            Assert.Equal(3, spaceView.rocketIconsContainer.transform.childCount);

            Session.Reload();
            Assert.False(GameObject.Find("Frost"));
        }

        [Fact]
        public void H4_TheEnvironmentFollowsTheStageAndTheDayNightValueTurns()
        {
            Session.Start("\"unitHeatLevel\":500");
            EnvironmentGlobalValues globalValues = Session.Find<EnvironmentGlobalValues>();
            EnvironmentDayNightCycle dayNight = Session.Find<EnvironmentDayNightCycle>();
            Color day = Color.Lerp(globalValues.envDataStart.fogColor, globalValues.envDataEnd.fogColor, 0.5f);
            float highest = 0;
            for (int i = 0; i < 30; i++)
            {
                Session.Seconds(1);
                float night = (globalValues.envDataFinalGlobal.fogColor.r - day.r) / (globalValues.envDataNight.fogColor.r - day.r);
                Assert.InRange(night - dayNight.GetDayNightLerpValue() / 100f, -0.05f, 0.05f);
                Assert.Equal(globalValues.envDataFinalGlobal.fogColor, RenderSettings.fogColor);
                highest = Mathf.Max(highest, dayNight.GetDayNightLerpValue());
            }
            Assert.InRange(highest, 96f, 100f);
            Assert.True(dayNight.GetDayNightLerpValue() < 100f);
        }

        [Fact]
        public void H5_TerrainLayerColoursFollowTheStageAndSurviveAReload()
        {
            Session.Start("\"unitHeatLevel\":750000");
            TerrainLayer ground = Session.Find<Terrain>().terrainData.terrainLayers[0];
            TerrainLayerEvolutionData tint = Resources.Load<TerrainLayerEvolutionData>("Evolutionners/GroundTint");
            MaterialEvolutionnerData vegetation = (MaterialEvolutionnerData)Resources.Load<PlanetData>("Planets/Prime").GetPlanetEvolutionners()[1];
            Session.Seconds(10);

            Color moss = Session.Find<TerrainMossUpdater>().mossPotentialColors[0];
            Assert.Equal(51, Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp());
            Assert.Equal((Vector4)Color.Lerp(Color.white, moss, 0.51f), ground.diffuseRemapMax);
            Assert.Equal((Vector4)Color.Lerp(tint.startColor, tint.stopColor, 0.5f), tint.terrainLayers[0].diffuseRemapMax);
            Assert.Equal(0.5f, vegetation.materials[0].GetFloat("_Growth"), 3);

            Session.Reload();

            Assert.Contains("\"colorBaseLerp\":51", File.ReadAllText(JSONExport.GetSaveFilePath("World")));
            Assert.Equal(51, Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp());
            Assert.Equal((Vector4)Color.Lerp(Color.white, moss, 0.51f), Session.Find<Terrain>().terrainData.terrainLayers[0].diffuseRemapMax);
        }

        [Fact]
        public void H6_StoryEventsByChanceAndByHandDeliverTheirMessageMeteoAndUnlock()
        {
            Session.Start("\"unitHeatLevel\":10");
            StoryEventsHandler storyEvents = Managers.GetManager<StoryEventsHandler>();
            StoryEventData signal = storyEvents.GetStoryEventDataViaId("Signal"), reply = storyEvents.GetStoryEventDataViaId("Reply");
            Session.Seconds(301, 1f);
            Assert.False(storyEvents.EventHasBeenTriggered(signal));
            Assert.False(storyEvents.EventHasBeenTriggered(reply));

            signal.ActivateEvent();
            Session.Seconds(1);

            Assert.True(storyEvents.EventHasBeenTriggered(signal));
            Assert.True(ReceivedMessage(signal.GetStoryEventMessageDataStart()));
            Assert.Equal(signal.GetStoryMeteoEvent(), Managers.GetManager<MeteoHandler>().GetCurrentMeteoEvent());
            Assert.True(GroupsHandler.GetGroupViaId("Recycler1").GetIsGloballyUnlocked());
            Assert.False(storyEvents.EventHasBeenTriggered(reply));

            Session.Seconds(300, 1f);

            Assert.True(storyEvents.EventHasBeenTriggered(reply));
            Assert.True(ReceivedMessage(reply.GetStoryEventMessageDataStart()));
            Session.Reload();
            Assert.Equal(new[] { signal, reply }, Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents());
        }

        static bool ReceivedMessage(MessageData message)
        {
            MessagesHandler messages = Managers.GetManager<MessagesHandler>();
            return Enumerable.Range(0, messages.GetReceivedMessageCount()).Any(i => messages.GetReceivedMessage(i).hashCode == message.GetMessageHashCode());
        }

        [Fact]
        public void H7_TheTutorialTicksItsStepsAsTheyAreDone()
        {
            Session.Start("\"unitHeatLevel\":995", Session.Heater);
            TutorialHandler tutorial = Session.Find<TutorialHandler>();
            int steps = tutorial.grid.transform.childCount;
            Assert.Equal(15, steps);
            Assert.DoesNotContain(tutorial.grid.GetComponentsInChildren<TextMeshProUGUI>(), text => text.text.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Heater1"))));
            Assert.Contains(tutorial.grid.GetComponentsInChildren<TextMeshProUGUI>(), text => text.text.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Backpack1"))));

            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Backpack1"), Session.Player.GetPlayerBackpack().GetInventory());
            Session.Seconds(1);
            Assert.Equal(steps - 1, tutorial.grid.transform.childCount);

            Session.Seconds(30);
            Assert.True(tutorial == null);
        }
    }
}
