/*
 * Stand-in for the game's screen, written for the host (the example and the tests): nothing is
 * rendered. Every draw call, log line and settings write of the stand-in is kept here as one
 * readable line, in order, and echoed to the console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameStandIn
{
    public sealed class DrawCall
    {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Line;
    }

    public static class DrawLog
    {
        public static readonly List<DrawCall> Calls = new List<DrawCall>();
        public static bool Echo = true;

        public static void Add(string kind, Rect rect, string text, string details = "")
        {
            var call = new DrawCall { Kind = kind, Rect = rect, Text = text };
            // A call with no area (a log line) shows no rect; one with no text (a line) shows only its details.
            string where = rect.width == 0f && rect.height == 0f ? "" : rect + " ";
            call.Line = (kind + " " + (text == null ? "" : where + "\"" + text + "\" ") + details).TrimEnd();
            Calls.Add(call);
            if (Echo)
            {
                Console.WriteLine(call.Line);
            }
        }

        public static string Format(float value)
        {
            return value.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
