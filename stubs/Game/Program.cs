// Stand-in for the game and its BepInEx loader: creates the game's NetworkManager, loads the
// plug-ins from the DLLs given as arguments and runs Unity's frame loop, one line of standard
// input a frame: "key F4", "type <text>", "click <label>" or an empty line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using Mirror;
using UnityEngine;

namespace Game
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            NetworkManager.singleton = new NetworkManager();
            List<BaseUnityPlugin> plugins = args.SelectMany(path => Load(Assembly.LoadFrom(path))).ToList();
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            new Thread(() => { string line; do lines.Enqueue(line = Console.ReadLine()); while (line != null); }) { IsBackground = true }.Start();
            while (true)
            {
                Thread.Sleep(20);
                if (!lines.TryDequeue(out string line)) plugins.ForEach(plugin => Call(plugin, "Update"));
                else if (line == null) Environment.Exit(0);
                else Frame(plugins, line);
            }
        }

        /// <summary>Creates each plug-in class in the assembly and calls its Awake, as BepInEx and Unity do.</summary>
        public static List<BaseUnityPlugin> Load(Assembly assembly)
        {
            List<BaseUnityPlugin> plugins = assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(BaseUnityPlugin)) && type.IsDefined(typeof(BepInPlugin), false))
                .Select(type => (BaseUnityPlugin)Activator.CreateInstance(type)).ToList();
            plugins.ForEach(plugin => Call(plugin, "Awake"));
            return plugins;
        }

        /// <summary>One frame with a line of input: Update, OnGUI with the input's event, then OnGUI with Repaint.</summary>
        public static void Frame(List<BaseUnityPlugin> plugins, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            Event input = words[0] == "key" ? new Event { type = EventType.KeyUp, keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]) }
                : words[0] == "type" ? new Event { type = EventType.KeyDown, text = words[1] }
                : words[0] == "click" ? new Event { type = EventType.MouseUp, text = words[1] }
                : null;
            plugins.ForEach(plugin => Call(plugin, "Update"));
            foreach (Event current in new[] { input, new Event { type = EventType.Repaint } })
            {
                if (current == null) continue;
                Event.current = current;
                plugins.ForEach(plugin => Call(plugin, "OnGUI"));
            }
        }

        private static void Call(BaseUnityPlugin plugin, string method)
        {
            plugin.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
        }
    }
}
