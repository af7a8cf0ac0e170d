using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameStandIn;
using Galteren.RimWorld.TwoWayRelationsView.Example;
using Galteren.RimWorld.TwoWayRelationsView.Services;
using UnityEngine;
using Verse;
using Xunit;

// The patch, the view mode and the "logged once" keys are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galteren.RimWorld.TwoWayRelationsView.Tests
{
    /// <summary>Starts the game once for all tests, as the example does, with settings in a fresh folder.</summary>
    internal static class TestGame
    {
        private static readonly bool Started = Start();

        private static bool Start()
        {
            DrawLog.Echo = false;
            GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "twrv-tests-" + Guid.NewGuid());
            Game.Start();
            return true;
        }

        /// <summary>A scene from input lines, in graph mode, with the mouse away and no click, its steps run.</summary>
        public static Scene Scene(params string[] lines)
        {
            Assert.True(Started);
            SocialTabViewStateService.SetVanillaMode(new Pawn("anyone"), false);
            Event.current.mousePosition = new Vector2(-1f, -1f);
            Event.current.type = EventType.Repaint;
            Scene scene = Galteren.RimWorld.TwoWayRelationsView.Example.Scene.Parse(lines);
            scene.Steps.ForEach(scene.Run);
            return scene;
        }

        /// <summary>Runs one step and returns what it drew and logged.</summary>
        public static List<DrawCall> Run(this Scene scene, string step)
        {
            int from = DrawLog.Calls.Count;
            scene.Run(step.Split(' '));
            return DrawLog.Calls.Skip(from).ToList();
        }

        public static List<string> Texts(this List<DrawCall> calls, string kind)
        {
            return calls.Where(call => call.Kind == kind).Select(call => call.Text).ToList();
        }
    }
}
