/*
 * Entry point of the mod. The constructor publishes the instance and loads the saved settings,
 * which the view-state service reads through the static properties. SaveSettings does nothing
 * until the constructor has run.
 */
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Core
{
    public sealed class TwoWayRelationsMod : Mod
    {
        public const string HarmonyId = "galteren.rimworld.twoWayrelationsview";
        public const string LogPrefix = "[TwoWayRelationsView]";

        public static TwoWayRelationsMod Instance { get; private set; }
        public static TwoWayRelationsSettings Settings { get; private set; }

        public TwoWayRelationsMod(ModContentPack content)
            : base(content)
        {
            Instance = this;
            Settings = GetSettings<TwoWayRelationsSettings>();
            Log.Message(LogPrefix + " Mod instance created.");
        }

        public static void SaveSettings()
        {
            Instance?.WriteSettings();
        }
    }
}
