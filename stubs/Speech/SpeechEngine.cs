// Stand-in for the speech recognition engine and its profile server (not available here). It keeps
// the users' profiles in a local cache that syncs with the server, a command recognizer for the
// phrases of its grammar and a dictation recognizer for any other phrase, and hears only while
// listening (recording). A test or the example makes it recognise a phrase with
// SpeechEngine.Instance.Recognize(phrase), or the lines of a text file with RecognizeFile(file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Speech
{
    public class SpeechEngine
    {
        public static readonly SpeechEngine Instance = new SpeechEngine();

        public bool Installed = true;

        /// <summary>Whether the profile server can be reached.</summary>
        public bool ServerOnline = true;

        /// <summary>Users whose profile is in the local cache.</summary>
        public readonly HashSet<string> CachedUsers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The phrases of the command recognizer.</summary>
        public HashSet<string> Grammar = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Files registered for adaptation of the user's profile.</summary>
        public readonly List<string> Adaptations = new List<string>();

        /// <summary>The engine's tools (wizards, trainers) run so far, by name.</summary>
        public readonly List<string> ToolsRun = new List<string>();

        public bool CommandActive, DictationActive, Listening, AutoPunctuation;

        /// <summary>A phrase was recognised: its text, and whether it is a command.</summary>
        public event Action<string, bool> Recognized;

        public bool LoadProfile(string aUser)
        {
            if (!Installed || string.IsNullOrEmpty(aUser)) return false;
            return true;
        }

        /// <summary>Syncs the user's profile with the server, which puts it in the cache.</summary>
        public bool Synchronize(string aUser)
        {
            if (!ServerOnline) return false;
            CachedUsers.Add(aUser);
            return true;
        }

        /// <summary>Syncs the cached profiles for a recognition context (topic).</summary>
        public bool SynchronizeCache()
        {
            if (!ServerOnline) return false;
            return true;
        }

        public void RunTool(string aTool)
        {
            ToolsRun.Add(aTool);
        }

        /// <summary>The phonetic spelling of a written phrase.</summary>
        public string[] Transcribe(string aPhrase)
        {
            return new[] { new string(aPhrase.ToLowerInvariant().Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray()).Trim() };
        }

        /// <summary>Recognises a spoken phrase; false when nothing listens for it.</summary>
        public bool Recognize(string aPhrase)
        {
            bool command = CommandActive && Grammar.Contains(aPhrase);
            if (!Listening || !(command || DictationActive)) return false;
            string text = command || !AutoPunctuation ? aPhrase : char.ToUpper(aPhrase[0]) + aPhrase.Substring(1) + ".";
            Recognized?.Invoke(text, command);
            return true;
        }

        /// <summary>Recognises a recorded dictation; the stand-in takes a text file of phrases for the audio.</summary>
        public void RecognizeFile(string aFile)
        {
            bool listening = Listening;
            Listening = true;
            foreach (string line in File.ReadAllLines(aFile)) Recognize(line);
            Listening = listening;
        }

        /// <summary>Writes the audio without its command parts; the stand-in's audio has none.</summary>
        public void CleanWave(string aInFile, string aOutFile)
        {
            File.Copy(aInFile, aOutFile, true);
        }
    }
}
