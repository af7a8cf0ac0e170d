/*
 * Reads how two pawns feel about each other, in both directions, from their relations trackers,
 * and turns those numbers into display pieces: a colour, a signed text, a combined strength and a
 * tooltip. A missing pawn or tracker counts as opinion 0 and never raises an error.
 */
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    /// <summary>
    /// Immutable result holding both directions of opinion for one pair of pawns.
    /// </summary>
    public readonly struct RelationOpinionPair
    {
        public RelationOpinionPair(int selectedToOther, int otherToSelected)
        {
            SelectedToOther = selectedToOther;
            OtherToSelected = otherToSelected;
        }

        public int SelectedToOther { get; }
        public int OtherToSelected { get; }
    }

    public static class RelationOpinionService
    {
        public static RelationOpinionPair GetOpinionPair(Pawn selectedPawn, Pawn otherPawn)
        {
            if (selectedPawn == null || otherPawn == null)
            {
                return new RelationOpinionPair(0, 0);
            }

            int selectedToOther = GetOpinionValue(selectedPawn, otherPawn);
            int otherToSelected = GetOpinionValue(otherPawn, selectedPawn);

            return new RelationOpinionPair(selectedToOther, otherToSelected);
        }

        /// <summary>
        /// Thresholds are inclusive. 5 or more gives green, -5 or less gives red, and -4 through 4
        /// gives grey.
        /// </summary>
        public static Color GetOpinionColor(int opinionValue)
        {
            if (opinionValue >= RelationViewSettings.PositiveOpinionThreshold)
            {
                return new Color(0.38f, 0.82f, 0.42f);
            }

            if (opinionValue <= RelationViewSettings.NegativeOpinionThreshold)
            {
                return new Color(0.88f, 0.34f, 0.34f);
            }

            return new Color(0.72f, 0.72f, 0.72f);
        }

        /// <summary>
        /// Positive values get an explicit sign: 7 becomes "+7", while 0 and -3 print as "0" and
        /// "-3".
        /// </summary>
        public static string FormatOpinionValue(int opinionValue)
        {
            if (opinionValue > 0)
            {
                return "+" + opinionValue;
            }

            return opinionValue.ToString();
        }

        /// <summary>
        /// Magnitude of the tie whatever its sign. Opinions of +10 and -15 give a strength of 25.
        /// </summary>
        public static int GetOpinionStrength(Pawn selectedPawn, Pawn otherPawn)
        {
            RelationOpinionPair pair = GetOpinionPair(selectedPawn, otherPawn);
            return Mathf.Abs(pair.SelectedToOther) + Mathf.Abs(pair.OtherToSelected);
        }

        public static string BuildOpinionTooltip(Pawn sourcePawn, Pawn targetPawn)
        {
            // Read before the null check, because GetOpinionValue itself tolerates null and yields
            // 0 for the fallback text.
            int opinion = GetOpinionValue(sourcePawn, targetPawn);
            if (sourcePawn == null || targetPawn == null)
            {
                return "BRV_OpinionTooltipFallback".Translate("?", "?", FormatOpinionValue(opinion));
            }

            // Any exception from the game's explanation, or an empty explanation, drops through to
            // the translated fallback that uses short names.
            try
            {
                string explanation = sourcePawn.relations?.OpinionExplanation(targetPawn);
                if (!string.IsNullOrWhiteSpace(explanation))
                {
                    return explanation;
                }
            }
            catch
            {
            }

            return "BRV_OpinionTooltipFallback".Translate(
                sourcePawn.LabelShortCap,
                targetPawn.LabelShortCap,
                FormatOpinionValue(opinion));
        }

        private static int GetOpinionValue(Pawn sourcePawn, Pawn targetPawn)
        {
            if (sourcePawn?.relations == null || targetPawn == null)
            {
                return 0;
            }

            return sourcePawn.relations.OpinionOf(targetPawn);
        }
    }
}
