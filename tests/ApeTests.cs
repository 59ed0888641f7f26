/*
 * Checks APE, which turns apescript XML into TVML by filling the templates of an ape read from a
 * folder or an HTTP server. Also covers SEC, which turns blog pages served by Served into
 * apescript and TVML, and TError, which keeps error text. APE and TError keep static state, so
 * each test first calls APE.Initialize or resets TError and sets up only what it asserts on.
 * Served answers the given paths from a dictionary, so pages can be added after the server starts,
 * as SecTurnsBlogPagesIntoShows does.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ApeTests
{
    /// <summary>
    /// As the first test shows, @ becomes the ape's folder, &lt;$who$|nobody|&gt; takes the who
    /// attribute or else nobody, and &lt;$$|silence|&gt; takes the element's text or else silence.
    /// </summary>
    const string Template = "<start>\nbegin(at=@)\n</start>\n<greet>\nsay(to=<$who$|nobody|>,text=<$$|silence|>)\n</greet>\n<end>\nfinish()\n</end>\n";

    static byte[] Bytes(string s) { return Encoding.UTF8.GetBytes(s); }

    [Fact]
    public void ConvertFillsTheTemplatesOfTheApe()
    {
        // Apes are found under BROADCAST/APES/<ape name>/ape.txt in the folder given to
        // Initialize.
        string dir = Fixtures.Folder();
        Directory.CreateDirectory(Path.Combine(dir, "BROADCAST", "APES", "myape"));
        File.WriteAllText(Path.Combine(dir, "BROADCAST", "APES", "myape", "ape.txt"), Template);
        APE.Initialize(dir, "");
        // start is filled first, then one greet per element, in order, then end; the unknown
        // element adds nothing.
        Assert.Equal("begin(at=" + dir + "/BROADCAST/APES/myape)\nsay(to=Bob,text=hi)\nsay(to=nobody,text=silence)\nfinish()\n",
            APE.Convert("<apescript ape=\"myape\"><greet who=\"Bob\">hi</greet><greet></greet><unknown>x</unknown></apescript>", false));
        // A root other than apescript gives an empty script.
        Assert.Equal("", APE.Convert("<script ape=\"myape\"><greet>hi</greet></script>", false));

        // No ape attribute: the default ape that ships with the program.
        APE.Initialize(Application.dataPath, "");
        // With the shipped ape, start adds the setcaption line, pause 2 becomes wait(time=2), talk
        // becomes a narration line that waits, and end adds the last wait.
        Assert.Equal("setcaption(switch=on,displaytime=0)\nwait(time=2)\nnarration:talk(name=narrator,text=\"Hello\",wait=yes)\nwait(time=1)\n",
            APE.Convert("<apescript><pause>2</pause><talk>Hello</talk></apescript>", false));
    }

    [Fact]
    public void ConvertTakesTheTemplateFromTheServer()
    {
        // With the server flag true the template is read from ape_windows.txt on the server, and @
        // becomes the server's URL path.
        using (var server = new Served(new Dictionary<string, byte[]> { { "/APES/myape/ape_windows.txt", Bytes(Template) } }))
        {
            APE.Initialize(Fixtures.Folder(), server.Url);
            Assert.Equal("begin(at=" + server.Url + "/APES/myape)\nsay(to=Ann,text=hello)\nfinish()\n",
                APE.Convert("<apescript ape=\"myape\"><greet who=\"Ann\">hello</greet></apescript>", true));
        }
    }

    [Fact]
    public void GetInfoFromApescriptReadsTitleAndIcon()
    {
        // Both start as "x" so the second call shows that absent tags set them to "".
        string title = "x", icon = "x";
        APE.GetInfoFromApescript("<apescript><title>Evening news</title><iconfilename>news.png</iconfilename></apescript>", ref title, ref icon);
        Assert.Equal("Evening news", title);
        Assert.Equal("news.png", icon);
        APE.GetInfoFromApescript("<apescript><talk>hi</talk></apescript>", ref title, ref icon);
        Assert.Equal("", title);
        Assert.Equal("", icon);
    }

    /// <summary>
    /// Builds a minimal blog page: a heading with the entry-title class linking to url/first, and
    /// the entry-content div holding the body.
    /// </summary>
    static string Page(string url, string heading, string title, string body)
    {
        return "<html><body><article class=\"post\">\n<" + heading + " class=\"entry-title\"><a href=\"" + url + "/first\">" + title + "</a></" + heading + ">\n"
            + "<div class=\"entry-content\">\n" + body + "</div>\n</article>\n</body></html>";
    }

    [Fact]
    public void SecTurnsBlogPagesIntoShows()
    {
        var pages = new Dictionary<string, byte[]>();
        using (var server = new Served(pages))
        {
            string pic = server.Url + "/pic.png";
            // The picture is a link to pic.png around an img of small.png; the script is expected
            // to show the link target. &#8217; reaches the script as a plain apostrophe.
            pages["/blog"] = Bytes(Page(server.Url, "h2", "First&#8217;s post", "<p>Hello there. This is the first.</p>\n"
                + "<p><a href=\"" + pic + "\"><img class=\"x\" src=\"" + server.Url + "/small.png\"></a></p>\n<p>After the picture.</p>\n<p>Closing words. See you soon</p>\n"));
            pages["/nihongo"] = Bytes(Page(server.Url, "h2", "最初", "<p>こんにちは。元気です。</p>\n"));
            APE.Initialize(Application.dataPath, "");

            // The sec attribute picks the converter, and url names the page to read.
            string script = APE.Convert("<apescript sec=\"adada2018\"><url>" + server.Url + "/blog</url></apescript>", false);
            Assert.Equal(server.Url + "/blog", SEC.GetUrlLink());
            Assert.Contains("narration:talk(name=narrator,text=\"Next topic is 'First's post'.\",wait=yes)", script);
            Assert.Contains("narration:talk(name=narrator,text=\"Hello there.\",wait=yes)", script);
            Assert.Contains("narration:talk(name=narrator,text=\"After the picture.\",wait=yes)", script);
            // Text after the last period is spoken too.
            Assert.Contains("narration:talk(name=narrator,text=\"See you soon\",wait=yes)", script);
            Assert.Contains("drawing:setimage(name=mainimage,filename=" + pic + ",", script);
            Assert.Contains("text=\"Blog for ADADA\"", script);
            Assert.Contains("drawing:delete(name=mainimage)", script);

            ZTvmlengine teg = Scene.Build();
            teg.playScript(script);
            // 1.5 s lets the show's first drawing and caption appear in the report.
            Engine.Run(1.5f);
            Assert.Contains("drawing supercard (x 96, y 54, w 1728, h 216)", Report.Screen());
            Assert.Contains("\"ADADA Blog\"", Report.Screen());

            // The Japanese converter splits sentences at the Japanese full stop.
            script = APE.Convert("<apescript sec=\"japanese2019\"><url>" + server.Url + "/nihongo</url></apescript>", false);
            Assert.Contains("text=\"次の話題は「最初」です。\"", script);
            Assert.Contains("text=\"こんにちは。\"", script);
            Assert.Contains("text=\"元気です。\"", script);

            // An unknown sec gives a spoken message rather than an empty script.
            Assert.Contains("text=\"指定されたSECが無いみたいです。\"", APE.Convert("<apescript sec=\"nosuch\"><url>x</url></apescript>", false));
            // Without a url element the converter returns an empty script.
            Assert.Equal("", SEC.Convert("<talk>no address</talk>", "adada2018"));
        }
    }

    [Fact]
    public void AnalyseBlogArticlesListsTitlesLinksScriptsAndIcons()
    {
        var pages = new Dictionary<string, byte[]>();
        using (var server = new Served(pages))
        {
            string dir = Fixtures.Folder();
            // Fixtures.Png writes the icon 6 pixels wide, as the last assert checks.
            pages["/icon.png"] = File.ReadAllBytes(Fixtures.Png(Path.Combine(dir, "icon.png"), 6, 3, 9, 9, 9));
            // &nbsp; in the title becomes a plain space, the figure's image becomes mainimage, and
            // the last paragraph is followed by mainimageoff.
            pages["/blog"] = Bytes(Page(server.Url, "h1", "A&nbsp;day out", "<p>We went out.</p>\n<figure class=\"wp\"><img class=\"i\" src=\""
                + server.Url + "/icon.png\"></figure>\n<p>It was fun</p>\n"));
            string[] titles = null, scripts = null, urls = null;
            Texture[] icons = null;
            SEC.AnalyseBlogArticles(server.Url + "/blog", "myape", ref titles, ref icons, ref scripts, ref urls);
            Assert.Equal(new[] { "A day out" }, titles);
            Assert.Equal(new[] { server.Url + "/first" }, urls);
            Assert.StartsWith("<apescript ape=\"myape\">", scripts[0]);
            Assert.Contains("<talk>We went out.</talk>", scripts[0]);
            Assert.Contains("<mainimage>" + server.Url + "/icon.png</mainimage>", scripts[0]);
            Assert.Contains("<talk>It was fun</talk>\n<mainimageoff></mainimageoff>", scripts[0]);
            Assert.Equal(6, icons[0].width);
        }
    }

    [Fact]
    public void TErrorKeepsTheMessageWithTheScriptLine()
    {
        ZTvmlengine teg = Scene.Build();
        var obj = new GameObject("loader");
        try
        {
            // TError is static, so its data and error are cleared before the first message.
            TError.SetTVMLData(null);
            TError.ResetError();
            TError.Log(obj, "first");
            Assert.StartsWith("Object: loader\r\nException Message : \r\nfirst\r\n[", TError.GetError());
            // The missing picture makes the second line fail; the message gives its row as 1 for
            // that second line.
            teg.playScript("wait(time=0)\ndrawing:setimage(name=a,filename=nosuch.png)");
            Engine.Run(0.5f);
            Assert.StartsWith("Error!!\r\ntvml: drawing:setimage(name=a,filename=nosuch.png)\r\n row : 1\r\nObject: TDrawingGenerator\r\n", TError.GetError());
            string kept = TError.GetError();
            // A message with no object only goes to the log and leaves the kept error as it was.
            TError.Log("only the log");
            Assert.Equal(kept, TError.GetError());
            Assert.Contains("Exception Message : \r\nonly the log", Engine.Log);
            TError.ResetError();
            Assert.Equal("", TError.GetError());
        }
        finally
        {
            // Restores TError's static state so later tests start clean.
            TError.SetTVMLData(null);
            TError.SetPlayRow(-1);
        }
    }
}
