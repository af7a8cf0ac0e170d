/*
 * Holds one process-wide flag that chooses between the vanilla Social panel and the graph. The
 * flag is loaded from the saved settings the first time it is asked for, and it is written back
 * and saved whenever it changes. The pawn argument only screens out null: the mode is the same for
 * every pawn.
 */
using Galteren.RimWorld.TwoWayRelationsView.Core;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Services
{
    public static class SocialTabViewStateService
    {
        /// <summary>
        /// The settings are read once. If Settings is still null on the first call, false is cached
        /// and is not re-read later.
        /// </summary>
        private static bool isInitialized;
        private static bool useVanillaMode;

        private static void EnsureInitialized()
        {
            if (isInitialized)
            {
                return;
            }

            useVanillaMode = TwoWayRelationsMod.Settings?.UseVanillaSocialTab ?? false;
            isInitialized = true;
        }

        public static bool IsVanillaMode(Pawn pawn)
        {
            EnsureInitialized();

            if (pawn == null)
            {
                // With no pawn there is nothing to graph, so vanilla is reported.
                return true;
            }

            return useVanillaMode;
        }

        public static void ToggleMode(Pawn pawn)
        {
            if (pawn == null)
            {
                return;
            }

            SetVanillaMode(pawn, !IsVanillaMode(pawn));
        }

        public static void SetVanillaMode(Pawn pawn, bool useVanillaMode)
        {
            if (pawn == null)
            {
                return;
            }

            EnsureInitialized();
            // Setting the current value again returns early, so nothing is written to disk.
            if (SocialTabViewStateService.useVanillaMode == useVanillaMode)
            {
                return;
            }

            SocialTabViewStateService.useVanillaMode = useVanillaMode;

            if (TwoWayRelationsMod.Settings != null)
            {
                TwoWayRelationsMod.Settings.UseVanillaSocialTab = useVanillaMode;
                TwoWayRelationsMod.SaveSettings();
            }
        }
    }
}
