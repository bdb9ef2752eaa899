using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace WELLEVIO
{
    public static class Utils
    {
        /// <summary>Set by the desktop build; sprites and quads then draw through the projection effect.</summary>
        public static bool TextureCorrection { get; set; }

        /// <summary>First-time-user flow; the desktop build has none, so this stays false.</summary>
        public static bool IsFTU;

        /// <summary>The desktop build: not a mobile device and not a TV.</summary>
        public static class Device
        {
            public static bool Mobile;
            public static bool TV;
            public static bool FireTV;
        }

        /// <summary>Runs action once after the given seconds of DelayManager.Update time.</summary>
        public static DelayedAction Delay(float seconds, Action action)
        {
            var delayed = new DelayedAction(seconds, action);
            DelayManager.Add(delayed);
            return delayed;
        }

        public static class DelayManager
        {
            private static readonly List<DelayedAction> actions = new List<DelayedAction>();

            internal static void Add(DelayedAction action) { actions.Add(action); }

            public static void Update(float dt)
            {
                // A copy, because actions may add delays or clear them all while this loop runs.
                foreach (DelayedAction action in actions.ToArray())
                {
                    action.Update(dt);
                }
                actions.RemoveAll(a => a.Done);
            }

            public static void ClearAll()
            {
                foreach (DelayedAction action in actions)
                {
                    action.Stop();
                }
                actions.Clear();
            }
        }

        public static T SelectRandom<T>(params T[] items)
        {
            return items[Mathf.RandomInt(0, items.Length - 1)];
        }

        /// <summary>n with leading zeros to at least width digits: PadNum(7, 2) is "07".</summary>
        public static string PadNum(int n, int width)
        {
            return n.ToString().PadLeft(width, '0');
        }

        /// <summary>
        /// Breaks lines at spaces so no line is longer than width characters (a longer word keeps
        /// its own line); existing line breaks stay.
        /// </summary>
        public static string WrapText(string text, int width)
        {
            var wrapped = new StringBuilder();
            foreach (string line in text.Split('\n'))
            {
                if (wrapped.Length > 0)
                    wrapped.Append('\n');
                int lineLength = 0;
                foreach (string word in line.Split(' '))
                {
                    if (lineLength > 0 && lineLength + 1 + word.Length > width)
                    {
                        wrapped.Append('\n');
                        lineLength = 0;
                    }
                    else if (lineLength > 0)
                    {
                        wrapped.Append(' ');
                        lineLength++;
                    }
                    wrapped.Append(word);
                    lineLength += word.Length;
                }
            }
            return wrapped.ToString();
        }

        /// <summary>Opens url in the desktop's browser; does nothing when no opener is installed.</summary>
        public static void OpenURL(string url)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                else
                    Process.Start(OperatingSystem.IsMacOS() ? "open" : "xdg-open", url);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }

        /// <summary>
        /// The same number for the same string in every run (string.GetHashCode differs per run).
        /// Kept below 1,000,000 so Seed's hash / 1000 stays a precise float noise coordinate.
        /// </summary>
        public static int GetHashedValue(string seed)
        {
            uint hash = 2166136261;
            foreach (char c in seed)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)(hash % 1000000);
        }
    }

    /// <summary>An action waiting in Utils.DelayManager; Stop drops it, Paused holds its time.</summary>
    public class DelayedAction
    {
        private readonly Action action;
        private float remaining;

        public bool Paused { get; set; }

        internal bool Done { get; private set; }

        internal DelayedAction(float seconds, Action action)
        {
            remaining = seconds;
            this.action = action;
        }

        public void Stop() { Done = true; }

        internal void Update(float dt)
        {
            if (Done || Paused)
                return;
            remaining -= dt;
            if (remaining <= 0)
            {
                Done = true;
                action();
            }
        }
    }
}
