using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawingTests
{
    static GUITexture Box(string name) { return GameObject.Find(name).GetComponent<GUITexture>(); }
    static GUIText Text(string name) { return GameObject.Find(name + ":Text").GetComponent<GUIText>(); }
    static void Rect(Rect expected, Rect actual, float within = 0.01f)
    {
        Assert.True(Mathf.Abs(expected.x - actual.x) <= within && Mathf.Abs(expected.y - actual.y) <= within
            && Mathf.Abs(expected.width - actual.width) <= within && Mathf.Abs(expected.height - actual.height) <= within,
            "expected " + expected + ", got " + actual);
    }
    const string Base = "drawing:openbase(name=box,x=10%,y=20%,width=30%,height=20%,layer=1,color=#ff0000)\n";

    [Fact]
    public void OpenbasePlacesAColouredBoxOnItsLayer()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:openbase(name=corner,x=-50%,y=50%,refmode=topleft,width=30%,height=20%,layer=1,color=#00ff00)\n"
            + "drawing:display(name=box,switch=on)\ndrawing:display(name=corner,switch=on)");
        Engine.Run(5 / 60f);
        // 10% right and 20% up of the middle, in halves of the screen: the box is centred on (1152, 756).
        Rect(new Rect(864, 648, 576, 216), Box("box").ScreenRect());
        Assert.Equal(Color.red, Box("box").color);
        // Its top-left corner on the screen's top-left corner.
        Rect(new Rect(0, 1080 - 216, 576, 216), Box("corner").ScreenRect());
        // The newer drawing took layer 1 and pushed the first back.
        Assert.Equal(1f, Box("corner").transform.position.z);
        Assert.Equal(2f, Box("box").transform.position.z);
        Assert.Contains("drawing box (x 864, y 648, w 576, h 216) rgba(1, 0, 0, 1)", Report.Screen());

        // Decimals are read with a dot, whatever the culture.
        Scene.InCommaCulture(() => teg.playOnelinetvml("drawing:openbase(name=half,x=0.5%,y=0%,width=10.5%,height=10%,layer=1,color=#ff0000)"));
        Engine.RunFrame();
        Assert.Equal(201.6f, Box("half").ScreenRect().width, 1);
    }

    [Fact]
    public void SettextLaysOutTaggedTextInItsBox()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hello<br></br>World,align=left)\n"
            + "drawing:settext(name=t2,parent=box,text=<font size='30' color='#0000ff'>Big</font>,align=center)\n"
            + "drawing:settext(name=t3,text=<border color='#00ff00' width='2'>Edged</border>,x=0%,y=-40%,width=50%,height=10%)\n"
            + "drawing:settext(name=t4,text=A rather long line of words that needs wrapping,width=10%,height=20%,overtext=flowreturn)\n"
            + "drawing:settext(name=t5,text=Short,width=40%,height=10%,overtext=fit)\n"
            + "drawing:settext(name=t6,text=<font r='0' b='0'>Green</font>)\n"
            + "drawing:settext(name=t7,text=One<br>Two)\ndrawing:settext(name=t8,text=,overtext=fit)");
        Engine.Run(9 / 60f);
        Assert.Equal("Hello\nWorld", Text("t1").text);
        Assert.False(Text("t1").enabled);
        teg.playOnelinetvml("drawing:display(name=box,switch=on)");
        Assert.True(Text("t1").enabled);
        // Left-aligned: the text starts at the box's left edge, in the box's middle height.
        Rect r = Text("t1").GetScreenRect();
        Assert.Equal(864f, r.x, 1);
        Assert.Equal(756f, r.y + r.height / 2, 1);
        Assert.Equal(30, Text("t2").fontSize);
        Assert.Equal(Color.blue, Text("t2").material.color);
        // Channels left out of a font tag are full, and the colour opaque.
        Assert.Equal(Color.green, Text("t6").material.color);
        Assert.Equal("Big", Text("t2").text);
        Assert.Equal(1152f, Text("t2").GetScreenRect().center.x, 1);
        // A border of 2 pixels: outline copies around the text, in the border colour.
        var edges = GameObject.FindObjectOfType<TDrawingDB>().Search("t3").BorderObjects.Cast<GameObject>().ToList();
        Assert.NotEmpty(edges);
        Assert.All(edges, e => Assert.Equal("Edged", e.GetComponent<GUIText>().text));
        Assert.All(edges, e => Assert.Equal(Color.green, e.GetComponent<GUIText>().material.color));
        // flowreturn breaks the line to fit the box's width.
        Assert.True(Text("t4").text.Contains("\n"));
        Assert.True(Text("t4").GetScreenRect().width <= 192);
        // fit grows the font until the line fills the box's width.
        Assert.InRange(Text("t5").GetScreenRect().width, 768f - 10, 768f + 10);
        // A break with no closing tag, and an empty text to fit, set up like the others.
        Assert.Equal("One\nTwo", Text("t7").text);
        Assert.Equal("", Text("t8").text);
    }

    [Fact]
    public void SetimageSizesThePictureOnceLoaded()
    {
        string dir = Fixtures.Folder();
        Fixtures.Png(Path.Combine(dir, "pic.png"), 40, 20, 0, 255, 0);
        ZTvmlengine teg = Scene.Build();
        teg.setDataSearchPath(dir);
        teg.playScript(Base + "drawing:setimage(name=img,parent=box,filename=pic.png,width=50%,height=50%,aspect=fit)\n"
            + "drawing:setimage(name=blank,filename=Draw/clear,x=0%,y=0%,width=10%,height=10%,aspect=free)\nwait(time=1)");
        Engine.Run(3 / 60f);
        // Held until the picture has loaded; not yet sized.
        Assert.Equal(2, teg.getLinenumber());
        Assert.Equal(0f, Box("img").ScreenRect().width);
        Engine.Run(0.5f);
        GUITexture img = Box("img");
        Assert.Equal(40, img.texture.width);
        // Half the box is 288 x 108; the 2:1 picture fits it as 216 x 108, centred in the box.
        Rect(new Rect(1152 - 108, 756 - 54, 216, 108), img.ScreenRect());
        Assert.Equal(4, Box("blank").texture.width);
        Rect(new Rect(960 - 96, 540 - 54, 192, 108), Box("blank").ScreenRect());
        Assert.Equal(4, teg.getLinenumber());
    }

    [Fact]
    public void DisplayShowsAndHidesADrawingWithItsChildren()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hi)\ndrawing:display(name=box,switch=on)\ndrawing:display(name=box,switch=off)");
        Engine.Run(3 / 60f);
        Assert.True(Box("box").enabled);
        Assert.True(Text("t1").enabled);
        Engine.RunFrame();
        Assert.False(Box("box").enabled);
        Assert.False(Box("t1").enabled);
        Assert.False(Text("t1").enabled);
        Assert.DoesNotContain("drawing box", Report.Screen());
    }

    [Fact]
    public void MoveGlidesWithChildrenAndStopLeavesItWhereItIs()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hi)\ndrawing:display(name=box,switch=on)\n"
            + "drawing:move(name=box,x=-10%,y=20%,speed=1,wait=yes)\nwait(time=0.5)\ndrawing:move(name=box,x=10%,y=20%,speed=2)\ndrawing:wait_move(name=box)\nwait(time=3)");
        Engine.Run(4 / 60f + 0.5f);
        Assert.Equal(4, teg.getLinenumber());
        Assert.Equal(864f - 192, Box("box").ScreenRect().x, 8f);
        Assert.Equal(Box("box").ScreenRect().x, Box("t1").ScreenRect().x, 0.01);
        Engine.Run(0.7f);
        Assert.Equal(864f - 384, Box("box").ScreenRect().x, 7f);
        Assert.Equal(5, teg.getLinenumber());
        Engine.Run(1.4f);
        Assert.Equal(7, teg.getLinenumber());
        teg.playOnelinetvml("drawing:stop(name=box)");
        float x = Box("box").ScreenRect().x;
        Engine.Run(0.5f);
        Assert.Equal(x, Box("box").ScreenRect().x);
        Assert.True(x > 480 && x < 864, "stopped at " + x);

        // A target less than half a pixel away ends the move at once; a move given no x moves only up or down.
        teg.playScript(Base + "drawing:move(name=box,x=10.01%,y=20%,speed=1,wait=yes)\nwait(time=0.1)");
        Engine.Run(0.5f);
        Assert.Equal(3, teg.getLinenumber());
        GameObject.FindObjectOfType<TDrawingDB>().Search("box").Move(null, "0%", 0.1f, false);
        Engine.Run(0.5f);
        Rect(new Rect(864, 432, 576, 216), Box("box").ScreenRect(), 1f);
    }

    [Fact]
    public void FadeStepsTheAlphaToTheOpacityAndHoldsTheScript()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hi)\ndrawing:display(name=box,switch=on)\ndrawing:fade(name=box,transparent=50%,speed=1)\n"
            + "wait(time=1)\ndrawing:fade(name=box,transparent=100%,speed=0.5,wait=no)\ndrawing:wait_fade(name=box)\nwait(time=1)");
        Engine.Run(4 / 60f + 0.5f);
        Assert.InRange(Box("box").color.a, 0.65f, 0.8f);
        Assert.Equal(4, teg.getLinenumber());
        Engine.Run(0.9f);
        Assert.Equal(5, teg.getLinenumber());
        Assert.Equal(0.5f, Box("box").color.a, 2);
        Assert.Equal(0.5f, Text("t1").material.color.a, 2);
        Engine.Run(1.1f);
        Assert.Equal(7, teg.getLinenumber());
        Engine.Run(0.6f);
        Assert.Equal(8, teg.getLinenumber());
        Assert.Equal(1f, Box("box").color.a);
        Assert.Equal(1f, Text("t1").material.color.a);

        // A text fading to the opacity it already has lets the script go on.
        teg.playScript("drawing:settext(name=t9,text=Hi)\ndrawing:fade(name=t9,transparent=100%,speed=1)\nwait(time=0.1)");
        Engine.Run(0.5f);
        Assert.Equal(3, teg.getLinenumber());
    }

    [Fact]
    public void ChildrenArePlacedOnTheirParentWhereItIsNow()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hi,x=30%,width=20%,height=50%)\ndrawing:move(name=t1,x=0%,y=0%,speed=1,wait=yes)\n"
            + "drawing:move(name=box,x=-10%,y=20%,speed=1,wait=yes)\ndrawing:setimage(name=img,parent=box,filename=Draw/clear,width=10%,height=10%,align=left)\nwait(time=1)");
        Engine.Run(2.5f);
        Rect box = Box("box").ScreenRect();
        Assert.Equal(864f - 384, box.x, 8f);
        Scene.Near(box.center, Box("t1").ScreenRect().center, 8f);
        Assert.Equal(box.x, Box("img").ScreenRect().x);
    }

    [Fact]
    public void DeleteRemovesTheDrawingAndItsChildren()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:settext(name=t1,parent=box,text=Hi)\ndrawing:settext(name=t2,parent=box,text=Ho)\ndrawing:delete(name=t1)\n"
            + "drawing:display(name=box,switch=on)\ndrawing:delete(name=box)");
        Engine.Run(5 / 60f);
        Assert.Null(GameObject.Find("t1:Text"));
        Assert.True(Text("t2").enabled);
        Engine.RunFrame();
        Assert.Null(GameObject.Find("box"));
        Assert.Null(GameObject.Find("t2"));
        Assert.Null(GameObject.Find("t2:Text"));
        Assert.Null(GameObject.FindObjectOfType<TDrawingDB>().Search("box"));
    }

    [Fact]
    public void ViewportChangeLaysDrawingsOutAgain()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript(Base + "drawing:setimage(name=img,parent=box,filename=Draw/clear,width=10%,height=10%,align=left)");
        Engine.Run(0.2f);
        teg.setPlayerViewPortRect(0, 0, 0.5f, 0.5f);
        Rect(new Rect(432, 324, 288, 108), Box("box").ScreenRect());
        Assert.Equal(432f, Box("img").ScreenRect().x);
    }

    [Fact]
    public void AMissingPictureIsRecordedAndTheScriptGoesOn()
    {
        ZTvmlengine teg = Scene.Build();
        TError.ResetError();
        teg.playScript("drawing:setimage(name=bad,filename=" + Path.Combine(Fixtures.Folder(), "nosuch.png") + ")\nwait(time=0.1)");
        Engine.Run(0.2f);
        Assert.Contains("nosuch.png", TError.GetError());
        Assert.Equal(2, teg.getLinenumber());
    }
}
