/*
 * Runs each user-facing job of the mod end to end. A scene is parsed from text lines that create
 * pawns, relations, opinions and a selection. Steps such as draw, click and dialog are then run,
 * and the draw calls and log entries recorded during each step are checked. TestGame.Scene resets
 * the view to graph mode and moves the mouse away before every scene, so one test's clicks do not
 * leak into the next, and Run returns only what its own step recorded.
 */
using System.Linq;
using Galteren.RimWorld.TwoWayRelationsView.Core;
using Galteren.RimWorld.TwoWayRelationsView.Example;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace Galteren.RimWorld.TwoWayRelationsView.Tests
{
    /// <summary>One test per job, through the mod as the game starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Alice is selected. Her graph should list Bob, her spouse with opinions both ways, and
        /// Cara, who alone holds an opinion. Hana is off the map and Nia has no opinions; later
        /// selections use them for the vanilla case and the empty case.
        /// </summary>
        private static readonly string[] Colony =
        {
            "pawn Alice colonist", "pawn Bob colonist", "pawn Cara prisoner", "pawn Hana colonist offmap", "pawn Nia colonist",
            "relation Alice Spouse Bob", "opinion Alice Bob 80 Spouse: +80", "opinion Bob Alice 65", "opinion Cara Alice -30",
            "opinion Hana Alice 10", "select Alice"
        };

        [Fact]
        public void ModLoadsItsSettingsAndPatchesTheSocialTab()
        {
            TestGame.Scene(Colony);

            Assert.NotNull(TwoWayRelationsMod.Instance);
            Assert.NotNull(TwoWayRelationsMod.Settings);
            // Assert.Single on both lists also proves that building a scene in every test leaves
            // one prefix and one postfix, not one per scene.
            HarmonyLib.Patches patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(ITab_Pawn_Social), "FillTab"));
            Assert.Equal(TwoWayRelationsMod.HarmonyId, Assert.Single(patches.Prefixes).owner);
            Assert.Equal(TwoWayRelationsMod.HarmonyId, Assert.Single(patches.Postfixes).owner);
            Assert.Contains("[TwoWayRelationsView] Mod instance created.", GameStandIn.DrawLog.Calls.Texts("Log.Message"));
            Assert.Contains("[TwoWayRelationsView] Harmony initialized.", GameStandIn.DrawLog.Calls.Texts("Log.Message"));
        }

        [Fact]
        public void TabGrowsToTheTargetSizeInBothViewsAndNeverShrinks()
        {
            Scene scene = TestGame.Scene(Colony);
            Assert.Equal(new Vector2(760f, 560f), scene.Run("draw").Single(call => call.Kind == "tab").Rect.size);

            Scene vanilla = TestGame.Scene(Colony);
            // Hana is off the map, so this is the vanilla view, and it gets the same size.
            vanilla.Run("select Hana");
            Assert.Equal(new Vector2(760f, 560f), vanilla.Run("draw").Single(call => call.Kind == "tab").Rect.size);

            // Width 900 is above the 760 target and is kept; height 500 is below 560 and is
            // raised, so each axis grows on its own.
            Traverse.Create(scene.Tab).Field("size").SetValue(new Vector2(900f, 500f));
            Assert.Equal(new Vector2(900f, 560f), scene.Run("draw").Single(call => call.Kind == "tab").Rect.size);
        }

        [Fact]
        public void GraphViewDrawsHeaderNodesArrowsAndOpinionLabels()
        {
            Scene scene = TestGame.Scene(Colony);
            var frame = scene.Run("draw");

            Assert.Contains("Relations of Alice (2 shown)", frame.Texts("label"));
            // Alice's node comes first, then Bob before Cara: both the spouse relation and his
            // larger opinions put him ahead.
            Assert.Equal(new[] { "portrait of Alice", "portrait of Bob", "portrait of Cara" }, frame.Texts("texture").Where(text => text.StartsWith("portrait")));
            // Two arrows per pair, each a shaft and a filled head: spouse pink to Bob, rival red to Cara.
            Assert.Equal(2, frame.Count(call => call.Kind == "line" && call.Line.Contains("color=rgba(95%,24%,58%,98%) width=1.6")));
            Assert.Equal(2, frame.Count(call => call.Kind == "line" && call.Line.Contains("color=rgba(86%,24%,24%,98%) width=1.6")));
            // Cara has no opinion of her own, so her pair gets one label; the game's explanation wins over the fallback.
            Assert.Equal(new[] { "+80", "+65", "-30" }, frame.Where(call => call.Line.Contains("Tiny MiddleCenter")).Select(call => call.Text));
            Assert.Equal(new[] { "Spouse: +80", "Bob's opinion of Alice: +65", "Cara's opinion of Alice: -30" }, frame.Texts("tooltip"));
            Assert.Contains("T", frame.Texts("label"));

            // Nia holds no opinion and no one holds one of her, so only the empty-graph text is
            // drawn.
            scene.Run("select Nia");
            Assert.Contains("No one with an opinion of this pawn, or of whom this pawn has an opinion.", scene.Run("draw").Texts("label"));

            scene.Run("select Hana");
            var offMap = scene.Run("draw");
            // Equal rather than Contains: for an off-map pawn only the vanilla opinion line is
            // drawn, with no T button, unlike the toggled vanilla view in the next test.
            Assert.Equal(new[] { "Opinion of Alice: 10" }, offMap.Texts("label"));
        }

        [Fact]
        public void TheTButtonTogglesTheViewAndTheChoiceIsReadBackAtTheNextStart()
        {
            Scene scene = TestGame.Scene(Colony);
            scene.Run("draw");

            Assert.Contains("UseVanillaSocialTab=True", scene.Run("click T").Single(call => call.Kind == "settings-saved").Line);
            Assert.Equal(new[] { "Spouse: Bob", "Opinion of Bob: 80", "T" }, scene.Run("draw").Texts("label"));
            // LoadMod reads the settings back from the config folder, so the choice survives a new
            // mod instance.
            Assert.True(Game.LoadMod().GetSettings<TwoWayRelationsSettings>().UseVanillaSocialTab);

            scene.Run("click T");
            Assert.Contains("Relations of Alice (2 shown)", scene.Run("draw").Texts("label"));
            Assert.False(Game.LoadMod().GetSettings<TwoWayRelationsSettings>().UseVanillaSocialTab);
        }

        [Fact]
        public void ADrawingFailureFallsBackToVanillaSavesItAndLogsOnce()
        {
            // Bob has no portrait, which makes drawing his node fail.
            Scene scene = TestGame.Scene("pawn Alice colonist", "pawn Bob colonist noportrait", "opinion Alice Bob 10", "select Alice");
            var first = scene.Run("draw");
            scene.Run("click T");
            var second = scene.Run("draw");

            Assert.Contains("Opinion of Bob: 10", first.Texts("label"));
            Assert.Contains("Opinion of Bob: 10", second.Texts("label"));
            Assert.True(TwoWayRelationsMod.Settings.UseVanillaSocialTab);
            // Despite the T click between frames, the second frame is vanilla again, and the
            // fallback error is logged once across both frames rather than once per frame.
            Assert.Single(first.Concat(second), call => call.Kind == "Log.Error" && call.Text.Contains("Falling back to vanilla UI"));
        }

        [Fact]
        public void ClickingANodeSelectsThatPawnAndOpensItsSocialTab()
        {
            Scene scene = TestGame.Scene(Colony);
            scene.Run("draw");
            var click = scene.Run("click Bob");

            Assert.Same(scene.Pawns["Bob"], Find.Selector.SingleSelectedThing);
            Assert.Contains("ITab_Pawn_Social", click.Texts("open-tab"));
            // Bob's graph shows only Alice: Cara holds no opinion of Bob, and Hana is off the map.
            var next = scene.Run("draw");
            Assert.Contains("Relations of Bob (1 shown)", next.Texts("label"));
            // The first 56-wide portrait is Bob's, so Bob is now the large selected node; the
            // layout test uses 42 for other nodes.
            Assert.Equal("portrait of Bob", next.First(call => call.Kind == "texture" && call.Rect.width == 56f).Text);
        }

        [Fact]
        public void DialogDrawsTheGraphForAPawnAndTheNoTargetTextForNone()
        {
            Scene scene = TestGame.Scene(Colony);
            var forAlice = scene.Run("dialog Alice");
            var forNone = scene.Run("dialog none");

            Assert.Equal(new[] { "Two-way relations" }, forAlice.Texts("window"));
            Assert.Contains("Relations of Alice (2 shown)", forAlice.Texts("label"));
            Assert.Contains("portrait of Bob", forAlice.Texts("texture"));
            // With no pawn, the dialog draws only this text and no graph.
            Assert.Equal(new[] { "No pawn selected." }, forNone.Texts("label"));
        }
    }
}
