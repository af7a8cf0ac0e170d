/*
 * Stand-in for the game's Verse namespace (in the game's Assembly-CSharp), written from the calls
 * in src/ and from what the host needs to play the game's part: mods and their saved settings,
 * keyed translations, logging, pawns on a map, defs, selection, windows and the immediate-mode
 * widgets. Widgets draw nothing: each call is written to DrawLog; buttons and hovering answer from
 * Event.current.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using GameStandIn;
using RimWorld;
using UnityEngine;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StaticConstructorOnStartupAttribute : Attribute
    {
    }

    public static class StaticConstructorOnStartupUtility
    {
        /// <summary>Runs the class constructor of every [StaticConstructorOnStartup] class of a mod assembly.</summary>
        public static void CallAll(Assembly modAssembly)
        {
            // The game's CallAll takes no argument and runs these for every loaded mod's types;
            // here only the given assembly is scanned.
            foreach (Type type in modAssembly.GetTypes().Where(type => type.IsDefined(typeof(StaticConstructorOnStartupAttribute), false)))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }
    }

    public static class Log
    {
        public static void Message(string text) => DrawLog.Add("Log.Message", default, text);
        public static void Warning(string text) => DrawLog.Add("Log.Warning", default, text);
        public static void Error(string text) => DrawLog.Add("Log.Error", default, text);
    }

    public static class GenFilePaths
    {
        /// <summary>Where mod settings files are kept; the host sets it.</summary>
        public static string ConfigFolderPath { get; set; } = "Config";
    }

    /// <summary>A loaded mod folder; loading it brings in its English keyed translations.</summary>
    public class ModContentPack
    {
        public ModContentPack(string rootDir, string packageId)
        {
            PackageId = packageId;
            Translator.LoadKeyed(Path.Combine(rootDir, "Languages", "English", "Keyed"));
        }

        public string PackageId { get; }
    }

    public abstract class ModSettings
    {
        public virtual void ExposeData()
        {
        }
    }

    public abstract class Mod
    {
        private ModSettings modSettings;

        protected Mod(ModContentPack content)
        {
            Content = content;
        }

        public ModContentPack Content { get; }

        private string SettingsPath => Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_" + Content.PackageId + "_" + GetType().Name + ".xml");

        /// <summary>Made once, then loaded from the settings file when there is one.</summary>
        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = new T();
                Scribe.Load(SettingsPath, modSettings);
            }
            return (T)modSettings;
        }

        public void WriteSettings()
        {
            if (modSettings != null)
            {
                Scribe.Save(SettingsPath, modSettings);
            }
        }
    }

    public enum LoadSaveMode
    {
        Inactive,
        LoadingVars,
        Saving
    }

    /// <summary>Reads and writes a settings file: one XML element per value.</summary>
    public static class Scribe
    {
        public static LoadSaveMode mode;
        internal static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Load(string path, ModSettings settings)
        {
            values = File.Exists(path)
                ? XDocument.Load(path).Root.Elements().ToDictionary(element => element.Name.LocalName, element => element.Value)
                : new Dictionary<string, string>();
            mode = LoadSaveMode.LoadingVars;
            settings.ExposeData();
            mode = LoadSaveMode.Inactive;
        }

        internal static void Save(string path, ModSettings settings)
        {
            values = new Dictionary<string, string>();
            mode = LoadSaveMode.Saving;
            settings.ExposeData();
            mode = LoadSaveMode.Inactive;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            new XElement("SettingsBlock", values.Select(pair => new XElement(pair.Key, pair.Value))).Save(path);
            DrawLog.Add("settings-saved", default, path, string.Join(" ", values.Select(pair => pair.Key + "=" + pair.Value)));
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                // Every value is written, even one equal to defaultValue, which the game's Look
                // skips unless forceSave is passed; on loading, a type Convert.ChangeType cannot
                // make from text, such as an enum, throws.
                Scribe.values[label] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                value = Scribe.values.TryGetValue(label, out string text)
                    ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                    : defaultValue;
            }
        }
    }

    public static class Translator
    {
        private static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();

        internal static void LoadKeyed(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                foreach (XElement element in XDocument.Load(file).Root.Elements())
                {
                    keyed[element.Name.LocalName] = element.Value;
                }
            }
        }

        /// <summary>The keyed text with {0}, {1}… filled in; an unknown key stays as it is.</summary>
        public static string Translate(this string key, params object[] args)
        {
            string text = keyed.TryGetValue(key, out string found) ? found : key;
            for (int index = 0; index < args.Length; index++)
            {
                text = text.Replace("{" + index + "}", Convert.ToString(args[index], CultureInfo.InvariantCulture));
            }
            return text;
        }
    }

    public class Def
    {
        public string defName;
    }

    public class PawnRelationDef : Def
    {
    }

    public static class DefDatabase<T> where T : Def, new()
    {
        private static readonly Dictionary<string, T> defsByName = new Dictionary<string, T>();

        public static T GetNamedSilentFail(string defName)
        {
            return defName != null && defsByName.TryGetValue(defName, out T def) ? def : null;
        }

        /// <summary>What loading a def from XML does: the def of that name, made once.</summary>
        public static T AddOrGet(string defName)
        {
            if (!defsByName.TryGetValue(defName, out T def))
            {
                def = new T { defName = defName };
                defsByName.Add(defName, def);
            }
            return def;
        }
    }

    public class DirectPawnRelation
    {
        public PawnRelationDef def;
        public Pawn otherPawn;

        public DirectPawnRelation(PawnRelationDef def, Pawn otherPawn)
        {
            this.def = def;
            this.otherPawn = otherPawn;
        }
    }

    public class RaceProperties
    {
        public bool Humanlike = true;
    }

    public class Map
    {
        public MapPawns mapPawns = new MapPawns();
    }

    public class MapPawns
    {
        public List<Pawn> AllPawnsSpawned { get; } = new List<Pawn>();
    }

    public class Pawn
    {
        public Pawn_RelationsTracker relations;

        public Pawn(string name)
        {
            LabelShortCap = name;
            relations = new Pawn_RelationsTracker(this);
        }

        public string LabelShortCap { get; }
        public Map Map { get; private set; }
        public bool Spawned => Map != null;
        public bool Destroyed { get; set; }
        public bool Dead { get; set; }
        public RaceProperties RaceProps { get; } = new RaceProperties();
        public bool IsColonist { get; set; }
        public bool IsPrisonerOfColony { get; set; }
        public bool IsSlaveOfColony { get; set; }
        public Faction HostFaction { get; set; }
        /// <summary>The stand-in's only hook: PortraitsCache.Get throws for such a pawn.</summary>
        public bool PortraitFails { get; set; }

        public void SpawnSetup(Map map)
        {
            Map = map;
            map.mapPawns.AllPawnsSpawned.Add(this);
        }

        public override string ToString() => LabelShortCap;
    }

    public struct Rot4
    {
        public static Rot4 South => new Rot4();
    }

    public class Selector
    {
        private readonly List<object> selected = new List<object>();

        public object SingleSelectedThing => selected.Count == 1 ? selected[0] : null;

        public void ClearSelection()
        {
            selected.Clear();
        }

        public void Select(object obj)
        {
            // Nothing stops one object from being added twice, after which SingleSelectedThing is
            // null; the game's Select skips an object that is already selected.
            selected.Add(obj);
            DrawLog.Add("select", default, obj.ToString());
        }
    }

    public static class Find
    {
        public static Selector Selector { get; } = new Selector();
    }

    public abstract class Window
    {
        public bool doCloseX;
        public bool closeOnAccept = true;
        public bool closeOnClickedOutside;
        public bool absorbInputAroundWindow;
        public string optionalTitle;

        public virtual Vector2 InitialSize => new Vector2(500f, 500f);

        public abstract void DoWindowContents(Rect inRect);

        /// <summary>Draws the window at its initial size: its title, then its contents.</summary>
        public void WindowOnGUI()
        {
            // The window is always at the origin and at InitialSize, the whole rect goes to
            // DoWindowContents, and the close and input flags are ignored; in the game, the window
            // stack places, sizes and closes windows.
            Rect rect = new Rect(0f, 0f, InitialSize.x, InitialSize.y);
            DrawLog.Add("window", rect, optionalTitle);
            DoWindowContents(rect);
        }
    }

    public enum GameFont
    {
        Tiny,
        Small,
        Medium
    }

    public static class Text
    {
        public static GameFont Font { get; set; } = GameFont.Small;
        public static TextAnchor Anchor { get; set; } = TextAnchor.UpperLeft;

        /// <summary>A fixed width per character and a line height, by font.</summary>
        public static Vector2 CalcSize(string text)
        {
            // The game measures real glyphs; here a Small "Lover" is 5 × 7 = 35 wide and 22 high,
            // whatever the letters.
            return Font == GameFont.Tiny ? new Vector2(text.Length * 6f, 18f)
                : Font == GameFont.Small ? new Vector2(text.Length * 7f, 22f)
                : new Vector2(text.Length * 9f, 29f);
        }
    }

    public static class Mouse
    {
        public static bool IsOver(Rect rect) => rect.Contains(Event.current.mousePosition);
    }

    public static class TooltipHandler
    {
        /// <summary>
        /// The tip is recorded on every call, hovered or not; the game shows it only while the
        /// mouse is over the rect.
        /// </summary>
        public static void TipRegion(Rect rect, string tip) => DrawLog.Add("tooltip", rect, tip);
    }

    public static class GenUI
    {
        public static Rect ContractedBy(this Rect rect, float margin)
        {
            return new Rect(rect.x + margin, rect.y + margin, rect.width - margin * 2f, rect.height - margin * 2f);
        }
    }

    public static class Widgets
    {
        public static void Label(Rect rect, string label)
        {
            DrawLog.Add("label", rect, label, Text.Font + " " + Text.Anchor + " color=" + GUI.color);
        }

        /// <summary>True for the one button that holds this frame's click, which it then uses up.</summary>
        public static bool ButtonInvisible(Rect butRect, bool doMouseoverSound = true)
        {
            Event current = Event.current;
            // doMouseoverSound is ignored, and a MouseUp inside the rect is enough, with no press
            // inside it first as the game's buttons need.
            if (current.type != EventType.MouseUp || !butRect.Contains(current.mousePosition))
            {
                return false;
            }
            current.Use();
            DrawLog.Add("clicked", butRect, "");
            return true;
        }

        public static void DrawLine(Vector2 start, Vector2 end, Color color, float width)
        {
            DrawLog.Add("line", default, null, start + "->" + end + " color=" + color + " width=" + DrawLog.Format(width));
        }

        public static void DrawMenuSection(Rect rect) => DrawLog.Add("menu-section", rect, "");
        public static void DrawBoxSolid(Rect rect, Color color) => DrawLog.Add("box", rect, "", "color=" + color);
        public static void DrawHighlight(Rect rect) => DrawLog.Add("highlight", rect, "");
    }
}
