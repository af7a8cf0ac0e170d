/*
 * Plays the game's part for the mod, and no more, on the stand-in in stubs/: creates the mod with
 * its content pack, runs the mod's [StaticConstructorOnStartup] classes (so Harmony patches the
 * Social tab), builds a map from an input file and runs that file's steps. Every draw call is
 * printed as the stand-in records it. Usage: Example [input file] [settings folder].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GameStandIn;
using Galteren.RimWorld.TwoWayRelationsView.Core;
using Galteren.RimWorld.TwoWayRelationsView.UI;
using RimWorld;
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string input = args.Length > 0 ? args[0] : Path.Combine(Game.ModRoot, "example", "colony.txt");
            GenFilePaths.ConfigFolderPath = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "TwoWayRelationsView");
            try
            {
                Game.Start();
                Scene scene = Scene.Parse(File.ReadAllLines(input));
                foreach (string[] step in scene.Steps)
                {
                    scene.Run(step);
                }
                return 0;
            }
            catch (Exception ex) when (ex is FormatException || ex is KeyNotFoundException)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }

    public static class Game
    {
        /// <summary>The mod's folder: the nearest folder above this program that holds About/About.xml.</summary>
        public static string ModRoot
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "About", "About.xml")))
                {
                    folder = folder.Parent;
                }
                return folder.FullName;
            }
        }

        /// <summary>Creates the mod as the game does, then runs its startup classes.</summary>
        public static void Start()
        {
            LoadMod();
            StaticConstructorOnStartupUtility.CallAll(typeof(TwoWayRelationsMod).Assembly);
        }

        public static TwoWayRelationsMod LoadMod()
        {
            string packageId = XDocument.Load(Path.Combine(ModRoot, "About", "About.xml")).Root.Element("packageId").Value;
            return new TwoWayRelationsMod(new ModContentPack(ModRoot, packageId));
        }
    }

    /// <summary>
    /// A map of pawns read from lines of text, with the steps to run on it. See the README for the
    /// format.
    /// </summary>
    public sealed class Scene
    {
        private static readonly string[] StepWords = { "select", "draw", "mouse", "click", "dialog" };

        public readonly Map Map = new Map();
        public readonly Dictionary<string, Pawn> Pawns = new Dictionary<string, Pawn>();
        public readonly List<string[]> Steps = new List<string[]>();
        public readonly ITab_Pawn_Social Tab = new ITab_Pawn_Social();
        private int frame;

        public static Scene Parse(IEnumerable<string> lines)
        {
            Scene scene = new Scene();
            foreach (string line in lines.Select(line => line.Trim()).Where(line => line.Length > 0 && !line.StartsWith("#")))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "pawn":
                        scene.AddPawn(words[1], words.Skip(2).ToArray());
                        break;
                    case "relation":
                        scene.Pawns[words[1]].relations.AddDirectRelation(DefDatabase<PawnRelationDef>.AddOrGet(words[2]), scene.Pawns[words[3]]);
                        break;
                    case "opinion":
                        scene.Pawns[words[1]].relations.SetOpinion(scene.Pawns[words[2]], int.Parse(words[3]), string.Join(" ", words.Skip(4)));
                        break;
                    default:
                        if (!StepWords.Contains(words[0]))
                        {
                            throw new FormatException("Unknown line: " + line);
                        }
                        scene.Steps.Add(words);
                        break;
                }
            }
            return scene;
        }

        private void AddPawn(string name, string[] flags)
        {
            Pawn pawn = new Pawn(name)
            {
                IsColonist = flags.Contains("colonist"),
                IsPrisonerOfColony = flags.Contains("prisoner"),
                IsSlaveOfColony = flags.Contains("slave"),
                HostFaction = flags.Contains("guest") ? new Faction() : null,
                Dead = flags.Contains("dead"),
                PortraitFails = flags.Contains("noportrait")
            };
            pawn.RaceProps.Humanlike = !flags.Contains("animal");
            if (!flags.Contains("offmap"))
            {
                pawn.SpawnSetup(Map);
            }
            Pawns.Add(name, pawn);
        }

        /// <summary>
        /// select NAME: that pawn alone is selected. draw: a frame of the Social tab. mouse/click AT: the mouse moves to AT (x y, "T" for the
        /// toggle button, or a pawn's name for its node, as drawn in the last frame); a click then
        /// draws a frame that takes it. dialog NAME|none: draws Dialog_TwoWayRelations.
        /// </summary>
        public void Run(string[] step)
        {
            switch (step[0])
            {
                case "select":
                    Find.Selector.ClearSelection();
                    Find.Selector.Select(Pawns[step[1]]);
                    break;
                case "draw":
                    DrawTab();
                    break;
                case "mouse":
                    Event.current.mousePosition = Point(step);
                    break;
                case "click":
                    Event.current.mousePosition = Point(step);
                    Event.current.type = EventType.MouseUp;
                    DrawTab();
                    break;
                case "dialog":
                    Console.WriteLine("== dialog for " + step[1]);
                    new Dialog_TwoWayRelations(step[1] == "none" ? null : Pawns[step[1]]).WindowOnGUI();
                    break;
            }
        }

        private void DrawTab()
        {
            Console.WriteLine("== frame " + ++frame + ": Social tab of " + Find.Selector.SingleSelectedThing);
            Tab.DoTabGUI();
            Event.current.type = EventType.Repaint;
        }

        private static Vector2 Point(string[] step)
        {
            if (step.Length > 2)
            {
                return new Vector2(float.Parse(step[1]), float.Parse(step[2]));
            }
            string kind = step[1] == "T" ? "label" : "texture";
            string text = step[1] == "T" ? "T" : "portrait of " + step[1];
            DrawCall call = DrawLog.Calls.LastOrDefault(drawn => drawn.Kind == kind && drawn.Text == text)
                ?? throw new FormatException("Nothing was drawn as \"" + text + "\" to point at.");
            return call.Rect.center;
        }
    }
}
