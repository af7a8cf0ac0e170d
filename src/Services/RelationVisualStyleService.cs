/*
 * Sorts the link between two pawns into one visual kind and maps each kind to a colour. Checks run
 * in a fixed priority order and the first match wins: spouse or fiancé, then lover, then
 * rival-type relations, then friend-type relations. After those come opinion-based fallbacks. Each
 * relation check looks at the direct relations stored on both pawns. Label borders use the same
 * colour as the line.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    public static class RelationVisualStyleService
    {
        /// <summary>
        /// Alphas just below 1 leave lines and borders slightly translucent.
        /// </summary>
        private static readonly Color NeutralColor = new Color(0.56f, 0.59f, 0.64f, 0.96f);
        private static readonly Color FriendColor = new Color(0.22f, 0.80f, 0.36f, 0.98f);
        private static readonly Color LoverColor = new Color(0.96f, 0.62f, 0.74f, 0.98f);
        private static readonly Color SpouseColor = new Color(0.95f, 0.24f, 0.58f, 0.98f);
        private static readonly Color RivalColor = new Color(0.86f, 0.24f, 0.24f, 0.98f);

        /// <summary>
        /// Because the order is fixed, a pair that is both spouse and rival shows as Spouse, and a
        /// pair that is both rival and friend shows as Rival.
        /// </summary>
        public static RelationVisualKind GetRelationVisualKind(
            Pawn selectedPawn,
            Pawn otherPawn,
            int selectedToOther,
            int otherToSelected)
        {
            // Without a relations tracker on the selected pawn, the opinion fallbacks are not
            // reached either.
            if (selectedPawn?.relations == null || otherPawn == null)
            {
                return RelationVisualKind.Neutral;
            }

            if (HasDirectRelation(selectedPawn, otherPawn, PawnRelationDefOf.Spouse) ||
                HasDirectRelation(selectedPawn, otherPawn, PawnRelationDefOf.Fiance))
            {
                return RelationVisualKind.Spouse;
            }

            if (HasDirectRelation(selectedPawn, otherPawn, PawnRelationDefOf.Lover))
            {
                return RelationVisualKind.Lover;
            }

            // A named def that does not exist resolves to null and simply fails its check. The
            // keyword match then catches any relation def whose name contains these words,
            // ignoring case.
            if (HasDirectRelationByDefName(selectedPawn, otherPawn, "Rival") ||
                HasDirectRelationByDefName(selectedPawn, otherPawn, "Enemy") ||
                HasDirectRelationByDefName(selectedPawn, otherPawn, "Nemesis") ||
                HasNameMatchedRelation(selectedPawn, otherPawn, "rival", "enemy", "nemesis"))
            {
                return RelationVisualKind.Rival;
            }

            if (HasDirectRelationByDefName(selectedPawn, otherPawn, "Friend") ||
                HasNameMatchedRelation(selectedPawn, otherPawn, "friend"))
            {
                return RelationVisualKind.Friend;
            }

            // Rival wins if either side's opinion is -25 or lower, and this is tested before
            // Friend. For example, opinions of 40 and -30 give Rival. Opinions of 30 and 0 give
            // Friend.
            int lowerOpinion = System.Math.Min(selectedToOther, otherToSelected);
            if (lowerOpinion <= RelationViewSettings.RivalOpinionFallbackThreshold)
            {
                return RelationVisualKind.Rival;
            }

            int higherOpinion = System.Math.Max(selectedToOther, otherToSelected);
            if (higherOpinion >= RelationViewSettings.FriendOpinionFallbackThreshold)
            {
                return RelationVisualKind.Friend;
            }

            return RelationVisualKind.Neutral;
        }

        public static Color GetLineColor(RelationVisualKind kind)
        {
            return kind switch
            {
                RelationVisualKind.Spouse => SpouseColor,
                RelationVisualKind.Lover => LoverColor,
                RelationVisualKind.Rival => RivalColor,
                RelationVisualKind.Friend => FriendColor,
                _ => NeutralColor
            };
        }

        public static Color GetLabelBorderColor(RelationVisualKind kind)
        {
            return GetLineColor(kind);
        }

        /// <summary>
        /// A direct relation may be stored on either pawn, so both directions are checked. A
        /// missing tracker on the second pawn only skips the reverse check.
        /// </summary>
        private static bool HasDirectRelation(Pawn pawnA, Pawn pawnB, PawnRelationDef relationDef)
        {
            if (pawnA?.relations == null || pawnB == null || relationDef == null)
            {
                return false;
            }

            return pawnA.relations.DirectRelationExists(relationDef, pawnB) ||
                   (pawnB.relations != null && pawnB.relations.DirectRelationExists(relationDef, pawnA));
        }

        private static bool HasDirectRelationByDefName(Pawn pawnA, Pawn pawnB, string relationDefName)
        {
            if (string.IsNullOrWhiteSpace(relationDefName))
            {
                return false;
            }

            // GetNamedSilentFail returns null without logging when no def has this name.
            PawnRelationDef relationDef = DefDatabase<PawnRelationDef>.GetNamedSilentFail(relationDefName);
            return HasDirectRelation(pawnA, pawnB, relationDef);
        }

        private static bool HasNameMatchedRelation(Pawn pawnA, Pawn pawnB, params string[] keywords)
        {
            if (pawnA?.relations == null || pawnB == null || keywords == null || keywords.Length == 0)
            {
                return false;
            }

            return HasNameMatchedRelationOneWay(pawnA, pawnB, keywords) ||
                   HasNameMatchedRelationOneWay(pawnB, pawnA, keywords);
        }

        /// <summary>
        /// Substring match against each relation's defName, restricted to relations that point at
        /// the target pawn. Blank keywords and blank def names are skipped.
        /// </summary>
        private static bool HasNameMatchedRelationOneWay(Pawn sourcePawn, Pawn targetPawn, string[] keywords)
        {
            if (sourcePawn?.relations == null || targetPawn == null)
            {
                return false;
            }

            for (int i = 0; i < sourcePawn.relations.DirectRelations.Count; i++)
            {
                DirectPawnRelation relation = sourcePawn.relations.DirectRelations[i];
                if (relation.otherPawn != targetPawn)
                {
                    continue;
                }

                string defName = relation.def?.defName;
                if (string.IsNullOrWhiteSpace(defName))
                {
                    continue;
                }

                for (int j = 0; j < keywords.Length; j++)
                {
                    string keyword = keywords[j];
                    if (!string.IsNullOrWhiteSpace(keyword) &&
                        defName.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
