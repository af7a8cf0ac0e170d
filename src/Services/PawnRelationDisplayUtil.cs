/*
 * Chooses the pawns for the map from all pawns spawned on the selected pawn's map. It keeps those
 * that pass ShouldDisplayPawn, then sorts by relation priority descending, then opinion strength
 * descending, then short label. The first maxCount results are returned.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
	public static class PawnRelationDisplayUtil
	{
		public static List<Pawn> GetDisplayPawns(Pawn selectedPawn, int maxCount)
		{
			// A null pawn, an unspawned pawn with no map, or a nonpositive cap gives an empty
			// list.
			if (selectedPawn == null || selectedPawn.Map == null || maxCount <= 0)
			{
				return new List<Pawn>();
			}
			IEnumerable<Pawn> candidates = selectedPawn.Map.mapPawns.AllPawnsSpawned.Where(candidate => ShouldDisplayPawn(selectedPawn, candidate));
			candidates = candidates.OrderByDescending(candidate => PawnRelationLabelService.GetRelationPriority(selectedPawn, candidate)).ThenByDescending(candidate => RelationOpinionService.GetOpinionStrength(selectedPawn, candidate)).ThenBy(candidate => candidate.LabelShortCap);
			return candidates.Take(maxCount).ToList();
		}

		/// <summary>
		/// Keeps only another living, spawned humanlike on the same map that has a relations
		/// tracker. It must be a colonist, prisoner or slave of the colony, or have a host faction.
		/// At least one direction of opinion must be nonzero.
		/// </summary>
		private static bool ShouldDisplayPawn(Pawn selectedPawn, Pawn candidate)
		{
			if (selectedPawn == null || candidate == null)
			{
				return false;
			}
			if (candidate == selectedPawn)
			{
				return false;
			}
			if (candidate.Destroyed || candidate.Dead || !candidate.Spawned)
			{
				return false;
			}
			if (candidate.Map != selectedPawn.Map)
			{
				return false;
			}
			if (candidate.relations == null)
			{
				return false;
			}
			if (!candidate.RaceProps.Humanlike)
			{
				return false;
			}
			if (!candidate.IsColonist && !candidate.IsPrisonerOfColony && !candidate.IsSlaveOfColony && candidate.HostFaction == null)
			{
				return false;
			}
			RelationOpinionPair opinionPair = RelationOpinionService.GetOpinionPair(selectedPawn, candidate);
			return opinionPair.SelectedToOther != 0 || opinionPair.OtherToSelected != 0;
		}
	}
}
