using BepInEx.Logging;

namespace RalleVio
{
    //A static logging class that can be accessed from anywhere in the mod
    //Useful for debugging/errors handling
    internal static class Log
    {
        /// <summary>
        /// Set once in Init from the plugin's Logger; any call before Log.Init would dereference
        /// null.
        /// </summary>
        private static ManualLogSource _logSource;

        /// <summary>
        /// Must be called first in Awake, before any item logs.
        /// </summary>
        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        /// <summary>
        /// Every helper forwards straight to the BepInEx source, keeping level filtering in the
        /// logging config.
        /// </summary>
        internal static void Debug(object data) =>
            _logSource.LogDebug(data);

        internal static void Error(object data) =>
            _logSource.LogError(data);

        internal static void Fatal(object data) =>
            _logSource.LogFatal(data);

        internal static void Info(object data) =>
            _logSource.LogInfo(data);

        internal static void Message(object data) =>
            _logSource.LogMessage(data);

        internal static void Warning(object data) =>
            _logSource.LogWarning(data);
    }
}
