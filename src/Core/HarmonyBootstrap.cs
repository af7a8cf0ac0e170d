/*
 * Applies every Harmony patch in this assembly once at game startup, under the mod's Harmony id,
 * then logs a line.
 */
using HarmonyLib;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Core
{
    [StaticConstructorOnStartup]
    public static class HarmonyBootstrap
    {
        static HarmonyBootstrap()
        {
            var harmony = new Harmony(TwoWayRelationsMod.HarmonyId);
            harmony.PatchAll();
            Log.Message(TwoWayRelationsMod.LogPrefix + " Harmony initialized.");
        }
    }
}
