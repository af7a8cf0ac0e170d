/*
 * Computes and draws a pair of opposite arrows between the selected node and one other node in the
 * relation graph. BuildLayout turns the two node rectangles and their label rectangles into a
 * TwoWayRelationLayout. It finds where the straight line between the node centres leaves each
 * node's connection bounds, then shifts the outgoing arrow to one side of that line and the return
 * arrow to the other, each with a label anchor further out on its own side. DrawTwoWayConnection
 * takes that layout and draws each arrow as a shortened line plus a filled head. Nothing is
 * cached, so a layout is built and drawn in the same pass.
 */
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    public static class RelationGraphDrawer
    {
        /// <summary>
        /// Vertical slack, in pixels, within which two node centres count as level, so that labels
        /// are left out of the connection bounds.
        /// </summary>
        private const float AxisAlignmentTolerance = 0.5f;
        /// <summary>
        /// Spacing between the line slices that fill an arrow head, and also the thickness of each
        /// slice, so neighbouring slices meet with no gaps.
        /// </summary>
        private const float ArrowFillStep = 0.75f;

        public static TwoWayRelationLayout BuildLayout(
            Rect selectedRect,
            Rect selectedLabelRect,
            Rect otherRect,
            Rect otherLabelRect)
        {
            Vector2 center = selectedRect.center;
            Vector2 dir = (otherRect.center - center).normalized;
            // Coincident centres normalise to zero, so the arrows fall back to pointing right
            // instead of collapsing onto one point.
            if (dir == Vector2.zero)
            {
                dir = Vector2.right;
            }

            // Direction rotated 90 degrees. The outgoing arrow sits 12 px along it and the return
            // arrow 12 px against it, so the two never overlap.
            Vector2 normal = new Vector2(-dir.y, dir.x);
            Rect selectedConnectionBounds = BuildSelectedConnectionBounds(
                selectedRect,
                selectedLabelRect,
                otherRect);
            Rect otherConnectionBounds = BuildOtherConnectionBounds(
                selectedRect,
                otherRect,
                otherLabelRect);
            Vector2 selectedEdge = GetRectEdgePoint(selectedConnectionBounds, dir);
            Vector2 otherEdge = GetRectEdgePoint(otherConnectionBounds, dir * -1f);

            // Each arrow starts 6 px past its source edge and stops 8 px short of its target edge,
            // which leaves room for the head to end before the node.
            Vector2 selectedToOtherStart = selectedEdge + dir * RelationViewSettings.TwoWayStartOutset + normal * RelationViewSettings.TwoWayLineOffset;
            Vector2 selectedToOtherEnd = otherEdge - dir * RelationViewSettings.TwoWayEndInset + normal * RelationViewSettings.TwoWayLineOffset;
            Vector2 otherToSelectedStart = otherEdge - dir * RelationViewSettings.TwoWayStartOutset - normal * RelationViewSettings.TwoWayLineOffset;
            Vector2 otherToSelectedEnd = selectedEdge + dir * RelationViewSettings.TwoWayEndInset - normal * RelationViewSettings.TwoWayLineOffset;

            // Each label sits 32 px beyond the midpoint of its own arrow, on that arrow's side, so
            // the two opinion labels land on opposite sides.
            Vector2 selectedToOtherLabel =
                Vector2.Lerp(selectedToOtherStart, selectedToOtherEnd, 0.5f) + normal * RelationViewSettings.TwoWayLabelOffset;
            Vector2 otherToSelectedLabel =
                Vector2.Lerp(otherToSelectedStart, otherToSelectedEnd, 0.5f) - normal * RelationViewSettings.TwoWayLabelOffset;

            return new TwoWayRelationLayout(
                selectedToOtherStart,
                selectedToOtherEnd,
                otherToSelectedStart,
                otherToSelectedEnd,
                selectedToOtherLabel,
                otherToSelectedLabel);
        }

        /// <summary>
        /// GUI y grows downward. When the other node is above or level with the selected node
        /// (within 0.5 px), the bare portrait rect is used. When it is lower, the selected node's
        /// label is merged in and padded by 4 px, so the line starts beyond the label and not
        /// through it.
        /// </summary>
        private static Rect BuildSelectedConnectionBounds(Rect selectedRect, Rect selectedLabelRect, Rect otherRect)
        {
            if (otherRect.center.y <= selectedRect.center.y + AxisAlignmentTolerance)
            {
                return selectedRect;
            }

            return ExpandRect(UnionRects(selectedRect, selectedLabelRect), RelationViewSettings.CenterNodeLabelLineClearance);
        }

        /// <summary>
        /// Mirror of the selected-side rule: the other node's label is merged in and padded only
        /// when that node lies above the selected one by more than 0.5 px.
        /// </summary>
        private static Rect BuildOtherConnectionBounds(Rect selectedRect, Rect otherRect, Rect otherLabelRect)
        {
            if (otherRect.center.y >= selectedRect.center.y - AxisAlignmentTolerance)
            {
                return otherRect;
            }

            return ExpandRect(UnionRects(otherRect, otherLabelRect), RelationViewSettings.TopNodeLabelLineClearance);
        }

        private static Rect UnionRects(Rect first, Rect second)
        {
            float xMin = Mathf.Min(first.xMin, second.xMin);
            float yMin = Mathf.Min(first.yMin, second.yMin);
            float xMax = Mathf.Max(first.xMax, second.xMax);
            float yMax = Mathf.Max(first.yMax, second.yMax);
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        private static Rect ExpandRect(Rect rect, float amount)
        {
            return Rect.MinMaxRect(
                rect.xMin - amount,
                rect.yMin - amount,
                rect.xMax + amount,
                rect.yMax + amount);
        }

        public static void DrawTwoWayConnection(TwoWayRelationLayout layout, Color lineColor)
        {
            DrawArrowBody(layout.SelectedToOtherStart, layout.SelectedToOtherEnd, RelationViewSettings.TwoWayLineThickness, lineColor);
            DrawArrowHead(layout.SelectedToOtherStart, layout.SelectedToOtherEnd, RelationViewSettings.TwoWayArrowLength, RelationViewSettings.TwoWayArrowAngle, lineColor);

            DrawArrowBody(layout.OtherToSelectedStart, layout.OtherToSelectedEnd, RelationViewSettings.TwoWayLineThickness, lineColor);
            DrawArrowHead(layout.OtherToSelectedStart, layout.OtherToSelectedEnd, RelationViewSettings.TwoWayArrowLength, RelationViewSettings.TwoWayArrowAngle, lineColor);
        }

        /// <summary>
        /// Casts a ray from the rect centre and returns the point where it first crosses a side.
        /// For each axis the distance is half-size divided by the direction component, and the
        /// smaller one wins. Example: a 40x20 rect with direction (0.6, 0.8) gives tx = 33.3 and ty
        /// = 12.5, so the point lies 12.5 along the ray, on the bottom edge. A zero component
        /// yields MaxValue, so that axis is never chosen.
        /// </summary>
        private static Vector2 GetRectEdgePoint(Rect rect, Vector2 direction)
        {
            Vector2 center = rect.center;
            Vector2 halfSize = rect.size * 0.5f;

            float tx = Mathf.Approximately(direction.x, 0f)
                ? float.MaxValue
                : halfSize.x / Mathf.Abs(direction.x);
            float ty = Mathf.Approximately(direction.y, 0f)
                ? float.MaxValue
                : halfSize.y / Mathf.Abs(direction.y);

            float distance = Mathf.Min(tx, ty);
            return center + direction * distance;
        }

        private static void DrawArrowHead(Vector2 start, Vector2 end, float length, float angleDegrees, Color color)
        {
            Vector2 direction = (end - start).normalized;
            if (direction == Vector2.zero)
            {
                return;
            }

            Vector2 normal = new Vector2(-direction.y, direction.x);
            Vector2 baseCenter = end - direction * length;
            // Half-width of the head base at the given angle: tan(30°) * 8 ≈ 4.62 px.
            float halfWidth = Mathf.Tan(angleDegrees * Mathf.Deg2Rad) * length;
            DrawFilledArrowTriangle(baseCenter, end, normal, halfWidth, color);
        }

        private static void DrawArrowBody(Vector2 start, Vector2 end, float lineThickness, Color color)
        {
            Vector2 delta = end - start;
            float distance = delta.magnitude;
            if (distance <= 0.01f)
            {
                return;
            }

            Vector2 direction = delta / distance;
            // The shaft stops 8 px before the end, which matches the head length drawn in
            // DrawTwoWayConnection, so the line does not poke through the tip. Example: a 100 px
            // arrow gets a 92 px shaft.
            float lineLength = Mathf.Max(0f, distance - RelationViewSettings.TwoWayArrowLength);
            Vector2 lineEnd = start + direction * lineLength;

            DrawLine(start, lineEnd, lineThickness, color);
        }

        /// <summary>
        /// Fills the triangle with perpendicular line slices stepped from base to tip, each
        /// narrower in proportion to its distance along. For an 8 px head, steps = ceil(8 / 0.75) =
        /// 11, which gives 12 slices. The last slice has zero width and is skipped by DrawLine. At
        /// least two steps are always used.
        /// </summary>
        private static void DrawFilledArrowTriangle(
            Vector2 baseCenter,
            Vector2 tip,
            Vector2 normal,
            float halfWidth,
            Color color)
        {
            float length = (tip - baseCenter).magnitude;
            int steps = Mathf.Max(2, Mathf.CeilToInt(length / ArrowFillStep));
            float sliceThickness = Mathf.Max(0.5f, ArrowFillStep);

            for (int i = 0; i <= steps; i++)
            {
                float t = i / (float)steps;
                Vector2 center = Vector2.Lerp(baseCenter, tip, t);
                float currentHalfWidth = halfWidth * (1f - t);
                Vector2 start = center - normal * currentHalfWidth;
                Vector2 end = center + normal * currentHalfWidth;
                DrawLine(start, end, sliceThickness, color);
            }
        }

        /// <summary>
        /// Segments of length 0.01 px or less are skipped before reaching Widgets.DrawLine.
        /// </summary>
        private static void DrawLine(Vector2 start, Vector2 end, float thickness, Color color)
        {
            if ((end - start).sqrMagnitude <= 0.0001f)
            {
                return;
            }

            Widgets.DrawLine(start, end, color, thickness);
        }
    }
}
