// The start: does the engine's part and no more. It builds the scene that an engine scene would
// hold (a tvmlnarrator object, a tvmllight light, and one object carrying ZTvmlengine and vizclass;
// the engine makes the default camera itself), then runs the frame loop driven by standard input,
// one command a line, until the input ends:
//   click X Y      a mouse click at that screen point (y from the bottom)
//   key NAME       a key press (f11, right, ...)
//   wait SECONDS   run that much play time
//   screen         print what a viewer would see and hear now
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    static void Main()
    {
        new GameObject("narrator").tag = "tvmlnarrator";
        var light = new GameObject("light") { tag = "tvmllight" };
        light.AddComponent<Light>().type = LightType.Directional;
        var engine = new GameObject("tvmlengine");
        engine.AddComponent<ZTvmlengine>();
        engine.AddComponent<vizclass>();
        Engine.RunFrame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            switch (w[0])
            {
                case "click": Input.Click(Num(w[1]), Num(w[2])); Engine.RunFrame(); break;
                case "key": Input.Key(w[1]); Engine.RunFrame(); break;
                case "wait": Engine.Run(Num(w[1])); break;
                case "screen": Console.Write(Report.Screen()); break;
                default: Console.Error.WriteLine("unknown command: " + line); break;
            }
        }
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
