/*
 * Rejects a deep driller placement if another deep driller, its blueprint or its frame lies within
 * 10 cells horizontally. Otherwise it scans a rotation-dependent rectangle around the location and
 * returns the first failing reason; if every cell passes, placement is accepted.
 */
using System;
using System.Linq;
using UnityEngine;
using Verse;
namespace Deepdriller
{
	public class PlacementRestricter_Deepdriller : PlacementRestricter
	{
		

		/// <summary>
		/// Radius passed to WithinHorizontalDistanceOf for machines, blueprints and frames alike.
		/// </summary>
		const int minDistanceBetweenTwoDeepdrillerMachines = 10;
		public override AcceptanceReport CanPlaceWithRestriction(EntityDef checkingDef, IntVec3 loc, IntRot rot)
		{
			
			IntVec3 ptBase = new IntVec3(loc.x, loc.y, loc.z);

			int i = 0;
			int j = 0;

			int ptWidth = 0;
			int ptHeight = 0;

			IntVec3 ptCheck = new IntVec3();
			//parse the built buildings to determine if the position is not too close to a building that already exists, is being built or in a frame.
			var existingBuildings = from building in Find.ListerThings.ThingsOfDef(ThingDef.Named("DeepdrillerMachine"))
									where loc.WithinHorizontalDistanceOf(building.Position, minDistanceBetweenTwoDeepdrillerMachines)
									select building;
			var plannedBuildings = from blueprint in Find.ListerThings.ThingsOfDef(Verse.ThingDef.Named("DeepdrillerMachine").blueprintDef	)
								   where loc.WithinHorizontalDistanceOf(blueprint.Position, minDistanceBetweenTwoDeepdrillerMachines)
								   select blueprint;
			var frames = from frame in Find.ListerThings.ThingsOfDef(Verse.ThingDef.Named("DeepdrillerMachine").frameDef)
						 where loc.WithinHorizontalDistanceOf(frame.Position, minDistanceBetweenTwoDeepdrillerMachines)
						 select frame;

			// A single nearby machine, blueprint or frame is enough to reject, before any terrain
			// is examined.
			if (existingBuildings.Count() > 0 || plannedBuildings.Count() > 0 || frames.Count() > 0)
			{
				return new AcceptanceReport("离另外一个深井钻机太井了." + "                             ");
			}
			// i is added to x over ptHeight cells and j to z over ptWidth cells. For example, loc
			// (10,0,10) facing north checks x 7 to 12 and z 9 to 12.
			if (rot == IntRot.north)
			{
				ptBase += new IntVec3(-3, 0, -1);
				ptHeight = 6;
				ptWidth = 4;
			}
			else if (rot == IntRot.east)
			{
				ptBase += new IntVec3(-1, 0, -2);
				ptHeight = 4;
				ptWidth = 6;
			}
			else if (rot == IntRot.south)
			{
				ptBase += new IntVec3(-2, 0, -2);
				ptHeight = 6;
				ptWidth = 4;
			}
			else
			{
				ptBase += new IntVec3(-2, 0, -3);
				ptHeight = 4;
				ptWidth = 6;
			}
			for (i = 0; i < ptHeight; i++) 
			{
				for (j = 0; j < ptWidth; j++) 
				{
					ptCheck = ptBase + (new IntVec3(i, 0, j));
					// Every scanned cell must afford SmoothableStone, so one unsuitable cell fails
					// the whole placement.
					if (!Find.TerrainGrid.TerrainAt(ptCheck).affordances.Contains(TerrainAffordance.SmoothableStone))
					{
						return new AcceptanceReport("不能在这种地形上建造(必须建造在大片石面上)." + "                                          ");
					}
					// Any building, blueprint or frame in a scanned cell blocks placement.
					if (Find.BuildingGrid.BuildingAt(ptCheck) != null
						|| Find.ThingGrid.ThingAt(ptCheck, EntityType.Blueprint) != null
						|| Find.ThingGrid.ThingAt(ptCheck, EntityType.Frame) != null)
					{
						return new AcceptanceReport("建造区域没有清理干净(一个蓝图/框架/阻碍建造的建筑)." + "                                   ");
					}
				}
			}
			// Converts to an accepted AcceptanceReport.
			return true;
		}
		
	}
}
