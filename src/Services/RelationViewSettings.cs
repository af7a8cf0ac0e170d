/*
 * Shared enums and tuning constants for the relation view. Services read its thresholds,
 * clearances and tab size from here.
 */
namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    public enum RelationDisplaySortMode
    {
        /// <summary>
        /// Only one sort mode exists.
        /// </summary>
        RelationPriorityThenOpinion
    }

    public enum RelationVisualKind
    {
        /// <summary>
        /// Listed first, so default(RelationVisualKind) is Neutral.
        /// </summary>
        Neutral,
        Friend,
        Lover,
        Spouse,
        Rival
    }

    public static class RelationViewSettings
    {
        /// <summary>
        /// Minimum tab size. The Social tab patch enlarges the tab to at least this but never
        /// shrinks it.
        /// </summary>
        public const float SocialTabTargetWidth = 760f;
        public const float SocialTabTargetHeight = 560f;
        public const float SocialTabOuterPadding = 6f;
        public const float SocialTabHeaderHeight = 30f;
        public const float SocialTabHeaderTopGap = 4f;
        public const float SocialTabHeaderRightReserve = 40f;
        public const float SocialTabBodyPadding = 8f;
        public const float SocialTabGraphPadding = 2f;

        public const int MaxDisplayedOtherPawns = 12;
        /// <summary>
        /// Inclusive limits used to colour opinion values green or red.
        /// </summary>
        public const int PositiveOpinionThreshold = 5;
        public const int NegativeOpinionThreshold = -5;

        public const float CenterPawnPortraitSize = 56f;
        public const float OtherPawnPortraitSize = 42f;
        public const float NodeLabelHeight = 20f;
        public const float NodeSpacing = 8f;

        public const float OneTargetCenterXRatio = 0.38f;
        public const float OneTargetOtherXRatio = 0.74f;
        public const float TwoTargetsLeftXRatio = 0.24f;
        public const float TwoTargetsRightXRatio = 0.76f;

        public const float CircularRadiusPaddingX = 20f;
        public const float CircularRadiusPaddingY = 26f;

        public const float TwoWayLineOffset = 12f;
        public const float TwoWayLabelOffset = 32f;
        public const float TwoWayStartOutset = 6f;
        public const float TwoWayEndInset = 8f;
        public const float TwoWayArrowLength = 8f;
        public const float TwoWayArrowAngle = 30f;
        public const float TwoWayLineThickness = 1.6f;
        /// <summary>
        /// Padding added around a node plus its label when that label is included in the connection
        /// bounds.
        /// </summary>
        public const float CenterNodeLabelLineClearance = 4f;
        public const float TopNodeLabelLineClearance = 4f;

        /// <summary>
        /// Compared against the higher and the lower of the two opinions when no named relation
        /// decides the kind. Rival is tested first.
        /// </summary>
        public const int FriendOpinionFallbackThreshold = 25;
        public const int RivalOpinionFallbackThreshold = -25;

        public const float OpinionLabelHeight = 18f;
        public const float OpinionLabelMinWidth = 34f;
        public const float OpinionLabelHorizontalPadding = 4f;
        public const float OpinionLabelBackgroundAlpha = 0.88f;
        public const float OpinionLabelBorderThickness = 1f;
        public const float OpinionLabelCollisionPadding = 3f;
        public const float OpinionLabelCollisionStep = 14f;
        public const int OpinionLabelCollisionRadialSteps = 5;
        public const int OpinionLabelCollisionTangentSteps = 2;

        public const RelationDisplaySortMode DefaultSortMode = RelationDisplaySortMode.RelationPriorityThenOpinion;
    }
}
