/*
 * Tests terraformation and what it drives over time. Each test writes a save with a chosen world
 * state, and optionally world objects, through Start, and opens it from the menu. It then runs the
 * session in simulated seconds and checks stage changes, unlocks with their popups, objects shown
 * by stage, fog and day/night values, terrain layer colours, story events and tutorial rows. The
 * Heater constant places one heater, so the heat unit rises while time runs. Reload saves and
 * reopens the same save, which lets several tests check that state survives it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// Terraformation, unlocks, things by stage, environment, terrain, story events and the tutorial, from the
    /// start: the menu opens a save and the session runs frame by frame.
    /// </summary>
    public class TerraformationTests
    {
        [Fact]
        public void MachinesRaiseTheUnitsAndTheStageMovesOnWithItsCompletion()
        {
            // A heat of 995 against BlueSky's 1000 threshold gives 99.5% completion, so the heater
            // crosses into the next stage within a few seconds.
            Start("\"unitHeatLevel\":995", Heater);
            TerraformStagesHandler stages = Managers.GetManager<TerraformStagesHandler>();
            Assert.Equal("Barren", stages.GetCurrentGlobalStage().GetTerraId());
            Assert.Equal("BlueSky", stages.GetNextGlobalStage().GetTerraId());
            float completion = stages.GetNextGlobalStageCompletion();
            Assert.InRange(completion, 99.5f, 100f);

            Seconds(30);

            float terraformation = Unit(DataConfig.WorldUnitType.Terraformation).GetValue();
            Assert.True(Unit(DataConfig.WorldUnitType.Heat).GetValue() > 1000);
            // The save sets only a heat level, so the terraformation total is expected to equal
            // heat exactly.
            Assert.Equal(terraformation, Unit(DataConfig.WorldUnitType.Heat).GetValue());
            Assert.Equal("BlueSky", stages.GetCurrentGlobalStage().GetTerraId());
            Assert.Equal("Clouds", stages.GetNextGlobalStage().GetTerraId());
            // BlueSky starts at 1000 and Clouds at 10000, so completion is (t − 1000) / 9000 ×
            // 100. For example, t = 1450 gives 5%. It is checked to one decimal place.
            Assert.Equal((terraformation - 1000) / 9000 * 100, stages.GetNextGlobalStageCompletion(), 1);

            // Start rebuilds the scene, so the stages handler is fetched again. After Trees is
            // reached there is no next stage, yet completion must still fall between 0 and 100.
            Start("\"unitHeatLevel\":999995", Heater);
            stages = Managers.GetManager<TerraformStagesHandler>();
            Assert.Equal("Trees", stages.GetNextGlobalStage().GetTerraId());
            Seconds(30);
            Assert.Equal("Trees", stages.GetCurrentGlobalStage().GetTerraId());
            Assert.Null(stages.GetNextGlobalStage());
            Assert.InRange(stages.GetNextGlobalStageCompletion(), 0f, 100f);
        }

        [Fact]
        public void CrossingAUnitThresholdUnlocksItsGroupsWithAnAlert()
        {
            Start("\"unitHeatLevel\":995", Heater);
            Group portal = GroupsHandler.GetGroupViaId("PortalGenerator1");
            UnlockingHandler unlocking = Managers.GetManager<UnlockingHandler>();
            // Nothing sits under the terraformation unit at the start, so the list is empty until
            // a threshold is crossed.
            Assert.Empty(unlocking.GetUnlockableGroupsUnderUnit(DataConfig.WorldUnitType.Terraformation));
            TextMeshProUGUI popupText = Find<PopupDisplayer>().textPlaceholder;
            List<string> popups = new List<string>();

            // Samples the popup every 0.1 s for 30 s. Each distinct text is recorded while the
            // popup is visible, because popups show one at a time and are gone by the end of the
            // loop.
            for (int i = 0; i < 300; i++)
            {
                Seconds(0.1f);
                if (popupText.gameObject.activeInHierarchy && !popups.Contains(popupText.text)) popups.Add(popupText.text);
            }

            Assert.True(portal.GetUnlockingInfos().GetIsUnlocked());
            Assert.Equal(new[] { portal }, unlocking.GetUnlockableGroupsUnderUnit(DataConfig.WorldUnitType.Terraformation));
            Assert.Contains(popups, text => text.Contains(Readable.GetGroupName(portal)));
            // After the portal generator, the next unlockable group must be one of these two ids.
            Assert.Contains(unlocking.GetUnlockableGroup().GetId(), new[] { "SpaceTrader1", "Teleporter1" });
        }

        [Fact]
        public void ThingsAreShownHiddenAndMovedWhenTheirStageIsReached()
        {
            Start("\"unitHeatLevel\":99997", Heater);
            // The flowers are the toShow object of the first ShowDependingOnTerraStage found,
            // including inactive ones.
            GameObject frost = GameObject.Find("Frost"), flowers = Find<ShowDependingOnTerraStage>().toShow;
            WaterVolume lake = Find<WaterVolume>();
            Assert.True(frost.activeSelf);
            Assert.False(lake.gameObject.activeSelf);
            Assert.False(flowers.activeSelf);

            Seconds(20);

            Assert.True(lake.gameObject.activeSelf);
            // Once its stage is reached, the lake is not only shown but also raised above −20 and
            // scaled beyond 1 on x.
            Assert.True(lake.transform.position.y > -20f);
            Assert.True(lake.transform.localScale.x > 1);
            Assert.False(flowers.activeSelf);

            Reload();
            // GameObject.Find returns only active objects, and a missing result converts to false.
            // The frost must therefore be hidden or gone after the reload.
            Assert.False(GameObject.Find("Frost"));
        }

        [Fact]
        public void TheEnvironmentFollowsTheStageAndTheDayNightValueTurns()
        {
            // With heat at 500 and no heater, the stage stays fixed, so only the day/night value
            // moves the fog.
            Start("\"unitHeatLevel\":500");
            EnvironmentGlobalValues globalValues = Find<EnvironmentGlobalValues>();
            EnvironmentDayNightCycle dayNight = Find<EnvironmentDayNightCycle>();
            // The day fog colour is taken halfway between the stage's start and end fog colours.
            Color day = Color.Lerp(globalValues.envDataStart.fogColor, globalValues.envDataEnd.fogColor, 0.5f);
            float highest = 0;
            for (int i = 0; i < 30; i++)
            {
                Seconds(1);
                // Estimates the night share from the red channel of the final fog: (final − day) /
                // (night − day). A final equal to day gives 0, and a final equal to night gives 1.
                // This is compared with the lerp value divided by 100, within 0.05.
                float night = (globalValues.envDataFinalGlobal.fogColor.r - day.r) / (globalValues.envDataNight.fogColor.r - day.r);
                Assert.InRange(night - dayNight.GetDayNightLerpValue() / 100f, -0.05f, 0.05f);
                Assert.Equal(globalValues.envDataFinalGlobal.fogColor, RenderSettings.fogColor);
                highest = Mathf.Max(highest, dayNight.GetDayNightLerpValue());
            }
            // Over the 30 seconds the value must peak between 96 and 100 and end below 100, which
            // shows the cycle has turned.
            Assert.InRange(highest, 96f, 100f);
            Assert.True(dayNight.GetDayNightLerpValue() < 100f);
        }

        [Fact]
        public void TerrainLayerColoursFollowTheStageAndSurviveAReload()
        {
            // The save starts at a high heat level and has a moss rocket at 8:0:5.
            Start("\"unitHeatLevel\":750000", "{\"id\":201000002,\"gId\":\"RocketMoss1\",\"pos\":\"8:0:5\",\"rot\":\"0:0:0:1\"}");
            TerrainLayer ground = Find<Terrain>().terrainData.terrainLayers[0];
            TerrainLayerEvolutionData tint = Resources.Load<TerrainLayerEvolutionData>("Evolutionners/GroundTint");
            MaterialEvolutionnerData vegetation = Resources.Load<MaterialEvolutionnerData>("Evolutionners/Vegetation");
            Seconds(10);

            Color moss = Find<TerrainMossUpdater>().mossPotentialColors[0];
            // A base lerp of 51 is read as 0.51 when blending the ground's remap from white toward
            // the first moss colour.
            Assert.Equal(51, Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp());
            Assert.Equal((Vector4)Color.Lerp(Color.white, moss, 0.51f), ground.diffuseRemapMax);
            // The tint's layer is expected halfway between its start and stop colours, and the
            // vegetation's growth at 0.5.
            Assert.Equal((Vector4)Color.Lerp(tint.startColor, tint.stopColor, 0.5f), tint.terrainLayers[0].diffuseRemapMax);
            Assert.Equal(0.5f, vegetation.materials[0].GetFloat("_Growth"), 3);

            Reload();

            // The layer's colorBaseLerp is written into the save file and read back unchanged
            // after the reload.
            Assert.Contains("\"colorBaseLerp\":51", File.ReadAllText(JSONExport.GetSaveFilePath("World")));
            Assert.Equal(51, Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp());
            Assert.Equal((Vector4)Color.Lerp(Color.white, moss, 0.51f), Find<Terrain>().terrainData.terrainLayers[0].diffuseRemapMax);

            // Past the natural layers the rocket greens the ground over its grow time: 100 / 24 ticks, 4 a tick.
            Find<TerrainMossUpdater>().naturalMossLayersCount = 0;
            // Starts from the reloaded 51 and records the size of every change over 15 s, which is
            // 150 steps of 0.1 s. Each recorded change must be exactly 4.
            int coverage = 51;
            List<int> steps = new List<int>();
            for (int i = 0; i < 150; i++)
            {
                Seconds(0.1f);
                int now = Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp();
                if (now != coverage) steps.Add(now - coverage);
                coverage = now;
            }
            Assert.NotEmpty(steps);
            Assert.All(steps, step => Assert.Equal(4, step));
        }

        [Fact]
        public void StoryEventsByChanceAndByHandDeliverTheirMessageMeteoAndUnlock()
        {
            Start("\"unitHeatLevel\":10");
            StoryEventsHandler storyEvents = Managers.GetManager<StoryEventsHandler>();
            StoryEventData signal = storyEvents.GetStoryEventDataViaId("Signal"), reply = storyEvents.GetStoryEventDataViaId("Reply");
            // Runs 301 seconds at the largest step. At this heat level neither event is expected
            // to fire on its own.
            Seconds(301, Time.maximumDeltaTime);
            Assert.False(storyEvents.EventHasBeenTriggered(signal));
            Assert.False(storyEvents.EventHasBeenTriggered(reply));

            // Activating by hand triggers the event. One second later its start message, its meteo
            // event and the Recycler1 unlock are all in place, while Reply has still not fired.
            signal.ActivateEvent();
            Seconds(1);

            Assert.True(storyEvents.EventHasBeenTriggered(signal));
            Assert.True(ReceivedMessage(signal.GetStoryEventMessageDataStart()));
            Assert.Equal(signal.GetStoryMeteoEvent(), Managers.GetManager<MeteoHandler>().GetCurrentMeteoEvent());
            Assert.True(GroupsHandler.GetGroupViaId("Recycler1").GetIsGloballyUnlocked());
            Assert.False(storyEvents.EventHasBeenTriggered(reply));

            // Another 300 seconds lets Reply follow Signal.
            Seconds(300, Time.maximumDeltaTime);

            Assert.True(storyEvents.EventHasBeenTriggered(reply));
            Assert.True(ReceivedMessage(reply.GetStoryEventMessageDataStart()));
            Reload();
            // The triggered events survive the reload, in the order they fired.
            Assert.Equal(new[] { signal, reply }, Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents());
        }

        static bool ReceivedMessage(MessageData message)
        {
            MessagesHandler messages = Managers.GetManager<MessagesHandler>();
            // Scans received messages by index and matches on the stored hashCode against the
            // message data's hash.
            return Enumerable.Range(0, messages.GetReceivedMessageCount()).Any(i => messages.GetReceivedMessage(i).hashCode == message.GetMessageHashCode());
        }

        [Fact]
        public void TheTutorialTicksItsStepsAsTheyAreDone()
        {
            Start("\"unitHeatLevel\":995", Heater);
            TutorialHandler tutorial = Find<TutorialHandler>();
            // The grid is expected to have 15 rows. No row names the heater, since the save
            // already holds one, while a row still names the backpack.
            int steps = tutorial.grid.transform.childCount;
            Assert.Equal(15, steps);
            Assert.DoesNotContain(tutorial.grid.GetComponentsInChildren<TextMeshProUGUI>(), text => text.text.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Heater1"))));
            Assert.Contains(tutorial.grid.GetComponentsInChildren<TextMeshProUGUI>(), text => text.text.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Backpack1"))));

            // Putting a backpack in the player's backpack completes its step, and within a second
            // its row is removed.
            Add("Backpack1", Backpack());
            Seconds(1);
            Assert.Equal(steps - 1, tutorial.grid.transform.childCount);

            Seconds(30);
            // Unity's overloaded == reports true once the component is destroyed, and that is what
            // is expected after 30 more seconds.
            Assert.True(tutorial == null);
        }
    }
}
