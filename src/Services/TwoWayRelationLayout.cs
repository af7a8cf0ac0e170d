/*
 * Immutable value holding the two arrows between a pair of pawns and the preferred center of each
 * arrow's opinion label. The renderer reads each arrow's start and end to get the line direction
 * when pushing a label aside.
 */
using UnityEngine;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    public readonly struct TwoWayRelationLayout
    {
        public TwoWayRelationLayout(Vector2 selectedToOtherStart, Vector2 selectedToOtherEnd, Vector2 otherToSelectedStart, Vector2 otherToSelectedEnd, Vector2 selectedToOtherLabelCenter, Vector2 otherToSelectedLabelCenter)
        {
            SelectedToOtherStart = selectedToOtherStart;
            SelectedToOtherEnd = selectedToOtherEnd;
            OtherToSelectedStart = otherToSelectedStart;
            OtherToSelectedEnd = otherToSelectedEnd;
            SelectedToOtherLabelCenter = selectedToOtherLabelCenter;
            OtherToSelectedLabelCenter = otherToSelectedLabelCenter;
        }

        public Vector2 SelectedToOtherStart { get; }
        public Vector2 SelectedToOtherEnd { get; }
        public Vector2 OtherToSelectedStart { get; }
        public Vector2 OtherToSelectedEnd { get; }
        /// <summary>
        /// The first spot tried for a label. The renderer falls back to nearby positions when this
        /// one is covered.
        /// </summary>
        public Vector2 SelectedToOtherLabelCenter { get; }
        public Vector2 OtherToSelectedLabelCenter { get; }
    }
}
