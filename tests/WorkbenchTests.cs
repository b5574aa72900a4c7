/*
 * Checks that the electronic workbench's recipe list, which lives on its shared def, stays empty
 * before any research and gains one recipe per finished project, in the order the projects were
 * researched.
 */
using System.Linq;
using Verse;
using Xunit;

namespace Tests
{
    public class WorkbenchTests
    {
        [Fact]
        public void ElectronicWorkbenchGainsEachRecipeOnceItsResearchIsFinished()
        {
            Host.StartGame();
            Thing workbench = Host.Spawn("ElectronicWorkbench", new IntVec3(20, 0, 20));
            Host.Run(2);
            Assert.Empty(workbench.def.recipes);

            // Host.Research already ticks once, and the two further ticks let the workbench pick
            // up the new recipe before the list is read.
            Host.Research("CommonEnergyPack");
            Host.Run(2);
            Assert.Equal(new[] { "MakeEnergyPack" }, workbench.def.recipes.Select(recipe => recipe.defName));

            Host.Research("CommonBioBatteryCellsAnyVegetable", "CommonIntegratedCircuits", "CommonMineralSonarTechnology");
            Host.Run(2);
            Assert.Equal(new[] { "MakeEnergyPack", "MakeBioBatteryCellsFromAnyVegetable", "MakeIntegratedCircuitsBoard", "MakeMineralSonarModule" }, workbench.def.recipes.Select(recipe => recipe.defName));

            // A second workbench, or the same one after a save is loaded, shares the def and adds no recipe twice.
            Host.Spawn("ElectronicWorkbench", new IntVec3(22, 0, 20));
            Host.SaveAndLoad();
            Host.Run(2);
            Assert.Equal(4, workbench.def.recipes.Count);
        }
    }
}
