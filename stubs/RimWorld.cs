/*
 * Stand-in for the game's RimWorld namespace (in the game's Assembly-CSharp), written from the
 * calls in src/: relation defs, factions, a pawn's relations and opinions as the host sets them,
 * the Social tab with a plain vanilla body, opening a tab, and portraits. Nothing is rendered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameStandIn;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public static class PawnRelationDefOf
    {
        public static PawnRelationDef Spouse = DefDatabase<PawnRelationDef>.AddOrGet("Spouse");
        public static PawnRelationDef Fiance = DefDatabase<PawnRelationDef>.AddOrGet("Fiance");
        public static PawnRelationDef Lover = DefDatabase<PawnRelationDef>.AddOrGet("Lover");
        public static PawnRelationDef Parent = DefDatabase<PawnRelationDef>.AddOrGet("Parent");
        public static PawnRelationDef Child = DefDatabase<PawnRelationDef>.AddOrGet("Child");
        public static PawnRelationDef Sibling = DefDatabase<PawnRelationDef>.AddOrGet("Sibling");
    }

    public class Faction
    {
    }

    /// <summary>Direct relations as added, and opinions as set (the game sums them from thoughts).</summary>
    public class Pawn_RelationsTracker
    {
        private readonly Pawn pawn;
        internal readonly Dictionary<Pawn, int> opinions = new Dictionary<Pawn, int>();
        private readonly Dictionary<Pawn, string> explanations = new Dictionary<Pawn, string>();

        public Pawn_RelationsTracker(Pawn pawn)
        {
            this.pawn = pawn;
        }

        public List<DirectPawnRelation> DirectRelations { get; } = new List<DirectPawnRelation>();

        public bool DirectRelationExists(PawnRelationDef def, Pawn otherPawn)
        {
            return DirectRelations.Exists(relation => relation.def == def && relation.otherPawn == otherPawn);
        }

        public void AddDirectRelation(PawnRelationDef def, Pawn otherPawn)
        {
            // Only this pawn's list changes; the game also mirrors a reflexive relation such as
            // Spouse on the other pawn, which this stub leaves to the host.
            DirectRelations.Add(new DirectPawnRelation(def, otherPawn));
        }

        public void SetOpinion(Pawn otherPawn, int opinion, string explanation)
        {
            opinions[otherPawn] = opinion;
            explanations[otherPawn] = explanation;
        }

        public int OpinionOf(Pawn other)
        {
            return other != pawn && opinions.TryGetValue(other, out int opinion) ? opinion : 0;
        }

        public virtual string OpinionExplanation(Pawn other)
        {
            return explanations.TryGetValue(other, out string explanation) ? explanation : "";
        }
    }

    public abstract class ITab
    {
        protected Vector2 size;

        protected abstract void FillTab();

        /// <summary>Fills the tab, then records its size.</summary>
        public void DoTabGUI()
        {
            FillTab();
            DrawLog.Add("tab", new Rect(0f, 0f, size.x, size.y), GetType().Name);
        }
    }

    public class ITab_Pawn_Social : ITab
    {
        public ITab_Pawn_Social()
        {
            size = new Vector2(540f, 510f);
        }

        private Pawn SelPawnForSocialInfo => Find.Selector.SingleSelectedThing as Pawn;

        /// <summary>The vanilla body: a plain list of the pawn's relations, then its opinions.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FillTab()
        {
            Pawn pawn = SelPawnForSocialInfo;
            if (pawn?.relations == null)
            {
                return;
            }
            float y = 10f;
            foreach (DirectPawnRelation relation in pawn.relations.DirectRelations)
            {
                Widgets.Label(new Rect(10f, y, size.x - 20f, 24f), relation.def.defName + ": " + relation.otherPawn.LabelShortCap);
                y += 24f;
            }
            foreach (KeyValuePair<Pawn, int> opinion in pawn.relations.opinions)
            {
                Widgets.Label(new Rect(10f, y, size.x - 20f, 24f), "Opinion of " + opinion.Key.LabelShortCap + ": " + opinion.Value);
                y += 24f;
            }
        }
    }

    public static class InspectPaneUtility
    {
        public static void OpenTab(Type inspectTabType)
        {
            // Only records the request; there is no inspect pane here, so no tab opens, unlike the
            // game.
            DrawLog.Add("open-tab", default, inspectTabType.Name);
        }
    }

    public static class PortraitsCache
    {
        public static RenderTexture Get(Pawn pawn, Vector2 size, Rot4 rotation, Vector3 cameraOffset)
        {
            if (pawn.PortraitFails)
            {
                throw new InvalidOperationException("No portrait can be rendered for " + pawn.LabelShortCap + ".");
            }
            // Size, rotation and camera offset are ignored, and each call makes a new unrendered
            // texture named after the pawn, where the game renders and caches portraits.
            return new RenderTexture { name = "portrait of " + pawn.LabelShortCap };
        }
    }
}
