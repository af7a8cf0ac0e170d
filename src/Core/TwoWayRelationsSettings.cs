/*
 * Saved mod settings: one flag, stored under "UseVanillaSocialTab" with a default of false, that
 * selects the vanilla Social panel.
 */
#nullable disable
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Core
{
    public sealed class TwoWayRelationsSettings : ModSettings
    {
        public bool UseVanillaSocialTab;

        public override void ExposeData()
        {
            Scribe_Values.Look(ref UseVanillaSocialTab, "UseVanillaSocialTab", false);
        }
    }
}
