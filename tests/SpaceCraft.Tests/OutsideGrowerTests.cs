using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// An outside grower (issue 14, item 13): a seed spreader on a foundation, powered by a wind turbine, grows its vegetables
    /// on the ground around it up to its count, and one that the player picks grows back.
    /// </summary>
    public class OutsideGrowerTests
    {
        static List<WorldObject> Grown() => WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Where(worldObject => worldObject.GetIsPlaced() && worldObject.GetGroup().GetId() == "Vegetable0Growable").ToList();

        [Fact]
        public void ASpreaderGrowsVegetablesOnTheGroundAndAPickedOneGrowsBack()
        {
            StartSession();
            Vector3 site = MainScene.BuildGroundCenter + new Vector3(0, 0, 8);
            Create("Foundation", site);
            Create("SeedSpreader1", site + new Vector3(0, 0.5f, 0));
            Create("WindTurbine1", site + new Vector3(8, 0, 0));
            Seconds(20);
            List<WorldObject> grown = Grown();
            Assert.Equal(3, grown.Count);
            // Each stands on what is right under it (the ground, or the foundation near the spreader), not in the air.
            Assert.All(grown, worldObject => Assert.True(Physics.Raycast(worldObject.GetPosition() + new Vector3(0, 0.01f, 0), Vector3.down, out _, 0.02f)));

            Vector3 picked = grown.OrderBy(worldObject => Vector3.Distance(worldObject.GetPosition(), site)).Last().GetPosition();
            MoveTo(picked + Vector3.Scale(picked - site, new Vector3(1, 0, 1)).normalized * 2);
            Act(System.FormattableString.Invariant($"look {picked.x} {picked.y} {picked.z}"), "press Action");
            Assert.Equal(new[] { "Vegetable0Growable" }, Ids(Backpack()));
            Assert.Equal(2, Grown().Count);
            Seconds(6);
            Assert.Equal(3, Grown().Count);
        }
    }
}
