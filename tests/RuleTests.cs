/*
 * Checks the rules beneath the jobs by calling the static services directly. It covers which pawns
 * a graph keeps and in what order, relation priority, the visual kind of a pair, opinion colour,
 * text, strength and tooltip, and arrow geometry. Scenes here only create pawns; the last test
 * alone draws a full frame, so it can check label placement against real node positions.
 */
using System.Collections.Generic;
using System.Linq;
using Galteren.RimWorld.TwoWayRelationsView.Example;
using Galteren.RimWorld.TwoWayRelationsView.Services;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace Galteren.RimWorld.TwoWayRelationsView.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// OpinionExplanation always throws here, which shows that a failing explanation falls back
        /// to the generic tooltip text instead of escaping.
        /// </summary>
        private sealed class ThrowingRelationsTracker : Pawn_RelationsTracker
        {
            public ThrowingRelationsTracker(Pawn pawn) : base(pawn)
            {
            }

            public override string OpinionExplanation(Pawn other) => throw new System.InvalidOperationException();
        }

        private static List<string> Names(IEnumerable<Pawn> pawns) => pawns.Select(pawn => pawn.LabelShortCap).ToList();

        [Fact]
        public void DisplayKeepsOnlyLivingSpawnedHumanlikeColonyMembersOrGuestsWithAnOpinion()
        {
            // Each dropped pawn fails one rule. Alice is herself, Dead is dead, Gone is destroyed
            // and Off is off the map. Beast is an animal, Wild is neither a colony member nor a
            // guest, Cold has no opinion either way, Untracked has no tracker, and Elsewhere is on
            // another map.
            Scene scene = TestGame.Scene(
                "pawn Alice colonist", "pawn Sla slave", "pawn Pri prisoner", "pawn Gue guest", "pawn Col colonist",
                "pawn Dead colonist dead", "pawn Gone colonist", "pawn Off colonist offmap", "pawn Beast colonist animal",
                "pawn Wild none", "pawn Cold colonist", "pawn Untracked colonist",
                "opinion Alice Alice 10", "opinion Alice Sla 10", "opinion Alice Pri 10", "opinion Gue Alice 10", "opinion Alice Col -10",
                "opinion Alice Dead 10", "opinion Alice Gone 10", "opinion Alice Off 10", "opinion Alice Beast 10",
                "opinion Alice Wild 10", "opinion Alice Untracked 10");
            Pawn alice = scene.Pawns["Alice"];
            scene.Pawns["Gone"].Destroyed = true;
            // Alice still holds an opinion of Untracked, so Untracked is dropped because of its
            // own null tracker.
            scene.Pawns["Untracked"].relations = null;
            Pawn elsewhere = new Pawn("Elsewhere") { IsColonist = true };
            elsewhere.SpawnSetup(new Map());
            alice.relations.SetOpinion(elsewhere, 10, "");

            // Kept are a colonist with a negative opinion, a guest whose opinion runs only towards
            // Alice, a prisoner and a slave. None of them has a relation and each has strength 10,
            // so the tie is broken by name.
            Assert.Equal(new[] { "Col", "Gue", "Pri", "Sla" }, Names(PawnRelationDisplayUtil.GetDisplayPawns(alice, 12)));
            Assert.Empty(PawnRelationDisplayUtil.GetDisplayPawns(scene.Pawns["Off"], 12));
            Assert.Empty(PawnRelationDisplayUtil.GetDisplayPawns(alice, 0));
        }

        [Fact]
        public void DisplayOrdersByRelationPriorityThenOpinionStrengthThenNameAndCaps()
        {
            Scene scene = TestGame.Scene(
                "pawn Alice colonist", "pawn Bea colonist", "pawn Ann colonist", "pawn Big colonist", "pawn Sib colonist", "pawn Zed colonist",
                "relation Alice Sibling Sib", "relation Alice Spouse Zed",
                "opinion Alice Bea 30", "opinion Alice Ann 30", "opinion Alice Big -50", "opinion Big Alice -40", "opinion Alice Sib 5", "opinion Alice Zed 1");

            // Spouse Zed (60) comes before sibling Sib (20) despite weaker opinions. Among the
            // pawns with no relation, Big's strength of 50+40 = 90 beats 30 for Ann and Bea, and
            // their tie goes to Ann by name.
            Assert.Equal(new[] { "Zed", "Sib", "Big", "Ann", "Bea" }, Names(PawnRelationDisplayUtil.GetDisplayPawns(scene.Pawns["Alice"], 12)));
            // The cap is applied after sorting, so it keeps the first two.
            Assert.Equal(new[] { "Zed", "Sib" }, Names(PawnRelationDisplayUtil.GetDisplayPawns(scene.Pawns["Alice"], 2)));
        }

        [Fact]
        public void RelationPriorityRanksTheSelectedPawnsOwnRelationsFirstMatchWinning()
        {
            Scene scene = TestGame.Scene(
                "pawn Alice colonist", "pawn Spo colonist", "pawn Fia colonist", "pawn Lov colonist", "pawn Par colonist",
                "pawn Chi colonist", "pawn Sib colonist", "pawn Riv colonist", "pawn Back colonist",
                "relation Alice Sibling Spo", "relation Alice Spouse Spo", "relation Alice Fiance Fia", "relation Alice Lover Lov",
                "relation Alice Parent Par", "relation Alice Child Chi", "relation Alice Sibling Sib", "relation Alice Rival Riv",
                "relation Back Spouse Alice");
            Pawn alice = scene.Pawns["Alice"];

            // Spo is both sibling and spouse and gets 60, not 20. Parent and child share 30, and a
            // rival ranks 0 like no relation at all. Back gets 0 because the spouse link exists
            // only on Back's side, so only the selected pawn's own relations count.
            int[] priorities = new[] { "Spo", "Fia", "Lov", "Par", "Chi", "Sib", "Riv", "Back" }
                .Select(name => PawnRelationLabelService.GetRelationPriority(alice, scene.Pawns[name])).ToArray();
            Assert.Equal(new[] { 60, 50, 40, 30, 30, 20, 0, 0 }, priorities);
        }

        [Fact]
        public void VisualKindFollowsRelationsOnEitherPawnThenKeywordsThenOpinionFallbacks()
        {
            Scene scene = TestGame.Scene(
                "pawn Alice colonist", "pawn Spo colonist", "pawn Fia colonist", "pawn Lov colonist", "pawn Riv colonist",
                "pawn Ene colonist", "pawn Fri colonist", "pawn Plain colonist",
                "relation Alice Rival Spo", "relation Spo Spouse Alice", "relation Alice Fiance Fia", "relation Lov Lover Alice",
                "relation Alice Rival Riv", "relation Alice Friend Riv", "relation Ene SwornEnemy Alice", "relation Alice BestFriend Fri");
            Pawn alice = scene.Pawns["Alice"];
            RelationVisualKind Kind(string name, int toOther = 0, int toSelected = 0) =>
                RelationVisualStyleService.GetRelationVisualKind(alice, scene.Pawns[name], toOther, toSelected);

            // Spo lists Alice as spouse while Alice lists Spo as rival, and spouse wins: relations
            // held by the other pawn count, and spouse is checked before rival.
            Assert.Equal(RelationVisualKind.Spouse, Kind("Spo"));
            Assert.Equal(RelationVisualKind.Spouse, Kind("Fia"));
            Assert.Equal(RelationVisualKind.Lover, Kind("Lov"));
            // Mutual +90 opinions do not override a rival relation, and rival beats friend on the
            // same pair; likewise a best friend stays a friend at -90.
            Assert.Equal(RelationVisualKind.Rival, Kind("Riv", 90, 90));
            Assert.Equal(RelationVisualKind.Rival, Kind("Ene"));
            Assert.Equal(RelationVisualKind.Friend, Kind("Fri", -90, -90));
            // With no relation, the opinion fallback applies. A -25 one way makes a rival even
            // when the other way is +40, so rival is tested first; 25 makes a friend; 24 and -24
            // stay neutral, so both thresholds are inclusive at 25.
            Assert.Equal(RelationVisualKind.Rival, Kind("Plain", 40, -25));
            Assert.Equal(RelationVisualKind.Friend, Kind("Plain", 0, 25));
            Assert.Equal(RelationVisualKind.Neutral, Kind("Plain", 24, -24));
            // Without a tracker on the selected pawn the result is neutral even at -90 both ways,
            // so the opinion fallback is not reached.
            alice.relations = null;
            Assert.Equal(RelationVisualKind.Neutral, Kind("Plain", -90, -90));
        }

        [Fact]
        public void OpinionsGetInclusiveColourThresholdsSignedTextStrengthAndTooltips()
        {
            Scene scene = TestGame.Scene(
                "pawn Alice colonist", "pawn Bob colonist", "pawn Cara colonist",
                "opinion Alice Bob 10 Friendly: +10", "opinion Bob Alice -15", "opinion Alice Cara 7", "opinion Cara Alice 3 Sour: +3");
            Pawn alice = scene.Pawns["Alice"], bob = scene.Pawns["Bob"], cara = scene.Pawns["Cara"];
            Color green = RelationOpinionService.GetOpinionColor(100), red = RelationOpinionService.GetOpinionColor(-100), grey = RelationOpinionService.GetOpinionColor(0);

            // The colour thresholds are inclusive at 5: 5 and -5 already take the extreme colours,
            // while 4 and -4 stay grey.
            Assert.Equal(new[] { green, grey, grey, red }, new[] { 5, 4, -4, -5 }.Select(RelationOpinionService.GetOpinionColor));
            Assert.Equal(new[] { "+7", "0", "-3" }, new[] { 7, 0, -3 }.Select(RelationOpinionService.FormatOpinionValue));
            // Strength adds the absolute opinions in both directions: 10 + 15 = 25.
            Assert.Equal(25, RelationOpinionService.GetOpinionStrength(alice, bob));
            Assert.Equal("Friendly: +10", RelationOpinionService.BuildOpinionTooltip(alice, bob));
            // Without a game explanation, the fallback names both pawns and signs the value; a
            // null pawn shows as ? with value 0.
            Assert.Equal("Bob's opinion of Alice: -15", RelationOpinionService.BuildOpinionTooltip(bob, alice));
            Assert.Equal("?'s opinion of ?: 0", RelationOpinionService.BuildOpinionTooltip(null, alice));
            cara.relations = new ThrowingRelationsTracker(cara);
            cara.relations.SetOpinion(alice, 3, "Sour: +3");
            // The stored explanation is "Sour: +3", but the tracker throws, so the generic text is
            // used.
            Assert.Equal("Cara's opinion of Alice: +3", RelationOpinionService.BuildOpinionTooltip(cara, alice));
        }

        [Fact]
        public void LayoutPutsArrowsOnOppositeSidesAndClearsTheNodeLabels()
        {
            // The selected node is a 56 square at (100,100), so its centre is at y 128; its name
            // label runs below it from y 164 to 184.
            Rect selected = new Rect(100f, 100f, 56f, 56f), selectedLabel = new Rect(88f, 164f, 80f, 20f);

            TwoWayRelationLayout level = RelationGraphDrawer.BuildLayout(selected, selectedLabel, new Rect(300f, 107f, 42f, 42f), new Rect(285f, 157f, 72f, 20f));
            // The other node is also centred at y 128, so the arrows run 12 below and 12 above the
            // centre line: 140 outgoing and 116 returning.
            Assert.Equal(new[] { 140f, 140f, 116f, 116f }, new[] { level.SelectedToOtherStart.y, level.SelectedToOtherEnd.y, level.OtherToSelectedStart.y, level.OtherToSelectedEnd.y });
            Assert.True(level.SelectedToOtherStart.x < level.SelectedToOtherEnd.x && level.OtherToSelectedStart.x > level.OtherToSelectedEnd.x);
            // Each opinion label sits on the outer side of its own arrow: below the outgoing arrow
            // and above the returning one.
            Assert.True(level.SelectedToOtherLabelCenter.y > 140f && level.OtherToSelectedLabelCenter.y < 116f);

            TwoWayRelationLayout below = RelationGraphDrawer.BuildLayout(selected, selectedLabel, new Rect(107f, 400f, 42f, 42f), new Rect(92f, 450f, 72f, 20f));
            // With the other node below, both arrows pass beneath the selected name label, which
            // ends at y 184.
            Assert.True(below.SelectedToOtherStart.y > selectedLabel.yMax && below.OtherToSelectedEnd.y > selectedLabel.yMax);

            Rect aboveLabel = new Rect(92f, -150f, 72f, 20f);
            TwoWayRelationLayout above = RelationGraphDrawer.BuildLayout(selected, selectedLabel, new Rect(107f, -200f, 42f, 42f), aboveLabel);
            // With the other node above, the arrows stop below its name label, which ends at y
            // -130.
            Assert.True(above.OtherToSelectedStart.y > aboveLabel.yMax && above.SelectedToOtherEnd.y > aboveLabel.yMax);
            Assert.True(above.SelectedToOtherStart.y < selected.yMin);

            TwoWayRelationLayout coincident = RelationGraphDrawer.BuildLayout(selected, selectedLabel, selected, selectedLabel);
            Assert.Equal(new Vector2(162f, 140f), coincident.SelectedToOtherStart);
            // Coincident nodes fall back to the level case: 162 is the right edge 156 plus 6, and
            // 94 is the left edge 100 minus 6, at 128 plus and minus 12.
            Assert.Equal(new Vector2(94f, 116f), coincident.OtherToSelectedStart);
        }

        [Fact]
        public void OpinionLabelsAreMovedClearOfNodesAndOfEachOther()
        {
            var lines = new List<string> { "pawn Alice colonist" };
            for (int index = 0; index < 12; index++)
            {
                lines.Add("pawn P" + index + " colonist");
                // Twelve others with opinions both ways give two labels each, 24 in all, crowded
                // round one centre.
                lines.Add("opinion Alice P" + index + " " + (index + 10));
                lines.Add("opinion P" + index + " Alice -" + (index + 10));
            }
            lines.Add("select Alice");
            Scene scene = TestGame.Scene(lines.ToArray());
            var frame = scene.Run("draw");

            List<Rect> labels = frame.Where(call => call.Line.Contains("Tiny MiddleCenter")).Select(call => call.Rect).ToList();
            List<Rect> portraits = frame.Where(call => call.Kind == "texture" && call.Text.StartsWith("portrait of")).Select(call => call.Rect).ToList();
            List<Rect> names = frame.Where(call => call.Line.Contains(" UpperCenter ")).Select(call => call.Rect).ToList();
            // Portraits and names are paired in draw order; each node's box runs from the portrait
            // top to the name bottom and is as wide as the name.
            List<Rect> nodes = portraits.Zip(names, (portrait, name) => Rect.MinMaxRect(name.xMin, portrait.yMin, name.xMax, name.yMax)).ToList();
            Assert.Equal(24, labels.Count);
            Assert.Equal(13, nodes.Count);
            for (int index = 0; index < labels.Count; index++)
            {
                // Each label must clear every node and every label drawn before it.
                Assert.DoesNotContain(nodes.Concat(labels.Take(index)), other => other.Overlaps(labels[index]));
            }
        }
    }
}
