// The phone's launcher stand-in: starts the app's MainLauncher activity on the Android stand-in,
// then carries out one command a line from standard input (dump, click, item, type, back, ...).
using System;
using System.Reflection;

class Program
{
    static void Main()
    {
        Android.Device.Start(Assembly.Load("EscolaSabatina.Android"));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Android.Device.Run(line));
        }
        Android.Device.Stop();
    }
}
