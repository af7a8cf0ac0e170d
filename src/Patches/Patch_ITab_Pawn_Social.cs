/*
 * Harmony patch on the Social tab's FillTab. The prefix first grows the tab to at least the target
 * size. Then, for a spawned pawn on a map while graph mode is on, it draws the relation graph over
 * the whole tab and returns false so the vanilla body is skipped. In every other case, including
 * an exception, it returns true. Harmony runs the postfix whether or not the prefix skipped the
 * original, so the "T" toggle button is drawn over either view. Private members of the tab, its
 * SelPawnForSocialInfo getter and its size field, are reached through reflection.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using Galteren.RimWorld.TwoWayRelationsView.Core;
using Galteren.RimWorld.TwoWayRelationsView.Services;
using Galteren.RimWorld.TwoWayRelationsView.UI;
using UnityEngine;
using Verse;

namespace Galteren.RimWorld.TwoWayRelationsView.Patches
{
    [HarmonyPatch(typeof(ITab_Pawn_Social), "FillTab")]
    public static class Patch_ITab_Pawn_Social
    {
        /// <summary>
        /// Shared by errors and warnings. Each key is logged at most once for the life of the
        /// process.
        /// </summary>
        private static readonly HashSet<string> LoggedErrorKeys = new HashSet<string>();
        /// <summary>
        /// Delegate to the private property getter, built once when the class is first used, so
        /// each frame avoids a reflection lookup.
        /// </summary>
        private static readonly Func<ITab_Pawn_Social, Pawn> SelPawnForSocialInfoGetter =
            AccessTools.MethodDelegate<Func<ITab_Pawn_Social, Pawn>>(
                AccessTools.PropertyGetter(typeof(ITab_Pawn_Social), "SelPawnForSocialInfo"));

        public static bool Prefix(ITab_Pawn_Social __instance)
        {
            // Declared outside the try so that the catch can reach it. If it is still null there,
            // SetVanillaMode ignores the call.
            Pawn selectedPawn = null;
            // Called outside the try and on every call, so the vanilla view also gets the enlarged
            // tab.
            EnsureTabSize(__instance);

            try
            {
                if (!TryGetSelectedPawn(__instance, out selectedPawn))
                {
                    return true;
                }

                if (!CanControlTab(selectedPawn))
                {
                    return true;
                }

                if (SocialTabViewStateService.IsVanillaMode(selectedPawn))
                {
                    return true;
                }

                Vector2 tabSize = Traverse.Create(__instance).Field("size").GetValue<Vector2>();
                Rect tabInRect = new Rect(0f, 0f, tabSize.x, tabSize.y);

                SocialTabRelationsGraphRenderer renderer = new SocialTabRelationsGraphRenderer(selectedPawn);
                renderer.DrawInTab(tabInRect);
                return false;
            }
            catch (Exception ex)
            {
                // A drawing failure switches to vanilla and saves that choice, so the graph is not
                // attempted again until the user toggles back.
                SocialTabViewStateService.SetVanillaMode(selectedPawn, useVanillaMode: true);
                LogErrorOnce("custom-social-tab-render", " Failed to draw custom Social tab graph. Falling back to vanilla UI: ", ex);
                return true;
            }
        }

        public static void Postfix(ITab_Pawn_Social __instance)
        {
            try
            {
                if (!TryGetSelectedPawn(__instance, out var selectedPawn))
                {
                    return;
                }

                if (!CanControlTab(selectedPawn))
                {
                    return;
                }

                Vector2 tabSize = Traverse.Create(__instance).Field("size").GetValue<Vector2>();
                Rect toggleButtonRect = BuildButtonRect(tabSize);
                // True only on the frame the invisible button is clicked.
                if (DrawTextToggleButton(toggleButtonRect, "T"))
                {
                    SocialTabViewStateService.ToggleMode(selectedPawn);
                }
            }
            catch (Exception ex)
            {
                LogErrorOnce("social-tab-toggle-button", " Failed to draw Social tab button: ", ex);
            }
        }

        /// <summary>
        /// A true result can still carry a null pawn, which CanControlTab then rejects.
        /// </summary>
        private static bool TryGetSelectedPawn(ITab_Pawn_Social tab, out Pawn pawn)
        {
            pawn = null;
            if (tab == null)
            {
                return false;
            }

            try
            {
                pawn = SelPawnForSocialInfoGetter(tab);
                return true;
            }
            catch (Exception ex)
            {
                LogErrorOnce("social-tab-selected-pawn", " Failed to resolve selected pawn from Social tab. Falling back to vanilla UI: ", ex);
                return false;
            }
        }

        /// <summary>
        /// Pawns that are not spawned or have no map get the vanilla tab and no toggle button.
        /// </summary>
        private static bool CanControlTab(Pawn pawn)
        {
            if (pawn == null)
            {
                return false;
            }

            if (!pawn.Spawned || pawn.Map == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An 18x18 box, 24 px from the top and 6 px in from the right edge. On a 760 px wide tab,
        /// x = 760 - 18 - 6 = 736.
        /// </summary>
        private static Rect BuildButtonRect(Vector2 tabSize)
        {
            const float padding = 6f;
            float x = tabSize.x - 18f - padding;
            return new Rect(x, 24f, 18f, 18f);
        }

        private static bool DrawTextToggleButton(Rect rect, string label)
        {
            bool clicked = Widgets.ButtonInvisible(rect, doMouseoverSound: false);

            // GUI colour, font and anchor are global state, so they are saved and restored to keep
            // later drawing unaffected.
            Color previousColor = GUI.color;
            GameFont previousFont = Text.Font;
            TextAnchor previousAnchor = Text.Anchor;

            Text.Font = GameFont.Small;
            Text.Anchor = TextAnchor.MiddleCenter;
            GUI.color = Mouse.IsOver(rect) ? new Color(0.9f, 0.9f, 0.9f) : new Color(0.75f, 0.75f, 0.75f);
            Widgets.Label(rect, label);

            GUI.color = previousColor;
            Text.Font = previousFont;
            Text.Anchor = previousAnchor;

            return clicked;
        }

        /// <summary>
        /// Only ever grows the tab: each dimension becomes the larger of its current and target
        /// values. For example, (540, 510) becomes (760, 560). The field is written only when the
        /// size changes.
        /// </summary>
        private static void EnsureTabSize(ITab_Pawn_Social tab)
        {
            if (tab == null)
            {
                return;
            }

            try
            {
                var sizeTraverse = Traverse.Create(tab).Field("size");
                Vector2 currentSize = sizeTraverse.GetValue<Vector2>();
                Vector2 targetSize = new Vector2(
                    RelationViewSettings.SocialTabTargetWidth,
                    RelationViewSettings.SocialTabTargetHeight);
                Vector2 resizedSize = new Vector2(
                    Mathf.Max(currentSize.x, targetSize.x),
                    Mathf.Max(currentSize.y, targetSize.y));

                if (resizedSize != currentSize)
                {
                    sizeTraverse.SetValue(resizedSize);
                }
            }
            catch (Exception ex)
            {
                LogWarningOnce("social-tab-resize", " Failed to resize Social tab. Keeping vanilla tab size: ", ex);
            }
        }

        private static void LogErrorOnce(string errorKey, string messagePrefix, Exception ex)
        {
            if (!LoggedErrorKeys.Add(errorKey))
            {
                return;
            }

            Log.Error(TwoWayRelationsMod.LogPrefix + messagePrefix + ex);
        }

        private static void LogWarningOnce(string warningKey, string messagePrefix, Exception ex)
        {
            if (!LoggedErrorKeys.Add(warningKey))
            {
                return;
            }

            // Warnings log only the exception message, with no stack trace.
            Log.Warning(TwoWayRelationsMod.LogPrefix + messagePrefix + ex.Message);
        }
    }
}
