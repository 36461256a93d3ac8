// Stand-in for the game's analytics facade: prints the events it would send.
using System;
using System.Collections.Generic;

public static class GameAnalytics
{
    static void Send(string text) => Console.WriteLine("analytics: " + text);

    public static Dictionary<string, object> Data(string key, object value) => new Dictionary<string, object> { [key] = value };
    public static void OnScreen(string name) => Send("screen " + name);
    public static void OnButtonClicked(string name) => Send("button " + name);
    public static void OnLevelStart(int level) => Send("level start " + level);
    public static void OnLevelQuit() => Send("level quit");
    public static void OnLevelFail() => Send("level fail");
    public static void OnLevelFinish(Dictionary<string, object> data)
    {
        foreach (var pair in data) Send("level finish " + pair.Key + " " + pair.Value);
    }
    public static void OnLevelRestart() => Send("level restart");
    public static void OnLevelCustomEvent(string name) => Send("level event " + name);
}
