using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the scene as the player does, on a cleared stand-in.</summary>
static class Scene
{
    /// <summary>The scene of the player; with actor names, placeholder models tagged tvmlactor stand in it too.</summary>
    public static ZTvmlengine Build(params string[] actors)
    {
        return Build(null, actors);
    }

    /// <summary>The same, with objects of the test's own made first by before.</summary>
    public static ZTvmlengine Build(System.Action before, params string[] actors)
    {
        Engine.Reset();
        before?.Invoke();
        foreach (string name in actors)
        {
            GameObject actor = Object.Instantiate(Resources.Load<GameObject>("placeholder"));
            actor.name = name;
            actor.tag = "tvmlactor";
        }
        new GameObject("narrator").tag = "tvmlnarrator";
        var light = new GameObject("light") { tag = "tvmllight" };
        light.AddComponent<Light>().type = LightType.Directional;
        var engine = new GameObject("tvmlengine");
        ZTvmlengine teg = engine.AddComponent<ZTvmlengine>();
        engine.AddComponent<vizclass>();
        Engine.RunFrame();
        return teg;
    }

    /// <summary>Runs the action under a culture that writes decimals with a comma, then puts the culture back.</summary>
    public static void InCommaCulture(System.Action action)
    {
        System.Globalization.CultureInfo was = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { action(); }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = was; }
    }

    public static void Near(Vector3 expected, Vector3 actual, float within = 1e-4f)
    {
        Assert.True((expected - actual).magnitude <= within, "expected " + expected.ToString() + ", got " + actual.ToString());
    }

    public static Transform Bone(string actor, string bone)
    {
        return Find(GameObject.Find(actor).transform, bone);
    }

    static Transform Find(Transform t, string name)
    {
        if (t.name == name) return t;
        foreach (Transform c in t) { Transform f = Find(c, name); if (f != null) return f; }
        return null;
    }

    /// <summary>The subtitle text, or null while the subtitle canvas is hidden.</summary>
    public static string Subtitle(ZTvmlengine teg)
    {
        Text text = teg.GetComponent<ZDrawing>().textplane;
        return text.GetComponentInParent<Canvas>().enabled ? text.text : null;
    }
}
