// Stand-in for UnityEngine.Debug, Application and PlayerPrefs. The log goes to the console (errors to
// standard error) and to Application.logMessageReceived; the persistent data path is the folder in
// GAME_DATA_PATH when set, else save/ beside the executable; PlayerPrefs are kept in a file there.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? message : type + ": " + message);
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString());
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message?.ToString());
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString());
        }

        public static void LogError(object message, Object context)
        {
            // The context object is ignored here. Unity uses it to point at the object the message
            // concerns.
            Write(LogType.Error, message?.ToString());
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "save");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Environment.Exit(0);
        }
    }

    public static class PlayerPrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }

        /// <summary>
        /// This stub writes the file on every SetString, so Save has nothing left to do. In Unity,
        /// preferences are held in memory until Save is called or the application quits.
        /// </summary>
        public static void Save()
        {
        }
    }
}
