/*
 * Checks the drill's placement rule by asking the def's first placement restricter directly
 * whether a drill may stand at a cell with a given rotation, without placing one. Each test starts
 * a fresh stone map, adds drills, plans, frames, soil or obstacles, and then reads the acceptance
 * report and its reason.
 */
using Verse;
using Xunit;

namespace Tests
{
    public class PlacementTests
    {
        /// <summary>
        /// Set by StartGame below, so each test must call that before CanPlace.
        /// </summary>
        static ThingDef drillDef;

        static AcceptanceReport CanPlace(int x, int z, IntRot rot)
        {
            return drillDef.placementRestricters[0].CanPlaceWithRestriction(drillDef, new IntVec3(x, 0, z), rot);
        }

        static void StartGame()
        {
            Host.StartGame();
            drillDef = ThingDef.Named("DeepdrillerMachine");
        }

        [Fact]
        public void DrillMayNotBePlacedNearAnotherDrill()
        {
            StartGame();
            Assert.True(CanPlace(10, 10, IntRot.north).Accepted);
            Host.SpawnDrill();

            // The drill stands at x = 10, so x = 20 is still rejected while x = 21 is accepted:
            // the spacing rule reaches ten cells along x.
            AcceptanceReport nearby = CanPlace(20, 10, IntRot.north);
            Assert.False(nearby.Accepted);
            Assert.Contains("深井钻机", nearby.Reason);
            Assert.True(CanPlace(21, 10, IntRot.north).Accepted);
        }

        [Fact]
        public void DrillMayNotBePlacedNearAPlannedOrFramedDrill()
        {
            StartGame();
            Host.Spawn("DeepdrillerMachine_Blueprint", new IntVec3(10, 0, 10));
            Host.Spawn("DeepdrillerMachine_Frame", new IntVec3(40, 0, 10));

            // (17, 17) and (47, 17) lie seven cells in both x and z from the plan and the frame,
            // while (25, 10) is fifteen cells from each.
            Assert.False(CanPlace(17, 17, IntRot.north).Accepted);
            Assert.False(CanPlace(47, 17, IntRot.north).Accepted);
            Assert.True(CanPlace(25, 10, IntRot.north).Accepted);
        }

        [Fact]
        public void EveryFootprintCellMustBeClearStone()
        {
            StartGame();
            // (12, 12) is offset (2, 2) from the drill, the far corner of the north footprint.
            Find.TerrainGrid.SetTerrain(new IntVec3(12, 0, 12), DefDatabase.GetNamed<TerrainDef>("Soil"));
            Assert.Contains("地形", CanPlace(10, 10, IntRot.north).Reason);

            foreach (string obstacle in new[] { "DeepdrillerCompressor", "DeepdrillerCompressor_Blueprint", "DeepdrillerCompressor_Frame" })
            {
                StartGame();
                // (7, 9) is offset (-3, -1), the opposite corner of the footprint. A fresh start
                // for each obstacle keeps earlier obstacles off the map.
                Host.Spawn(obstacle, new IntVec3(7, 0, 9));
                Assert.Contains("清理干净", CanPlace(10, 10, IntRot.north).Reason);
            }
        }

        // Footprints around the placed cell (10, 10), as the lowest and highest x and z offsets.
        [Theory]
        [InlineData(0, -3, 2, -1, 2)]
        [InlineData(1, -1, 2, -2, 3)]
        [InlineData(2, -2, 3, -2, 1)]
        [InlineData(3, -2, 1, -3, 2)]
        public void FootprintTurnsWithTheRotation(int rotation, int minX, int maxX, int minZ, int maxZ)
        {
            StartGame();
            TerrainDef stone = DefDatabase.GetNamed<TerrainDef>("SmoothableStone");
            TerrainDef soil = DefDatabase.GetNamed<TerrainDef>("Soil");
            // Only one cell is soil at a time, and it is turned back to stone after the check, so
            // each check sees exactly one bad cell. For example, rotation 2 at dx = 3, dz = 1
            // falls inside the footprint and must be rejected.
            for (int dx = -5; dx <= 5; dx++)
            {
                for (int dz = -5; dz <= 5; dz++)
                {
                    IntVec3 cell = new IntVec3(10 + dx, 0, 10 + dz);
                    Find.TerrainGrid.SetTerrain(cell, soil);
                    bool inFootprint = dx >= minX && dx <= maxX && dz >= minZ && dz <= maxZ;
                    Assert.Equal(!inFootprint, CanPlace(10, 10, new IntRot { asInt = rotation }).Accepted);
                    Find.TerrainGrid.SetTerrain(cell, stone);
                }
            }
        }
    }
}
