/*
 * Maps VOICE labels to sound file names through one static dictionary, read forward by key lookup
 * and backward by a linear scan that falls back to VOICE.INVALID.
 */
using MyApplication.Label;
using System.Collections.Generic;

namespace MyApplication
{
    public static class VOICELabel
    {
        private static readonly Dictionary<VOICE, string> filenameArray = new()
        {
            { VOICE._1_CLICK, "1_click" },
        };

        private static void CollisionCheck()
        {
        }

        public static string GetFileName(VOICE filelabel)
        {
            // The indexer throws KeyNotFoundException for any label without an entry, such as
            // VOICE.INVALID.
            return filenameArray[filelabel];
        }

        public static VOICE GetLabel(string str)
        {
            foreach (var pair in filenameArray)
            {
                // String == compares case-sensitively, so "1_Click" matches nothing and yields
                // INVALID.
                if (pair.Value == str) return pair.Key;
            }
            return VOICE.INVALID;
        }
    }
}
