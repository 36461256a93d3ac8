// Stand-in for the AppMetrica analytics service: prints the event it would send.
using System;

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();

    public void ReportEvent(string message) => Console.WriteLine("metrica: " + message);
}
