// Stand-in for the ad service: shows no ad, prints what it would show.
using System;
using UnityEngine;

public class AdManager
{
    public static AdManager Instance { get; } = new AdManager();

    public void ShowVideoSkippableOrFull() => Console.WriteLine("ad: video");

    public void ShowAdBeforeQuit()
    {
        Console.WriteLine("ad: before quit");
        Application.Quit();
    }
}
