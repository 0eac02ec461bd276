using System;
using System.Text;
using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// Centrally stores commonly accessed player data.
    /// </summary>
    public static class PlayerProfile
    {
        /// <summary>
        /// Easy Save 2 path syntax: the UID is stored under the tag "uid" inside profile.txt.
        /// </summary>
        const string UID_PATH = "profile.txt?tag=uid";

        /// <summary>
        /// Unique person identifier. Format is somewhat like /[A-Za-z0-9+/]{16}/
        /// </summary>
        public static string UID
        {
            get
            {
                // Loaded or generated once, then served from memory. ReSaveUID writes only the
                // file and leaves this cached value unchanged.
                if (uid == null && !LoadUID())
                    GenAndSaveUID();

                return uid;
            }
        }

        static private string uid = null;

        private static bool LoadUID()
        {
            if (!ES2.Exists(UID_PATH))
                return false;

            uid = ES2.Load<string>(UID_PATH);
            return true;
        }

        private static void GenAndSaveUID()
        {
            // Generate our own UID and save it to profile.txt.
            string uidChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            var sb = new StringBuilder();

            // 16 characters from a 64-symbol set give 64^16 = 2^96 possible values.
            for (int i = 0; i < 16; i++)
                sb.Append(uidChars[UnityEngine.Random.Range(0, uidChars.Length)]);

            uid = sb.ToString();
            ES2.Save(uid, UID_PATH);
        }

        /// <summary>
        /// Re-saves provided UID to the save.
        /// </summary>
        public static void ReSaveUID(string uid)
        {
            ES2.Save(uid, UID_PATH);
        }
    }
}
