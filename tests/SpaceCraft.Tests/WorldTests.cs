/*
 * Tests that drive a game session through helpers that start it, move or aim the player, press
 * actions, save, reload and open a save, then check the loaded scenes, the procedural instances
 * and the saved data. Each test starts its own session before doing anything else. The sector test
 * checks that a scene loads on entry and unloads on leaving, with a decoy object toggled the other
 * way. The wreck-site tests follow one procedural instance from generation through save, reload
 * and unload, and through an edit made to the save file.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The world about the session: a session started from the menu, the player walked into the crater sector
    /// and into the wreck site of the main scene.
    /// </summary>
    public class WorldTests
    {
        [Fact]
        public void EnteringASectorLoadsItsSceneAndLeavingUnloadsIt()
        {
            StartSession();
            GameObject decoy = Find<Sector>().decoyGameObjects[0];
            Assert.False(SceneManager.GetSceneByName(MainScene.SectorName).isLoaded);
            Assert.True(decoy.activeSelf);

            // Entering the sector loads its scene and hides the decoy, so both flip together.
            MoveTo(MainScene.SectorPosition);
            Assert.True(SceneManager.GetSceneByName(MainScene.SectorName).isLoaded);
            Assert.NotNull(GameObject.Find("CraterRocks"));
            Assert.False(decoy.activeSelf);

            // A point 25 units along x from the sector position still keeps the scene loaded; only
            // returning to the origin unloads it.
            MoveTo(MainScene.SectorPosition + new Vector3(25, 0, 0));
            Assert.True(SceneManager.GetSceneByName(MainScene.SectorName).isLoaded);
            MoveTo(Vector3.zero);
            Assert.False(SceneManager.GetSceneByName(MainScene.SectorName).isLoaded);
            Assert.Null(GameObject.Find("CraterRocks"));
            Assert.True(decoy.activeSelf);
        }

        [Fact]
        public void AWreckSiteGeneratesOnEntryIsKeptInTheSaveAndUnloads()
        {
            StartSession();
            JsonableProceduralInstance instance = Assert.Single(ProceduralInstancesHandler.Instance.SerializeInstances());
            Assert.Equal("", instance.woIdsGenerated);

            MoveTo(MainScene.WreckSitePosition);
            instance = Assert.Single(ProceduralInstancesHandler.Instance.SerializeInstances());
            // int.Parse succeeds only if the string holds a single id, so this also checks that
            // exactly one object was generated.
            int generatedId = int.Parse(instance.woIdsGenerated);
            WorldObject generated = WorldObjectsHandler.Instance.GetWorldObjectViaId(generatedId);
            Assert.Contains(generated.GetGroup().GetId(), new[] { "Iron", "Silicon" });
            Assert.True(ProceduralInstancesHandler.Instance.IsGeneratedByAnInstance(generatedId));
            // The player stands 3 units off the site and aims at the generated object, so Action
            // picks it into the backpack.
            WalkAndAim(MainScene.WreckSitePosition + new Vector3(3, 0, 0), generated.GetGameObject().transform.position);
            Act("press Action");
            Assert.Single(Backpack().GetInsideWorldObjects(), item => item.GetId() == generatedId);

            SaveAndReload();
            ProceduralInstancesHandler handler = ProceduralInstancesHandler.Instance;
            JsonableProceduralInstance loaded = Assert.Single(handler.SerializeInstances());
            // The tuple compares seed, generated ids and position in one assertion across the
            // reload.
            Assert.Equal((instance.seed, instance.woIdsGenerated, instance.pos), (loaded.seed, loaded.woIdsGenerated, loaded.pos));
            Assert.True(handler.IsGeneratedByAnInstance(generatedId));

            MoveTo(MainScene.WreckSitePosition);
            // Revisiting after the reload must not generate again: no placed object other than the
            // site itself may sit at its position.
            Assert.Empty(WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Where(worldObject => worldObject.GetIsPlaced() && worldObject.GetId() != MainScene.WreckSiteId && worldObject.GetPosition() == MainScene.WreckSitePosition));
            // Unloading removes the instance, its generated item from the backpack and its
            // trigger, and moves the player to the given ground center; the five frames let this
            // take effect first.
            handler.UnloadInstances(0, MainScene.BuildGroundCenter);
            Game.Frames(5);
            Assert.Empty(handler.SerializeInstances());
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.Null(Object.FindFirstObjectByType<GenerateOnTrigger>());
            // Only x and z are compared, each to one decimal place.
            Assert.Equal(MainScene.BuildGroundCenter.x, Player.transform.position.x, 1);
            Assert.Equal(MainScene.BuildGroundCenter.z, Player.transform.position.z, 1);
        }

        [Fact]
        public void AWreckSiteSavedInAWorldInstanceKeepsItsOwner()
        {
            StartSession();
            // The save is written, its instance section is edited to set owner 7 and written back,
            // and reopening it must keep that owner.
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            List<JsonableProceduralInstance> instances = JSONExport.ReadSectionList<JsonableProceduralInstance>("Standard-1", JSONExport.SectionProceduralInstances);
            instances[0].owner = 7;
            JSONExport.WriteSections("Standard-1", new Dictionary<string, object> { { JSONExport.SectionProceduralInstances, instances } });

            Open("Standard-1");
            Assert.Equal(7, Assert.Single(ProceduralInstancesHandler.Instance.SerializeInstances()).owner);
        }
    }
}
