/*
 * Draws a relationship map for one pawn. The renderer picks up to 12 pawns with a nonzero opinion
 * in either direction when it is built, so that set stays fixed while the dialog is open. Each
 * draw lays out the center node, then places the others: fixed spots for one or two pawns, or an
 * ellipse for more. It then draws every line, then the opinion labels, then the nodes on top.
 * Opinion labels share one list of occupied rects. The list starts with every node's click area
 * and grows as each label is placed, so later labels steer around nodes and earlier labels.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;
using Galteren.RimWorld.TwoWayRelationsView.Services;

namespace Galteren.RimWorld.TwoWayRelationsView.UI
{
	/// <summary>
	/// Hosts the renderer in a fixed-size window. A null pawn gets a message instead of the graph.
	/// </summary>
	public sealed class Dialog_TwoWayRelations : Window
	{
		private readonly Pawn selectedPawn;
		/// <summary>
		/// Built once per dialog, so the pawn list it computes is not refreshed while the window
		/// stays open.
		/// </summary>
		private readonly SocialTabRelationsGraphRenderer graphRenderer;

		public Dialog_TwoWayRelations(Pawn pawn)
		{
			selectedPawn = pawn;
			graphRenderer = new SocialTabRelationsGraphRenderer(selectedPawn);
			doCloseX = true;
			closeOnAccept = false;
			closeOnClickedOutside = false;
			absorbInputAroundWindow = true;
			optionalTitle = "BRV_RelationsViewTitle".Translate();
		}

		public override Vector2 InitialSize => new Vector2(720f, 480f);

		public override void DoWindowContents(Rect inRect)
		{
			if (selectedPawn == null)
			{
				Widgets.Label(inRect, "BRV_RelationsViewNoTarget".Translate());
				return;
			}
			graphRenderer.DrawInTab(inRect);
		}
	}

	public sealed class SocialTabRelationsGraphRenderer
	{
		private readonly Pawn selectedPawn;
		/// <summary>
		/// Ordered by relation priority, then by opinion strength, and capped at 12 entries.
		/// </summary>
		private readonly List<Pawn> displayedPawns;
		/// <summary>
		/// Degrees within which an angle is snapped to an exact axis offset, so cos/sin rounding
		/// leaves no tiny stray component.
		/// </summary>
		private const float CardinalAngleTolerance = 0.001f;

		public SocialTabRelationsGraphRenderer(Pawn pawn)
		{
			selectedPawn = pawn;
			displayedPawns = PawnRelationDisplayUtil.GetDisplayPawns(selectedPawn, RelationViewSettings.MaxDisplayedOtherPawns);
		}

		/// <summary>
		/// The header is 30 tall and 40 narrower than the content. The preview fills the rest below
		/// a 4 px gap: a 688x448 content rect gives a 688x414 preview.
		/// </summary>
		public void DrawInTab(Rect tabRect)
		{
			Rect contentRect = tabRect.ContractedBy(RelationViewSettings.SocialTabOuterPadding);
			Rect headerRect = new Rect(contentRect.x, contentRect.y, contentRect.width - RelationViewSettings.SocialTabHeaderRightReserve, RelationViewSettings.SocialTabHeaderHeight);
			Widgets.Label(headerRect, BuildHeaderText());
			Rect previewRect = new Rect(contentRect.x, headerRect.yMax + RelationViewSettings.SocialTabHeaderTopGap, contentRect.width, contentRect.height - headerRect.height - RelationViewSettings.SocialTabHeaderTopGap);
			Widgets.DrawMenuSection(previewRect);
			DrawRelationPreview(previewRect.ContractedBy(RelationViewSettings.SocialTabBodyPadding));
		}

		private string BuildHeaderText()
		{
			if (selectedPawn == null)
			{
				return "BRV_RelationsGraphHeaderNoTarget".Translate();
			}
			return "BRV_RelationsGraphHeader".Translate(selectedPawn.LabelShortCap, displayedPawns.Count);
		}

		/// <summary>
		/// Lines and labels are painted before the nodes, so portraits and names cover the line
		/// ends.
		/// </summary>
		private void DrawRelationPreview(Rect contentRect)
		{
			if (selectedPawn == null)
			{
				Widgets.Label(contentRect, "BRV_NoCenterPawnMessage".Translate());
				return;
			}
			Rect graphRect = contentRect.ContractedBy(RelationViewSettings.SocialTabGraphPadding);
			PawnNodeLayout centerNodeLayout = BuildCenterNode(graphRect, displayedPawns.Count);
			List<PawnNodeLayout> otherNodeLayouts = BuildOtherNodeLayouts(graphRect, centerNodeLayout);
			DrawConnections(graphRect, centerNodeLayout, otherNodeLayouts);
			DrawPawnNode(centerNodeLayout, true);
			for (int index = 0; index < otherNodeLayouts.Count; index++)
			{
				DrawPawnNode(otherNodeLayouts[index], false);
			}
		}

		/// <summary>
		/// With exactly one other pawn, the center moves to 38% of the width and the other goes to
		/// 74%, so the pair is spread across the rect. In every other case the center stays at the
		/// rect's middle. The center portrait is 56 px; others are 42.
		/// </summary>
		private PawnNodeLayout BuildCenterNode(Rect graphRect, int otherCount)
		{
			Vector2 centerPosition = graphRect.center;
			if (otherCount == 1)
			{
				centerPosition.x = graphRect.x + graphRect.width * RelationViewSettings.OneTargetCenterXRatio;
			}
			return BuildNodeLayout(selectedPawn, centerPosition, RelationViewSettings.CenterPawnPortraitSize, graphRect);
		}

		/// <summary>
		/// For three or more pawns, the ellipse radii are at least 140x120, otherwise half the rect
		/// minus a margin. The first pawn starts at -90 degrees, which is straight above the center
		/// because GUI y grows downward. With 4 pawns the step is 90, giving top, right, bottom and
		/// left. When the minimum radii exceed the rect, BuildNodeLayout's clamping pushes nodes
		/// onto the edges.
		/// </summary>
		private List<PawnNodeLayout> BuildOtherNodeLayouts(Rect graphRect, PawnNodeLayout centerNode)
		{
			List<PawnNodeLayout> nodeLayouts = new List<PawnNodeLayout>();
			if (displayedPawns.Count == 0)
			{
				// With nobody to show, the message is drawn where the ring would be, and the empty
				// list means no lines or other nodes are drawn.
				Widgets.Label(new Rect(graphRect.x, graphRect.y, graphRect.width, 24f), "BRV_NoDisplayedPawns".Translate());
				return nodeLayouts;
			}
			if (displayedPawns.Count == 1)
			{
				Vector2 singlePosition = new Vector2(graphRect.x + graphRect.width * RelationViewSettings.OneTargetOtherXRatio, centerNode.PortraitRect.center.y);
				nodeLayouts.Add(BuildNodeLayout(displayedPawns[0], singlePosition, RelationViewSettings.OtherPawnPortraitSize, graphRect));
				return nodeLayouts;
			}
			if (displayedPawns.Count == 2)
			{
				float centerY = centerNode.PortraitRect.center.y;
				nodeLayouts.Add(BuildNodeLayout(displayedPawns[0], new Vector2(graphRect.x + graphRect.width * RelationViewSettings.TwoTargetsLeftXRatio, centerY), RelationViewSettings.OtherPawnPortraitSize, graphRect));
				nodeLayouts.Add(BuildNodeLayout(displayedPawns[1], new Vector2(graphRect.x + graphRect.width * RelationViewSettings.TwoTargetsRightXRatio, centerY), RelationViewSettings.OtherPawnPortraitSize, graphRect));
				return nodeLayouts;
			}
			float radiusX = Mathf.Max(140f, graphRect.width * 0.5f - RelationViewSettings.CircularRadiusPaddingX);
			float radiusY = Mathf.Max(120f, graphRect.height * 0.5f - RelationViewSettings.CircularRadiusPaddingY);
			float step = 360f / displayedPawns.Count;
			float startDegrees = -90f;
			for (int index = 0; index < displayedPawns.Count; index++)
			{
				Vector2 offset = BuildCircularOffset(startDegrees + step * index, radiusX, radiusY);
				Vector2 centerPosition = centerNode.PortraitRect.center + offset;
				nodeLayouts.Add(BuildNodeLayout(displayedPawns[index], centerPosition, RelationViewSettings.OtherPawnPortraitSize, graphRect));
			}
			return nodeLayouts;
		}

		/// <summary>
		/// Repeat maps the angle into 0 to 360, so -90 becomes 270 and snaps to (0, -radiusY). The
		/// general path uses the raw angle, which gives the same result because cos and sin are
		/// periodic. The check near 360 catches values just under a full turn.
		/// </summary>
		private static Vector2 BuildCircularOffset(float angleDegrees, float radiusX, float radiusY)
		{
			float normalizedAngle = Mathf.Repeat(angleDegrees, 360f);
			if (Mathf.Abs(normalizedAngle) <= CardinalAngleTolerance || Mathf.Abs(normalizedAngle - 360f) <= CardinalAngleTolerance)
			{
				return new Vector2(radiusX, 0f);
			}
			if (Mathf.Abs(normalizedAngle - 90f) <= CardinalAngleTolerance)
			{
				return new Vector2(0f, radiusY);
			}
			if (Mathf.Abs(normalizedAngle - 180f) <= CardinalAngleTolerance)
			{
				return new Vector2(-radiusX, 0f);
			}
			if (Mathf.Abs(normalizedAngle - 270f) <= CardinalAngleTolerance)
			{
				return new Vector2(0f, -radiusY);
			}
			float radians = angleDegrees * Mathf.Deg2Rad;
			return new Vector2(Mathf.Cos(radians) * radiusX, Mathf.Sin(radians) * radiusY);
		}

		/// <summary>
		/// Clamps the node so its portrait top and label bottom stay inside graphRect, using the
		/// label width horizontally because the label can be wider than the portrait. For a 42 px
		/// portrait, labelWidth is max(72, 66) = 72 and nodeHeight is 70. The center x then stays
		/// in [x+36, xMax-36] and the center y in [y+21, yMax-49].
		/// </summary>
		private PawnNodeLayout BuildNodeLayout(Pawn pawn, Vector2 centerPosition, float portraitSize, Rect graphRect)
		{
			float halfPortraitSize = portraitSize * 0.5f;
			float labelWidth = Mathf.Max(72f, portraitSize + 24f);
			float nodeHeight = portraitSize + RelationViewSettings.NodeSpacing + RelationViewSettings.NodeLabelHeight;
			float minCenterX = graphRect.x + labelWidth * 0.5f;
			float maxCenterX = graphRect.xMax - labelWidth * 0.5f;
			float minCenterY = graphRect.y + halfPortraitSize;
			float maxCenterY = graphRect.yMax - (nodeHeight - halfPortraitSize);
			Vector2 clampedCenter = new Vector2(Mathf.Clamp(centerPosition.x, minCenterX, maxCenterX), Mathf.Clamp(centerPosition.y, minCenterY, maxCenterY));
			Rect portraitRect = new Rect(clampedCenter.x - halfPortraitSize, clampedCenter.y - halfPortraitSize, portraitSize, portraitSize);
			Rect labelRect = new Rect(clampedCenter.x - labelWidth * 0.5f, portraitRect.yMax + RelationViewSettings.NodeSpacing, labelWidth, RelationViewSettings.NodeLabelHeight);
			return new PawnNodeLayout(pawn, portraitRect, labelRect);
		}

		/// <summary>
		/// Every line is drawn in a first pass and its data collected. Labels follow in a second
		/// pass so they paint over all lines, not only their own.
		/// </summary>
		private void DrawConnections(Rect graphRect, PawnNodeLayout centerNode, List<PawnNodeLayout> otherNodes)
		{
			List<RelationDrawData> relations = new List<RelationDrawData>();
			for (int index = 0; index < otherNodes.Count; index++)
			{
				PawnNodeLayout otherNode = otherNodes[index];
				RelationOpinionPair opinions = RelationOpinionService.GetOpinionPair(selectedPawn, otherNode.Pawn);
				RelationVisualKind relationKind = RelationVisualStyleService.GetRelationVisualKind(selectedPawn, otherNode.Pawn, opinions.SelectedToOther, opinions.OtherToSelected);
				Color lineColor = RelationVisualStyleService.GetLineColor(relationKind);
				Color labelBorderColor = RelationVisualStyleService.GetLabelBorderColor(relationKind);
				TwoWayRelationLayout layout = RelationGraphDrawer.BuildLayout(centerNode.PortraitRect, centerNode.LabelRect, otherNode.PortraitRect, otherNode.LabelRect);
				RelationGraphDrawer.DrawTwoWayConnection(layout, lineColor);
				relations.Add(new RelationDrawData(layout, otherNode.Pawn, opinions, labelBorderColor));
			}
			List<Rect> occupiedRects = BuildInitialOpinionLabelObstacles(centerNode, otherNodes);
			for (int index = 0; index < relations.Count; index++)
			{
				DrawOpinionLabels(graphRect, relations[index], occupiedRects);
			}
		}

		private void DrawOpinionLabels(Rect graphRect, RelationDrawData relationData, List<Rect> occupiedRects)
		{
			TwoWayRelationLayout layout = relationData.Layout;
			DrawOpinionLabelIfNonZero(graphRect, layout.SelectedToOtherStart, layout.SelectedToOtherEnd, layout.SelectedToOtherLabelCenter, selectedPawn, relationData.OtherPawn, relationData.Opinions.SelectedToOther, relationData.LabelBorderColor, occupiedRects);
			DrawOpinionLabelIfNonZero(graphRect, layout.OtherToSelectedStart, layout.OtherToSelectedEnd, layout.OtherToSelectedLabelCenter, relationData.OtherPawn, selectedPawn, relationData.Opinions.OtherToSelected, relationData.LabelBorderColor, occupiedRects);
		}

		/// <summary>
		/// A zero score gets no label or tooltip. The placed rect is reserved only after drawing,
		/// so each later label avoids it.
		/// </summary>
		private void DrawOpinionLabelIfNonZero(Rect graphRect, Vector2 lineStart, Vector2 lineEnd, Vector2 preferredCenter, Pawn sourcePawn, Pawn targetPawn, int opinionValue, Color borderColor, List<Rect> occupiedRects)
		{
			if (opinionValue == 0)
			{
				return;
			}
			string label = RelationOpinionService.FormatOpinionValue(opinionValue);
			Rect labelRect = ResolveOpinionLabelRect(graphRect, lineStart, lineEnd, preferredCenter, label, occupiedRects);
			DrawOpinionLabel(labelRect, label, RelationOpinionService.GetOpinionColor(opinionValue), borderColor);
			TooltipHandler.TipRegion(labelRect, RelationOpinionService.BuildOpinionTooltip(sourcePawn, targetPawn));
			ReserveOpinionLabelRect(occupiedRects, labelRect);
		}

		/// <summary>
		/// Seeds the obstacles with every node's portrait-plus-label area, so no label is placed
		/// over a pawn.
		/// </summary>
		private static List<Rect> BuildInitialOpinionLabelObstacles(PawnNodeLayout centerNode, List<PawnNodeLayout> otherNodes)
		{
			List<Rect> occupiedRects = new List<Rect>();
			ReserveOpinionLabelRect(occupiedRects, BuildPawnNodeClickRect(centerNode));
			for (int index = 0; index < otherNodes.Count; index++)
			{
				ReserveOpinionLabelRect(occupiedRects, BuildPawnNodeClickRect(otherNodes[index]));
			}
			return occupiedRects;
		}

		/// <summary>
		/// Tries the preferred center first and returns it if it overlaps nothing. Otherwise it
		/// searches 6 push-out steps of 14 px away from the line, each with 5 along-line shifts (0,
		/// ±14, ±28), for 30 candidates. The first candidate with no overlap wins. Failing that,
		/// the fewest overlaps wins, with ties going to the smaller offset. Example: pushOut 2,
		/// alongSide 1, sign -1 gives an offset of outward*28 - line*14.
		/// </summary>
		private Rect ResolveOpinionLabelRect(Rect graphRect, Vector2 lineStart, Vector2 lineEnd, Vector2 preferredCenter, string label, List<Rect> occupiedRects)
		{
			Rect bounds = graphRect.ContractedBy(RelationViewSettings.OpinionLabelCollisionPadding);
			Vector2 lineDirection = lineEnd - lineStart;
			if (lineDirection.sqrMagnitude <= 0.0001f)
			{
				lineDirection = Vector2.right;
			}
			else
			{
				lineDirection.Normalize();
			}
			Vector2 lineCenter = Vector2.Lerp(lineStart, lineEnd, 0.5f);
			Vector2 outwardDirection = preferredCenter - lineCenter;
			// When the preferred center sits on the line's midpoint there is no outward hint, so
			// the perpendicular of the line is used instead.
			if (outwardDirection.sqrMagnitude <= 0.0001f)
			{
				outwardDirection = new Vector2(-lineDirection.y, lineDirection.x);
			}
			else
			{
				outwardDirection.Normalize();
			}
			Rect bestRect = ClampRectToBounds(BuildOpinionRect(preferredCenter, label), bounds);
			int bestOverlapCount = CountOverlaps(bestRect, occupiedRects);
			if (bestOverlapCount == 0)
			{
				return bestRect;
			}
			// Starting at 0 means a candidate that only ties the preferred spot's overlap count
			// never replaces it. Only strictly fewer overlaps do.
			float bestDistanceSquared = 0f;
			for (int pushOutStep = 0; pushOutStep <= RelationViewSettings.OpinionLabelCollisionRadialSteps; pushOutStep++)
			{
				for (int alongSide = 0; alongSide <= RelationViewSettings.OpinionLabelCollisionTangentSteps; alongSide++)
				{
					int sideStart = alongSide == 0 ? 0 : -1;
					int sideEnd = alongSide == 0 ? 0 : 1;
					// alongSide 0 runs once with sign 0. alongSide 1 and 2 step from -1 to 1 by 2,
					// so they try both sides of the line.
					for (int sideSign = sideStart; sideSign <= sideEnd; sideSign += 2)
					{
						Vector2 offset = outwardDirection * (RelationViewSettings.OpinionLabelCollisionStep * pushOutStep) + lineDirection * (RelationViewSettings.OpinionLabelCollisionStep * alongSide * sideSign);
						Rect candidateRect = ClampRectToBounds(BuildOpinionRect(preferredCenter + offset, label), bounds);
						int overlapCount = CountOverlaps(candidateRect, occupiedRects);
						float distanceSquared = offset.sqrMagnitude;
						if (overlapCount == 0)
						{
							return candidateRect;
						}
						if (overlapCount < bestOverlapCount || (overlapCount == bestOverlapCount && distanceSquared < bestDistanceSquared))
						{
							bestRect = candidateRect;
							bestOverlapCount = overlapCount;
							bestDistanceSquared = distanceSquared;
						}
					}
				}
			}
			return bestRect;
		}

		/// <summary>
		/// Measures with the Tiny font used when drawing, then restores the caller's font. The
		/// width is at least 34 or the text plus 8, and the height is 18.
		/// </summary>
		private Rect BuildOpinionRect(Vector2 centerPosition, string label)
		{
			GameFont previousFont = Text.Font;
			Text.Font = GameFont.Tiny;
			float measuredWidth = Text.CalcSize(label).x;
			Text.Font = previousFont;
			float rectWidth = Mathf.Max(RelationViewSettings.OpinionLabelMinWidth, measuredWidth + RelationViewSettings.OpinionLabelHorizontalPadding * 2f);
			return new Rect(centerPosition.x - rectWidth * 0.5f, centerPosition.y - RelationViewSettings.OpinionLabelHeight * 0.5f, rectWidth, RelationViewSettings.OpinionLabelHeight);
		}

		/// <summary>
		/// When bounds are smaller than the rect on an axis, the rect is pinned to the left or top
		/// edge instead of calling Clamp with a minimum above its maximum.
		/// </summary>
		private static Rect ClampRectToBounds(Rect rect, Rect bounds)
		{
			float clampedX = bounds.width <= rect.width ? bounds.x : Mathf.Clamp(rect.x, bounds.xMin, bounds.xMax - rect.width);
			float clampedY = bounds.height <= rect.height ? bounds.y : Mathf.Clamp(rect.y, bounds.yMin, bounds.yMax - rect.height);
			return new Rect(clampedX, clampedY, rect.width, rect.height);
		}

		private static int CountOverlaps(Rect rect, List<Rect> occupiedRects)
		{
			int overlapCount = 0;
			// Stored obstacles are already padded by 3, so the extra 3 here keeps roughly a 6 px
			// gap between a candidate and anything reserved.
			Rect paddedRect = ExpandRect(rect, RelationViewSettings.OpinionLabelCollisionPadding);
			for (int index = 0; index < occupiedRects.Count; index++)
			{
				if (paddedRect.Overlaps(occupiedRects[index]))
				{
					overlapCount++;
				}
			}
			return overlapCount;
		}

		private static void ReserveOpinionLabelRect(List<Rect> occupiedRects, Rect rect)
		{
			occupiedRects.Add(ExpandRect(rect, RelationViewSettings.OpinionLabelCollisionPadding));
		}

		private static Rect ExpandRect(Rect rect, float amount)
		{
			return Rect.MinMaxRect(rect.xMin - amount, rect.yMin - amount, rect.xMax + amount, rect.yMax + amount);
		}

		/// <summary>
		/// Draws a dark translucent box, a 1 px outline in the relation's border color, and
		/// centered Tiny text in the opinion color. GUI color, font and anchor are restored
		/// afterwards so later widgets are not affected.
		/// </summary>
		private void DrawOpinionLabel(Rect labelRect, string label, Color textColor, Color borderColor)
		{
			Color previousColor = GUI.color;
			GameFont previousFont = Text.Font;
			TextAnchor previousAnchor = Text.Anchor;
			GUI.color = new Color(0.06f, 0.06f, 0.06f, RelationViewSettings.OpinionLabelBackgroundAlpha);
			Widgets.DrawBoxSolid(labelRect, GUI.color);
			DrawRectOutline(labelRect, RelationViewSettings.OpinionLabelBorderThickness, borderColor);
			Text.Anchor = TextAnchor.MiddleCenter;
			Text.Font = GameFont.Tiny;
			GUI.color = textColor;
			Widgets.Label(labelRect, label);
			GUI.color = previousColor;
			Text.Font = previousFont;
			Text.Anchor = previousAnchor;
		}

		/// <summary>
		/// Four strips of the white texture are tinted by GUI.color. Thickness is capped at half
		/// the shorter side so opposite strips cannot cross, and zero or negative thickness draws
		/// nothing.
		/// </summary>
		private void DrawRectOutline(Rect rect, float thickness, Color color)
		{
			if (thickness <= 0f)
			{
				return;
			}
			float clampedThickness = Mathf.Min(thickness, Mathf.Min(rect.width, rect.height) * 0.5f);
			Color previousColor = GUI.color;
			GUI.color = color;
			GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width, clampedThickness), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rect.x, rect.yMax - clampedThickness, rect.width, clampedThickness), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rect.x, rect.y, clampedThickness, rect.height), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rect.xMax - clampedThickness, rect.y, clampedThickness, rect.height), Texture2D.whiteTexture);
			GUI.color = previousColor;
		}

		/// <summary>
		/// The center pawn's name uses the Small font and the others use Tiny. The click target is
		/// drawn last, so its hover highlight covers portrait and label.
		/// </summary>
		private void DrawPawnNode(PawnNodeLayout nodeLayout, bool isCenterPawn)
		{
			DrawPawnPortrait(nodeLayout.Pawn, nodeLayout.PortraitRect);
			GameFont previousFont = Text.Font;
			Text.Font = isCenterPawn ? GameFont.Small : GameFont.Tiny;
			Text.Anchor = TextAnchor.UpperCenter;
			Widgets.Label(nodeLayout.LabelRect, nodeLayout.Pawn.LabelShortCap);
			Text.Anchor = TextAnchor.UpperLeft;
			Text.Font = previousFont;
			DrawPawnNodeClickTarget(nodeLayout);
		}

		private void DrawPawnNodeClickTarget(PawnNodeLayout nodeLayout)
		{
			Rect clickRect = BuildPawnNodeClickRect(nodeLayout);
			if (Mouse.IsOver(clickRect))
			{
				Widgets.DrawHighlight(clickRect);
			}
			if (Widgets.ButtonInvisible(clickRect, false))
			{
				OpenRelationsForPawn(nodeLayout.Pawn);
			}
		}

		/// <summary>
		/// The bounding box of the portrait and label. It serves both as the clickable area and as
		/// the obstacle labels avoid.
		/// </summary>
		private static Rect BuildPawnNodeClickRect(PawnNodeLayout nodeLayout)
		{
			float minX = Mathf.Min(nodeLayout.PortraitRect.xMin, nodeLayout.LabelRect.xMin);
			float minY = Mathf.Min(nodeLayout.PortraitRect.yMin, nodeLayout.LabelRect.yMin);
			float maxX = Mathf.Max(nodeLayout.PortraitRect.xMax, nodeLayout.LabelRect.xMax);
			float maxY = Mathf.Max(nodeLayout.PortraitRect.yMax, nodeLayout.LabelRect.yMax);
			return Rect.MinMaxRect(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Clearing the selection first leaves only this pawn selected before the Social tab is
		/// opened for it.
		/// </summary>
		private static void OpenRelationsForPawn(Pawn pawn)
		{
			if (pawn == null)
			{
				return;
			}
			Find.Selector.ClearSelection();
			Find.Selector.Select(pawn);
			InspectPaneUtility.OpenTab(typeof(ITab_Pawn_Social));
		}

		private void DrawPawnPortrait(Pawn pawn, Rect portraitRect)
		{
			// The portrait is requested at the node's size, facing south.
			RenderTexture portraitTexture = PortraitsCache.Get(pawn, portraitRect.size, Rot4.South, Vector3.zero);
			GUI.DrawTexture(portraitRect, portraitTexture, ScaleMode.ScaleToFit);
		}

		/// <summary>
		/// Pairs a pawn with its portrait and label rects. The portrait rect is both the line
		/// anchor and the ellipse center for the middle node.
		/// </summary>
		private readonly struct PawnNodeLayout
		{
			public PawnNodeLayout(Pawn pawn, Rect portraitRect, Rect labelRect)
			{
				Pawn = pawn;
				PortraitRect = portraitRect;
				LabelRect = labelRect;
			}

			public Pawn Pawn { get; }
			public Rect PortraitRect { get; }
			public Rect LabelRect { get; }
		}

		/// <summary>
		/// Carries each pair's layout, scores and border color from the line pass to the label
		/// pass.
		/// </summary>
		private readonly struct RelationDrawData
		{
			public RelationDrawData(TwoWayRelationLayout layout, Pawn otherPawn, RelationOpinionPair opinions, Color labelBorderColor)
			{
				Layout = layout;
				OtherPawn = otherPawn;
				Opinions = opinions;
				LabelBorderColor = labelBorderColor;
			}

			public TwoWayRelationLayout Layout { get; }
			public Pawn OtherPawn { get; }
			public RelationOpinionPair Opinions { get; }
			public Color LabelBorderColor { get; }
		}
	}
}
