using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the scene as the player does, on a cleared stand-in.</summary>
static class Scene
{
    public static ZTvmlengine Build()
    {
        Engine.Reset();
        new GameObject("narrator").tag = "tvmlnarrator";
        var light = new GameObject("light") { tag = "tvmllight" };
        light.AddComponent<Light>().type = LightType.Directional;
        var engine = new GameObject("tvmlengine");
        ZTvmlengine teg = engine.AddComponent<ZTvmlengine>();
        engine.AddComponent<vizclass>();
        Engine.RunFrame();
        return teg;
    }

    /// <summary>The subtitle text, or null while the subtitle canvas is hidden.</summary>
    public static string Subtitle(ZTvmlengine teg)
    {
        Text text = teg.GetComponent<ZDrawing>().textplane;
        return text.GetComponentInParent<Canvas>().enabled ? text.text : null;
    }
}
