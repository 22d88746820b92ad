/*
 * Collects log messages for an on-screen console and passes each one on to the log handler Unity
 * held when the instance was built. Messages are grouped by context object: consecutive messages
 * with the same context are prepended into one entry, and a new context opens a new entry at the
 * front. Only the newest ten entries are kept. DrawGUIConsole renders either all entries or just
 * the newest one. The static Log needs an instance built first, since only the constructor sets
 * inst.
 */
using LORRITRO.CFG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORRITRODebug
{
    [Serializable]
    public class Console : ILogHandler
    {
        public Console()
        {
            inst = this;
        }

        internal class LogEntry
        {
            public string formatText;
            public object[] args;
            public UnityEngine.Object context;
            public DateTime timestamp;
        }

        public static bool HIDE_LOGS = CFG.DebugCFG.HIDE_LOGS;
        private static LogEntry LastLogEntry;
        [SerializeField]
        private List<LogEntry> logEntries = new List<LogEntry>();
        /// <summary>
        /// LogFormat and LogException forward to this handler, so messages still reach Unity's own
        /// log.
        /// </summary>
        private ILogHandler defaultLogger = Debug.unityLogger.logHandler;
        private int maxItems = 10;

        public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            if (format == null)
                return;

            string sourceFormat = format;

            // The log-type prefix and colour tags go only to the console copy; the default logger
            // gets the untouched format.
            format = logType.ToString() + ":\n" + format;
            if (logType == LogType.Warning)
            {
                format = "<color=#ff0>" + format + "</color>";
            }
            else if (logType == LogType.Error || logType == LogType.Assert || logType == LogType.Exception)
            {
                format = "<color=#f00>" + format + "</color>";
            }

            Log(format, context, args);
            defaultLogger.LogFormat(logType, context, sourceFormat, args);
        }

        public void LogException(Exception exception, UnityEngine.Object context)
        {
            // DrawGUILogItem looks for the 'Error: ' prefix to draw the text red.
            Log("{0}", context, "Error: " + exception);

            defaultLogger.LogException(exception, context);
        }

        private static Console inst;
        public static void Log(string logFormat, UnityEngine.Object context = null, params object[] args)
        {
            // Hidden messages are dropped, not queued, although LogFormat still forwards them to
            // the default logger.
            if (HIDE_LOGS)
                return;

            // A new entry opens only when the context changes; it keeps the args of its first
            // message, while every message is formatted into text at once.
            if(LastLogEntry == null || LastLogEntry.context != context)
            {
                LastLogEntry = new LogEntry() { context = context, formatText = string.Empty, args = args, };
                inst.logEntries.Insert(0, LastLogEntry);
            }

            LastLogEntry.timestamp = DateTime.Now;
            string text = LastLogEntry.timestamp.ToLongTimeString() + " " + string.Format(logFormat, args) + "\n";
            // Newer lines go in front, so each entry reads newest first.
            LastLogEntry.formatText = text + LastLogEntry.formatText;

            // Once the list passes maxItems, one entry is removed from the end, which is the
            // oldest.
            if (inst.logEntries.Count > inst.maxItems)
                inst.logEntries.RemoveAt(inst.logEntries.Count-1);
        }

        private static Vector2 consoleScroll;
        private static void DrawGUIContextHeader(LogEntry entry, int i = 0)
        {
            GUI.color = Color.white;
            GUIStyle labelStyle = new GUIStyle("textarea");
            labelStyle.fontSize = 15;
            labelStyle.richText = true;

            if (entry == null)
                return;

            GUI.contentColor = Color.green;
            GUI.backgroundColor = Color.black;
            string text = entry.timestamp.ToLongTimeString() + " <color=#fff>" + entry.context + "</color>";
            GUILayout.BeginHorizontal("textarea", GUILayout.Height(20));
            GUILayout.Label(new GUIContent(text, text), labelStyle, GUILayout.ExpandWidth(true), GUILayout.Height(20));
            GUILayout.EndHorizontal();
            // Negative space pulls the following log item up against this header.
            GUILayout.Space(-8);
            GUI.contentColor = Color.white;
        }
        private static void DrawGUILogItem(string format, object[] logArgs)
        {
            GUI.color = Color.white;
            GUIStyle labelStyle = new GUIStyle("textarea");
            labelStyle.fontSize = 15;
            labelStyle.richText = true;
            format = format.Trim();
            GUI.contentColor = (format.Contains("Error")) ? Color.red : Color.white;
            GUI.backgroundColor = Color.black;
            GUILayout.TextArea(format, labelStyle, GUILayout.ExpandHeight(true));
        }
        public static void DrawGUIConsole(bool expanded)
        {
            int Padding = 40;

            Color savedColor = GUI.color;
            GUI.color = expanded ? GUI.color : Color.clear;
            GUI.contentColor = Color.white;
            // Width is the screen less 40 pixels on each side, divided by the GUI scale: 1920 wide
            // at scale 2 gives 920.
            GUILayout.BeginVertical("textarea", GUILayout.MaxWidth((Screen.width - Padding * 2f) / DebugManager.GUISCALE));
            if (expanded)
            {
                HIDE_LOGS = CFG.DebugCFG.HIDE_LOGS = GUILayout.Toggle(HIDE_LOGS, "Hide Logs", "textarea");
            }
            // When collapsed, only the newest entry is drawn, inside a box whose colour was set
            // fully transparent.
            int c = expanded ? inst.logEntries.Count : 1;
            // Starts from the newest entry's context, so its header, drawn just before the loop,
            // is not drawn again at index 0.
            UnityEngine.Object context = LastLogEntry == null ? null : LastLogEntry.context;
            consoleScroll = GUILayout.BeginScrollView(consoleScroll, GUILayout.Height(300));
            GUI.color = savedColor;
            DrawGUIContextHeader(LastLogEntry, 0);
            for (int i = 0; i < c; i++)
            {
                // Guards the collapsed case, where c is 1 even when the list is empty.
                if (inst.logEntries.Count <= 0) continue;
                LogEntry e = inst.logEntries[i];
                if(e.context != context)
                {
                    context = e.context;
                    DrawGUIContextHeader(e, i);
                }
                DrawGUILogItem(e.formatText, e.args);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndScrollView();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();

            // Consumes mouse events so that later GUI code in the same event pass ignores them.
            if (Event.current.isMouse)
                Event.current.Use();
        }
    }
}
