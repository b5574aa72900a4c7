/*
 * Unlocks workbench recipes as research completes: each tick, every finished research project
 * among four adds a matching recipe, found by defName in a container ThingDef, to this building's
 * def. Per-instance flags stop a check once it has run, and the Contains guard avoids duplicates
 * when other benches repeat it.
 */
using Verse;
using RimWorld;

namespace Common
{
    class Building_ElectronicWorkbench : Building_WorkTable

    {

		private bool commonBioBatteryCellsAnyVegetableIsResearched = false;
	    private bool commonEnergyPackIsResearched = false;
	    private bool commonIntegratedCircuitsIsResearched = false;
	    private bool commonMineralSonarTechnologyIsResearched = false;

		/// <summary>
		/// base.Tick runs first so normal work-table behaviour is kept; once all four flags are
		/// set, the checks below cost only flag tests.
		/// </summary>
		public override void Tick()
		{
			base.Tick();
			if(!commonBioBatteryCellsAnyVegetableIsResearched && Find.ResearchManager.IsFinished(ResearchProjectDef.Named("CommonBioBatteryCellsAnyVegetable")))
			{
				var newRecipe = ThingDef.Named("CommonTechtreeRecipesContainer").recipes.Find(myRecipe => myRecipe.defName == "MakeBioBatteryCellsFromAnyVegetable");
				// def is the shared ThingDef, so the recipe appears for every bench of this type.
				if (!def.recipes.Contains(newRecipe)) def.recipes.Add(newRecipe);
				// Setting the flag skips the research lookup on later ticks.
				commonBioBatteryCellsAnyVegetableIsResearched = true;
			}

		    if (!commonEnergyPackIsResearched && Find.ResearchManager.IsFinished(ResearchProjectDef.Named("CommonEnergyPack")))
		    {
		        var newRecipe = ThingDef.Named("CommonTechtreeRecipesContainer").recipes.Find(myRecipe => myRecipe.defName == "MakeEnergyPack");
		        if (!def.recipes.Contains(newRecipe)) def.recipes.Add(newRecipe);
		        commonEnergyPackIsResearched = true;
		    }


		    if (!commonIntegratedCircuitsIsResearched && Find.ResearchManager.IsFinished(ResearchProjectDef.Named("CommonIntegratedCircuits")))
		    {
		        var newRecipe = ThingDef.Named("CommonTechtreeRecipesContainer").recipes.Find(myRecipe => myRecipe.defName == "MakeIntegratedCircuitsBoard");
		        if (!def.recipes.Contains(newRecipe)) def.recipes.Add(newRecipe);
		        commonIntegratedCircuitsIsResearched = true;
		    }


		    if (!commonMineralSonarTechnologyIsResearched && Find.ResearchManager.IsFinished(ResearchProjectDef.Named("CommonMineralSonarTechnology")))
		    {
		        var newRecipe = ThingDef.Named("CommonTechtreeRecipesContainer").recipes.Find(myRecipe => myRecipe.defName == "MakeMineralSonarModule");
		        if (!def.recipes.Contains(newRecipe)) def.recipes.Add(newRecipe);
		        commonMineralSonarTechnologyIsResearched = true;
		    }
		}
    }
}
