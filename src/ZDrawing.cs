/*
 * Shows one subtitle line on a Canvas loaded from the Resources prefab Zdrawing, with an Image
 * panel behind it sized to the text. initialize has to run first, because it creates the canvas
 * and finds the ZActorDB and ZNarratorDB on the same GameObject. Styles set by SetSubtitle or
 * Setcaption are held in fields and take effect on the next Subtitle call. Each frame, Subtitle_
 * hides the canvas after a fixed display time, or, when the display time is 0, once no actor or
 * narrator is talking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class ZDrawing : MonoBehaviour {
    Canvas prefab;
    Canvas drawingplane;
    public Text textplane;
    Image panelplane;
    float initwidth;
    float initheight;
    float initxoff;
    float inityoff;
    ZActorDB actordb;
    ZNarratorDB narratordb;

    float subtitletimer;
    public bool subtitlestatus;
    float currrentFontsize;
    float currentDisplaytime;
    string currentColor;
    string currentFont;
    float currentX;
    float currentY;
    float currentWidth;
    float currentHeight;
    bool currentTextboxfil;
    string currentTextboxcolor;
    float currentTextboxtransparancy;
    float currentTextboxmarin;

    public string tempFontsize;
    public float tempDisplaytime;

    /// <summary>
    /// The viewport defaults to the full screen in fractions until setViewPortRect replaces it.
    /// </summary>
    void Awake () {
        initxoff = inityoff = 0;
        initwidth = initheight = 1;
    }
 
    void Start () {
	}
	

	void Update () {
        Subtitle_ ();
	}

    public void initialize() {

        // GetComponentInChildren takes the first Text and the first Image under the canvas, so the
        // prefab's hierarchy decides which ones are used.
        GameObject prefabObj = Resources.Load<GameObject>("Zdrawing");
        prefab = prefabObj.GetComponent<Canvas>();
        drawingplane = Instantiate(prefab);
        drawingplane.enabled = false;
        textplane = drawingplane.GetComponentInChildren<Text>();
        panelplane= drawingplane.GetComponentInChildren<Image>();

        initSubtitle ();
        actordb = GetComponent<ZActorDB> ();
        narratordb = GetComponent<ZNarratorDB> ();

        subtitlestatus = false;
        currrentFontsize = 0.05f;
        currentDisplaytime = 0;
        currentColor="#ffffff";
        currentX=0;
        currentY=0;
        currentWidth=1;
        currentHeight=1;
        currentTextboxfil = true;
        currentTextboxcolor = "#000000";
        currentTextboxtransparancy = 0.5f;
        currentTextboxmarin = 0.1f;
        // Subtitle enables the canvas through SubtitleSizeset, so it is disabled again here to
        // start hidden with the default styles already applied.
        Subtitle("");
        drawingplane.enabled = false;

        // These hold the raw values later passed to SetSubtitle; the start values match the 0.05
        // and 0 set above.
        tempFontsize = "5%";
        tempDisplaytime = 0;

    }

    public void reset() {
        drawingplane.enabled = false;
    }

    public void setViewPortRect(float xoff,float yoff,float width,float height){
        initxoff = xoff;
        inityoff = yoff;
        initwidth = width;
        initheight = height;
    }

    public void initSubtitle (){
    }

    public void Subtitle(string text){
        // Font size is a fraction of the viewport height in pixels: 0.05 on a full 1080-pixel-high
        // viewport gives 54.
        float wph = initheight * Screen.height;
        textplane.text = text;
        textplane.fontSize = (int)(currrentFontsize * wph);
        // Sizing has to follow setting the text, because the panel is sized from the text's
        // preferred width and height.
        SubtitleSizeset ();
        subtitletimer = Time.fixedTime;
    }

    public void SubtitleSizeset(){
        float wxoff = initxoff * Screen.width;
        float wyoff = inityoff * Screen.height;
        float wpw = initwidth * Screen.width;
        float wph = initheight* Screen.height;
        subtitlestatus=true;
        drawingplane.enabled = true;
        textplane.color = CalcHexColor (currentColor, 0);
        float textpw = textplane.preferredWidth;
        float textph = textplane.preferredHeight;
        // Offsets are measured from the screen centre. On a 1920x1080 screen with the full
        // viewport and currentX and currentY at 0, textx is -960 + 960 + 0 = 0 and texty is
        // textph/2.
        float textx =  - Screen.width / 2f + (wxoff + wpw / 2) + wpw * currentX;
        float texty =  - Screen.height / 2f + (wyoff + wph / 2) + wph * currentY + textph / 2;
        textplane.rectTransform.anchoredPosition = new Vector2(textx,texty);
        textplane.rectTransform.sizeDelta=new Vector2(wpw * currentWidth, wph * currentHeight);
        float panelx = textplane.rectTransform.anchoredPosition.x;
        float panely = textplane.rectTransform.anchoredPosition.y;
        panelplane.rectTransform.anchoredPosition = new Vector2(panelx,panely);

        // The preferred width can be larger than the text box, so the panel width is capped at the
        // box width.
        if (textpw > wpw * currentWidth)
            textpw = wpw * currentWidth;

        // The margin is a fraction of the font size in pixels. With 0.05, 1080 and 0.1, the panel
        // is 5.4 pixels larger than the text in each direction.
        panelplane.rectTransform.sizeDelta = new Vector2(textpw + currrentFontsize * wph * currentTextboxmarin, textph + currrentFontsize * wph * currentTextboxmarin);

        // When fill is off, a transparency of 1 gives alpha 0, so the panel is not seen.
        if(currentTextboxfil == true){
            panelplane.color = CalcHexColor (currentTextboxcolor, currentTextboxtransparancy);
        } else {
            panelplane.color = CalcHexColor (currentTextboxcolor, 1);
        }

        subtitletimer = Time.fixedTime;
    }

    Color CalcHexColor(string hex,float transparancy){
        // Accepts exactly six hex digits with an optional leading #; anything else, including
        // three-digit forms, falls back to white.
        Match matched = Regex.Match(hex, @"^#?(([0-9]|[a-f]|[A-F]){6})$");
        if (matched.Success) {
            var hexValue = matched.Groups[1].Value;
            var rHex = hexValue.Substring(0 * 2, 2);
            var gHex = hexValue.Substring(1 * 2, 2);
            var bHex = hexValue.Substring(2 * 2, 2);
            var r = Convert.ToByte(rHex, 16);
            var g = Convert.ToByte(gHex, 16);
            var b = Convert.ToByte(bHex, 16);
            // Alpha is the inverse of transparency: 0.5 gives (byte)127.5 = 127, and 0 gives 255.
            var a = (byte)((1 - transparancy)*255);
            return new Color32(r, g, b, a);
        }
        return Color.white;
    }

    /// <summary>
    /// A display time of -1 never hides the subtitle. Timing is measured from the last Subtitle or
    /// SubtitleSizeset call, since both reset subtitletimer.
    /// </summary>
    void Subtitle_(){
        if (subtitlestatus == true) {
            if (currentDisplaytime == -1)
                return;
            if (currentDisplaytime != 0) {
                if (Time.fixedTime - subtitletimer > currentDisplaytime) {
                    drawingplane.enabled = false;
                    subtitlestatus = false;
                }
            } else {
                // Talking is ORed over every actor and narrator, so a single one still speaking
                // keeps the subtitle up.
                bool talking = false;
                for (int i = 0; i < actordb.num; i++) {
                    ZActor actor = actordb.getActorById (i);
                    talking |= actor.IsTalk();
                }
                for (int i = 0; i < narratordb.num; i++) {
                    ZNarrator narrator = narratordb.getNarratorById (i);
                    talking |= narrator.IsTalk ();
                }
                if (talking == false) {
                    drawingplane.enabled = false;
                    subtitlestatus = false;
                }
            }
        }
    }

    /// <summary>
    /// Turning the canvas on does not set subtitlestatus, so Subtitle_ will not hide it until
    /// Subtitle is called again.
    /// </summary>
    public void SwitchSubtitle(bool sw){
        if(sw == true){
            drawingplane.enabled = true;
        } else {
            drawingplane.enabled = false;
            subtitlestatus = false;
        }
    }

    /// <summary>
    /// The parsed size is used for layout, while the raw string and time are kept in the temp
    /// fields.
    /// </summary>
    public void SetSubtitle(string fontsize,float displaytime){
        currrentFontsize = calcpercentage (fontsize);
        currentDisplaytime = displaytime;
        tempFontsize = fontsize;
        tempDisplaytime = displaytime;
    }

    /// <summary>
    /// Every percentage argument passes through calcpercentage, so each must be a plain number or a
    /// number followed by %.
    /// </summary>
    public void Setcaption(float displaytime,string color,string font,string fontsize,string x,string y,string height,string width,bool border,string borderwidth,string bordercolor,bool textboxfill,string textboxcolor,string textboxtransparency,string textboxmargin){
        currentDisplaytime = displaytime;
        currrentFontsize = calcpercentage (fontsize);
        currentColor = color;
        currentFont = font;
        currentX = calcpercentage (x);
        currentY = calcpercentage (y);
        currentWidth = calcpercentage (width);
        currentHeight = calcpercentage (height);
        currentTextboxfil = textboxfill;
        currentTextboxcolor = textboxcolor;
        currentTextboxtransparancy = calcpercentage (textboxtransparency);
        currentTextboxmarin = calcpercentage (textboxmargin);
    }

    /// <summary>
    /// "5%" gives 0.05 and "0.05" is taken as is, with a dot as the decimal point whatever the
    /// culture. float.Parse throws on an empty or non-numeric string.
    /// </summary>
    float calcpercentage(string val){
        float calc = 0;
        int index = val.IndexOf ("%");
        if (index == -1) {
            calc = float.Parse (val, CultureInfo.InvariantCulture);
        } else {
            calc = float.Parse (val.Remove (index), CultureInfo.InvariantCulture) / 100f;
        }
        return calc;
    }
}
