/*
 * Ranks how close the other pawn is to the selected one, for sorting. Spouse scores 60, fiance 50,
 * lover 40, parent or child 30, sibling 20, and anything else 0. The first match wins, so a pair
 * that is both spouse and sibling scores 60.
 */
using RimWorld;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
	public static class PawnRelationLabelService
	{
		public static int GetRelationPriority(Pawn selectedPawn, Pawn otherPawn)
		{
			if (selectedPawn?.relations == null || otherPawn == null)
			{
				return 0;
			}
			if (HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Spouse))
			{
				return 60;
			}
			if (HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Fiance))
			{
				return 50;
			}
			if (HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Lover))
			{
				return 40;
			}
			if (HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Parent) || HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Child))
			{
				return 30;
			}
			if (HasRelation(selectedPawn, otherPawn, PawnRelationDefOf.Sibling))
			{
				return 20;
			}
			return 0;
		}

		/// <summary>
		/// Checks only the selected pawn's direct relations toward the other pawn. Any null input
		/// returns false.
		/// </summary>
		private static bool HasRelation(Pawn selectedPawn, Pawn otherPawn, PawnRelationDef relationDef)
		{
			if (selectedPawn?.relations == null || otherPawn == null || relationDef == null)
			{
				return false;
			}
			return selectedPawn.relations.DirectRelationExists(relationDef, otherPawn);
		}
	}
}
