// Stand-in for the engine's screen (no renderer here): a plain report of what a viewer would see
// and hear at this moment: the enabled cameras, UI and GUI texts and pictures with their places,
// the buttons the last OnGUI drew, objects and their bones with pose and visibility, lights, and the
// sounds and movies playing.
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Report
    {
        static string F(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
        static string R(Rect r) { return "(x " + F(r.x) + ", y " + F(r.y) + ", w " + F(r.width) + ", h " + F(r.height) + ")"; }
        static string C(Color c) { return "rgba(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")"; }

        static bool Visible(GameObject g)
        {
            Renderer[] rs = g.GetComponentsInChildren<Renderer>();
            return rs.Length == 0 || rs.Any(r => r.enabled);
        }

        static void Tree(StringBuilder sb, Transform t, string indent)
        {
            Renderer r = t.gameObject.GetComponent<Renderer>();
            sb.Append(indent).Append(t.name).Append(" local ").Append(V(t.localPosition)).Append(" rot ").Append(V(t.localEulerAngles));
            if (r != null) sb.Append(r.enabled ? " shown" : " hidden");
            sb.Append('\n');
            foreach (Transform c in t) Tree(sb, c, indent + "  ");
        }

        /// <summary>What the screen shows and the speakers play now.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var all = GameObject.scene.Where(g => !g.destroyed).ToList();
            sb.Append("time ").Append(F(Time.time)).Append(" s, screen ").Append(UnityEngine.Screen.width).Append('x').Append(UnityEngine.Screen.height)
              .Append(UnityEngine.Screen.fullScreen ? " full screen" : " window").Append('\n');
            foreach (Camera c in all.SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled))
                sb.Append("camera ").Append(c.name).Append(" at ").Append(V(c.transform.position)).Append(" rot ").Append(V(c.transform.eulerAngles))
                  .Append(" fov ").Append(F(c.fieldOfView)).Append(" viewport ").Append(R(c.rect)).Append('\n');
            foreach (Canvas canvas in all.SelectMany(g => g.GetComponents<Canvas>()).Where(c => c.enabled))
                foreach (Graphic gr in canvas.GetComponentsInChildren<Graphic>().Where(x => x.enabled))
                {
                    RectTransform rt = gr.rectTransform;
                    sb.Append("ui ").Append(gr is Text ? "text" : "image").Append(' ').Append(gr.name).Append(" at ").Append(F(rt.anchoredPosition.x)).Append(", ")
                      .Append(F(rt.anchoredPosition.y)).Append(" size ").Append(F(rt.sizeDelta.x)).Append('x').Append(F(rt.sizeDelta.y)).Append(' ').Append(C(gr.color));
                    if (gr is Text tx) sb.Append(" font ").Append(tx.fontSize).Append(" \"").Append(tx.text.Replace("\n", "\\n")).Append('"');
                    sb.Append('\n');
                }
            foreach (GUITexture t in all.SelectMany(g => g.GetComponents<GUITexture>()).Where(x => x.enabled))
                sb.Append("drawing ").Append(t.name).Append(' ').Append(R(t.ScreenRect())).Append(' ').Append(C(t.color)).Append(" z ").Append(F(t.transform.position.z)).Append('\n');
            foreach (GUIText t in all.SelectMany(g => g.GetComponents<GUIText>()).Where(x => x.enabled))
                sb.Append("text ").Append(t.name).Append(' ').Append(R(t.GetScreenRect())).Append(' ').Append(C(t.material.color)).Append(" font ").Append(t.fontSize)
                  .Append(" \"").Append(t.text.Replace("\n", "\\n")).Append("\"\n");
            foreach (var b in GUI.drawn)
                sb.Append("button ").Append(b.Key).Append(' ').Append(R(b.Value)).Append('\n');
            foreach (GameObject g in all.Where(g => g.transform.parent == null && !(g.transform is RectTransform) && g.hideFlags == HideFlags.None
                                                  && g.GetComponent<Camera>() == null && g.GetComponent<Light>() == null
                                                  && (g.tag != "Untagged" || g.GetComponentInChildren<Renderer>() != null)))
            {
                sb.Append("object ").Append(g.name).Append(" [").Append(g.tag).Append("] at ").Append(V(g.transform.position)).Append(" rot ").Append(V(g.transform.eulerAngles))
                  .Append(" scale ").Append(V(g.transform.localScale)).Append(Visible(g) ? " shown" : " hidden").Append('\n');
                foreach (Transform c in g.transform) Tree(sb, c, "  ");
            }
            foreach (Light l in all.SelectMany(g => g.GetComponents<Light>()))
                sb.Append("light ").Append(l.name).Append(l.enabled ? " on " : " off ").Append(l.type).Append(" at ").Append(V(l.transform.position))
                  .Append(" rot ").Append(V(l.transform.eulerAngles)).Append(' ').Append(C(l.color)).Append(" intensity ").Append(F(l.intensity)).Append('\n');
            foreach (AudioSource a in all.SelectMany(g => g.GetComponents<AudioSource>()).Where(a => a.isPlaying))
                sb.Append("sound ").Append(a.name).Append(' ').Append(a.clip.name).Append(' ').Append(F(a.time)).Append(" of ").Append(F(a.clip.length))
                  .Append(" s volume ").Append(F(a.volume)).Append('\n');
            foreach (VideoPlayer v in all.SelectMany(g => g.GetComponents<VideoPlayer>()).Where(v => v.isPlaying))
                sb.Append("movie ").Append(v.name).Append(' ').Append(v.url).Append(' ').Append(F((float)v.time)).Append(" of ").Append(F((float)v.length)).Append(" s\n");
            return sb.ToString();
        }
    }
}
