/*
 * Scrapes blog-style web pages and rewrites them as apescript XML made of talk lines, captions,
 * pauses and image cues for APE.Convert to expand. Convert picks a converter by the sec name. Each
 * page-reading converter takes a <url> element from the script body and downloads that page with a
 * blocking loop. It then cuts out each <article> block's heading link and entry-content body,
 * decodes a few HTML entities and emits a single apescript covering every article.
 * AnalyseBlogArticles scrapes pages with h1 heading links the same way, but returns one separate
 * script per article along with its title, link and first image as a texture. The last URL found
 * by a converter is kept for GetUrlLink.
 */
using System;
using UnityEngine;



public class SEC : MonoBehaviour
{
    /// <summary>
    /// Set by the page-reading converters to the URL found in the script, and kept across calls. It
    /// stays empty until one of them finds a &lt;url&gt; element.
    /// </summary>
    static string url = "";

    public static string GetUrlLink()
    {
        return url;
    }

    /// <summary>
    /// Any secname besides the two listed falls through to Converter_default, so an unknown name
    /// yields a one-line placeholder script rather than an exception.
    /// </summary>
    public static string Convert(string inputxml, string secname)
    {
        string apedata="";

        switch (secname)
        {
            case "adada2018":
                apedata = Converter_ADADA2018(inputxml);
                break;
            case "japanese2019":
                apedata = Converter_Japanese2019(inputxml);
                break;
            default:
                apedata = Converter_default(inputxml);
                break;
        }

        return apedata;
    }

    /// <summary>
    /// Fills the four ref arrays in parallel, one slot per &lt;article&gt; found. Titles and urls
    /// come from the h1 heading link. Scripts hold a complete apescript whose root names defaultape
    /// as its ape. Icons hold the texture of the article's first figure image, or null if it has
    /// none. The page and every icon are downloaded with blocking loops.
    /// </summary>
    public static void AnalyseBlogArticles(string url, string defaultape, ref string[] titles, ref Texture[] icons, ref string[] scripts, ref string[] urls)
    {
        WWW www = new WWW(url);
        while (!www.isDone) ;
        string httpdata = www.text;
        www.Dispose();
        // Singleline lets . span newlines, and the lazy (.*?) makes each match end at the first
        // closing tag. The opening tag needs a space after article, so a bare <article> is not
        // matched.
        System.Text.RegularExpressions.MatchCollection articles = System.Text.RegularExpressions.Regex.Matches(httpdata, @"<article .*?>(.*?)</article>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        string[] resText = new string[articles.Count];
        string[] linktexts = new string[articles.Count];
        string[] linkurl = new string[articles.Count];

        int count = 0;
        int h = 0;
        foreach (System.Text.RegularExpressions.Match match in articles)
        {
            string articletext = match.Groups[1].Value;
            // A failed Match gives empty group values, so an article without a matching heading
            // link or content div gets an empty title, link or body instead of an exception.
            string heading = System.Text.RegularExpressions.Regex.Match(articletext, @"<h1 .*?>(.*?)</h1>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
            System.Text.RegularExpressions.Match title = System.Text.RegularExpressions.Regex.Match(heading, @"<a href=""(.*?)"".*?>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            linkurl[h] = title.Groups[1].Value;
            linktexts[h] = title.Groups[2].Value;
            // The body runs only up to the first </div> after the entry-content div opens.
            System.Text.RegularExpressions.Match match2 = System.Text.RegularExpressions.Regex.Match(articletext, @"<div class=""entry-content.*?"">(.*?)</div>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            resText[h] = match2.Groups[1].Value;

            h++;
        }
        // Equals the number of articles matched, so all arrays below share one index per article
        // in page order.
        count = h;
        titles = new string[count];
        icons = new Texture[count];
        scripts = new string[count];
        urls = new string[count];

        h = 0;
        while (h < count)
        {
            titles[h] = linktexts[h];
            urls[h] = linkurl[h];
            h++;
        }

        h = 0;
        while (h < count)
        {
            // Only these entities are decoded. The three numbered quote entities all become a
            // plain apostrophe, and any other entity stays as written.
            titles[h] = titles[h].Replace("&nbsp;", " ");
            titles[h] = titles[h].Replace("&#8217;", "'");
            titles[h] = titles[h].Replace("&#8220;", "'");
            titles[h] = titles[h].Replace("&#8221;", "'");
            resText[h] = resText[h].Replace("&nbsp;", " ");
            resText[h] = resText[h].Replace("&#8217;", "'");
            resText[h] = resText[h].Replace("&#8220;", "'");
            resText[h] = resText[h].Replace("&#8221;", "'");

            h++;
        }
        string apedata = "";
        string mainimageuri = "";
        h = 0;
        while (h < count)
        {
            mainimageuri = "";

            // Intro: the title is shown as a title card and as a super and spoken once; then
            // captions are turned back on for the body.
            apedata = "<apescript ape=\"" + defaultape + "\">\n";
            apedata = apedata + "<setcaption>off</setcaption>\n";
            apedata = apedata + "<titlearticle subname=\"Art Guide\">" + titles[h] + "</titlearticle>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticle subname=\"Art Guide\">" + titles[h] + "</superarticle>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<talk>" + titles[h] + "</talk>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticleoff></superarticleoff>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<setcaption>on</setcaption>\n";

            bool hit_photo;
            hit_photo = false;
            string tmpstr = resText[h];
            // Consumes the body from the front. Each pass finds the first <p> and the first
            // <figure> in what is left, handles whichever starts earlier, and continues with the
            // text after its closing tag. Example: <figure>A</figure><p>B</p> handles the figure,
            // then the paragraph, then stops.
            while (true)
            {
                System.Text.RegularExpressions.Match match3 = System.Text.RegularExpressions.Regex.Match(tmpstr, @"<p.*?>(.*?)</p>(.*)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.Match match4 = System.Text.RegularExpressions.Regex.Match(tmpstr, @"<figure.*?>(.*?)</figure>(.*)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                string tagname = "p";
                if ((match3.Success == false) && (match4.Success == false))
                {
                    break;
                }
                else if ((match3.Success == true) && (match4.Success == false))
                {
                    tagname = "p";
                }
                else if ((match3.Success == false) && (match4.Success == true))
                {
                    tagname = "figure";
                }
                else
                {
                    // Both found: the earlier start wins. They cannot start at the same index,
                    // since the character after < differs.
                    if (match3.Index < match4.Index)
                    {
                        tagname = "p";
                    }
                    else
                    {
                        tagname = "figure";
                    }
                }
                if (tagname == "p")
                {
                    string contenttext = match3.Groups[1].Value;
                    tmpstr = match3.Groups[2].Value;
                    // A paragraph holding any 。, ． or . is split into sentences. Each non-empty
                    // piece becomes a talk ending in a half-width period, except the last piece.
                    // Example: Hello. Bye. splits into Hello, Bye and an empty piece, giving talks
                    // Hello. and Bye.; Hello. Bye gives Hello. and Bye.
                    if (System.Text.RegularExpressions.Regex.Match(contenttext, @"(.*?)[。．.]", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                    {
                        string[] words = contenttext.Split('。', '．', '.');
                        for (int j = 0; j < words.Length; j++)
                        {
                            // Line breaks and tabs are removed, and a space followed by a no-break
                            // space becomes one space, before the emptiness check.
                            string localtmp = words[j].Trim().Replace("\n", "").Replace("\r", "").Replace("\t", "");
                            localtmp = localtmp.Replace(" \u00A0", " ");
                            if (localtmp != "")
                            {
                                localtmp = localtmp.Trim();
                                if (j == (words.Length-1))
                                {
                                    apedata = apedata + "<talk>" + localtmp + "</talk>\n";
                                }
                                else
                                {
                                    apedata = apedata + "<talk>" + localtmp + ".</talk>\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A paragraph with no sentence mark is spoken whole, trimmed at both ends.
                        contenttext = contenttext.Trim();
                        apedata = apedata + "<talk>" + contenttext + "</talk>\n";
                    }
                    // A paragraph following a figure clears the main image after it is spoken, so
                    // each image stays up for one paragraph.
                    if (hit_photo == true)
                    {
                        apedata = apedata + "<mainimageoff></mainimageoff>\n";
                        hit_photo = false;
                    }
                }
                else if (tagname == "figure")
                {
                    string contenttext = match4.Groups[1].Value;
                    tmpstr = match4.Groups[2].Value;
                    // Takes the src of the first <img> in the figure; a figure without one yields
                    // an empty mainimage entry.
                    string imageuri = System.Text.RegularExpressions.Regex.Match(contenttext, @"<img .*?src=""(.*?)""", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    // Only the article's first figure becomes its icon.
                    if (mainimageuri=="")
                    {
                        mainimageuri = imageuri;
                    }
                    apedata = apedata + "<pause>2</pause>\n";
                    apedata = apedata + "<mainimage>" + imageuri + "</mainimage>\n";
                    apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
                    // Quotes in the title are written as &quot; so the attribute value stays
                    // well-formed XML.
                    apedata = apedata + "<superupperright secondline=\"" + titles[h].Replace("\"", "&quot;") + "\">Art Guide</superupperright>\n";
                    hit_photo = true;
                }

            }
            // Closing: any super and main image are cleared, and an XML comment marks the
            // article's end before the final pause.
            apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
            apedata = apedata + "<mainimageoff></mainimageoff>\n";
            apedata = apedata + "<!-- ここからスタジオに戻し -->\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "</apescript>\n";

            scripts[h] = apedata;

            // An article without figures leaves its icons slot null.
            if (mainimageuri != "")
            {
                www = new WWW(mainimageuri);
                while (!www.isDone) ;
                icons[h] = www.texture;
                www.Dispose();
            }
            h++;
        }


    }

    /// <summary>
    /// Builds one apescript for every article on the page named by the first &lt;url&gt; element in
    /// the input, or returns an empty string when there is none. Headings are h2 links; only their
    /// text is kept, as the title.
    /// </summary>
    static string Converter_ADADA2018(string inputxml)
    {
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(inputxml, @"<url>(.*?)</url>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (match.Success)
        {
            url = match.Groups[1].Value;
        }
        else
        {
            return "";
        }
        WWW www = new WWW(url);
        while (!www.isDone) ;
        string httpdata = www.text;
        www.Dispose();
        System.Text.RegularExpressions.MatchCollection articles = System.Text.RegularExpressions.Regex.Matches(httpdata, @"<article .*?>(.*?)</article>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        string[] titles = new string[articles.Count];
        string[] resText = new string[articles.Count];

        int count = 0;
        int h = 0;
        foreach (System.Text.RegularExpressions.Match match2 in articles)
        {
            string articletext = match2.Groups[1].Value;
            string heading = System.Text.RegularExpressions.Regex.Match(articletext, @"<h2 .*?>(.*?)</h2>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
            System.Text.RegularExpressions.Match title = System.Text.RegularExpressions.Regex.Match(heading, @"<a .*?>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            titles[h] = title.Groups[1].Value;
            System.Text.RegularExpressions.Match match3 = System.Text.RegularExpressions.Regex.Match(articletext, @"<div class=""entry-content.*?"">(.*?)</div>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            resText[h] = match3.Groups[1].Value;

            h++;
        }
        count = h;
        h = 0;
        while (h < count)
        {
            // Unlike the other two scrapers, &nbsp; is left as written here.
            titles[h] = titles[h].Replace("&#8217;", "'");
            titles[h] = titles[h].Replace("&#8220;", "'");
            titles[h] = titles[h].Replace("&#8221;", "'");

            resText[h] = resText[h].Replace("&#8217;", "'");
            resText[h] = resText[h].Replace("&#8220;", "'");
            resText[h] = resText[h].Replace("&#8221;", "'");
            h++;
        }

        string apedata = "";
        apedata = apedata + "<apescript>\n";
        h = 0;
        while (h < count)
        {
            // Per-article intro: captions off, the title shown as a super and announced in a
            // spoken lead-in, then captions back on for the body.
            apedata = apedata + "<setcaption>off</setcaption>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticle subname=\"ADADA Blog\">" + titles[h] + "</superarticle>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<talk>Next topic is '" + titles[h] + "'.</talk>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticleoff></superarticleoff>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<setcaption>on</setcaption>\n";

            bool hit_photo;
            hit_photo = false;
            // Only paragraphs opened exactly as <p>, with no attributes, are read. Any paragraph
            // holding an <a href=...> link counts as an image paragraph.
            foreach (System.Text.RegularExpressions.Match match3 in System.Text.RegularExpressions.Regex.Matches(resText[h], @"<p>(.*?)</p>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string contenttext = match3.Groups[1].Value;
                System.Text.RegularExpressions.Match match4 = System.Text.RegularExpressions.Regex.Match(contenttext, @"<a href=.*?>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (match4.Success)
                {
                    // Group 1 is the href of a link that wraps an img, not the img's src. If the
                    // link does not directly wrap an img, the mainimage entry is empty.
                    string imageuri = System.Text.RegularExpressions.Regex.Match(contenttext, @"<a href=""(.*?)""><img .*?src=""(.*?)""", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    apedata = apedata + "<pause>2</pause>\n";
                    apedata = apedata + "<mainimage>" + imageuri + "</mainimage>\n";
                    apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
                    apedata = apedata + "<superupperright secondline=\"" + titles[h].Replace("\"", "&quot;") + "\">Blog for ADADA</superupperright>\n";
                    hit_photo = true;
                }
                else
                {
                    // Text paragraphs are cut at each half-width period, and each piece is spoken
                    // with the period restored. Example: One. Two. Three gives talks One. and
                    // Two. (keeping the space after the first period), then Three from the
                    // remainder step.
                    if (hit_photo)
                    {
                        foreach (System.Text.RegularExpressions.Match match5 in System.Text.RegularExpressions.Regex.Matches(contenttext, @"(.*?)\.", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string localtmp = match5.Groups[1].Value;
                            localtmp = localtmp.Replace(" \u00A0", " ");
                            apedata = apedata + "<talk>" + localtmp + ".</talk>\n";
                        }
                        // Text after the last period, or a paragraph with none, is a talk of its own.
                        string rest = contenttext.Substring(contenttext.LastIndexOf('.') + 1).Replace(" \u00A0", " ").Trim();
                        if (rest != "") apedata = apedata + "<talk>" + rest + "</talk>\n";
                        // The paragraph right after an image paragraph also clears the main image.
                        apedata = apedata + "<mainimageoff></mainimageoff>\n";
                        hit_photo = false;
                    }
                    else
                    {
                        foreach (System.Text.RegularExpressions.Match match5 in System.Text.RegularExpressions.Regex.Matches(contenttext, @"(.*?)\.", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            string localtmp = match5.Groups[1].Value;
                            localtmp = localtmp.Replace(" \u00A0", " ");
                            apedata = apedata + "<talk>" + localtmp + ".</talk>\n";
                        }
                        // Text after the last period, or a paragraph with none, is a talk of its own.
                        string rest = contenttext.Substring(contenttext.LastIndexOf('.') + 1).Replace(" \u00A0", " ").Trim();
                        if (rest != "") apedata = apedata + "<talk>" + rest + "</talk>\n";
                    }
                }
            }
            // Each article ends by clearing the super and the image, marking its end with an XML
            // comment, and pausing 2.
            apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
            apedata = apedata + "<mainimageoff></mainimageoff>\n";
            apedata = apedata + "<!-- ここからスタジオに戻し -->\n";
            apedata = apedata + "<pause>2</pause>\n";
            h++;
        }

        apedata = apedata + "</apescript>\n";

        return apedata;
    }


    /// <summary>
    /// Same page scraping and per-article layout as the converter above, with a different caption
    /// name and lead-in text and with &amp;nbsp; also decoded.
    /// </summary>
    static string Converter_Japanese2019(string inputxml)
    {
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(inputxml, @"<url>(.*?)</url>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (match.Success)
        {
            url = match.Groups[1].Value;
        }
        else
        {
            return "";
        }
        WWW www = new WWW(url);
        while (!www.isDone);
        string httpdata = www.text;
        www.Dispose();
        System.Text.RegularExpressions.MatchCollection articles = System.Text.RegularExpressions.Regex.Matches(httpdata, @"<article .*?>(.*?)</article>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        string[] titles = new string[articles.Count];
        string[] resText = new string[articles.Count];

        int count = 0;
        int h = 0;
        foreach (System.Text.RegularExpressions.Match match2 in articles)
        {
            string articletext = match2.Groups[1].Value;
            string heading = System.Text.RegularExpressions.Regex.Match(articletext, @"<h2 .*?>(.*?)</h2>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
            System.Text.RegularExpressions.Match title = System.Text.RegularExpressions.Regex.Match(heading, @"<a .*?>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            titles[h] = title.Groups[1].Value;
            System.Text.RegularExpressions.Match match3 = System.Text.RegularExpressions.Regex.Match(articletext, @"<div class=""entry-content.*?"">(.*?)</div>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            resText[h] = match3.Groups[1].Value;

            h++;
        }
        count = h;
        h = 0;
        while (h < count)
        {
            titles[h] = titles[h].Replace("&nbsp;", " ");
            titles[h] = titles[h].Replace("&#8217;", "'");
            titles[h] = titles[h].Replace("&#8220;", "'");
            titles[h] = titles[h].Replace("&#8221;", "'");
            resText[h] = resText[h].Replace("&nbsp;", " ");
            resText[h] = resText[h].Replace("&#8217;", "'");
            resText[h] = resText[h].Replace("&#8220;", "'");
            resText[h] = resText[h].Replace("&#8221;", "'");
            h++;
        }

        string apedata = "";
        apedata = apedata + "<apescript>\n";
        h = 0;
        while (h < count)
        {
            apedata = apedata + "<setcaption>off</setcaption>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticle subname=\"TUTブログ\">" + titles[h] + "</superarticle>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<talk>次の話題は「" + titles[h] + "」です。</talk>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<superarticleoff></superarticleoff>\n";
            apedata = apedata + "<pause>1</pause>\n";
            apedata = apedata + "<setcaption>on</setcaption>\n";

            bool hit_photo;
            hit_photo = false;
            foreach (System.Text.RegularExpressions.Match match3 in System.Text.RegularExpressions.Regex.Matches(resText[h], @"<p>(.*?)</p>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string contenttext = match3.Groups[1].Value;
                System.Text.RegularExpressions.Match match4 = System.Text.RegularExpressions.Regex.Match(contenttext, @"<a href=.*?>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (match4.Success)
                {
                    string imageuri = System.Text.RegularExpressions.Regex.Match(contenttext, @"<a href=""(.*?)""><img .*?src=""(.*?)""", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    apedata = apedata + "<pause>2</pause>\n";
                    apedata = apedata + "<mainimage>" + imageuri + "</mainimage>\n";
                    apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
                    apedata = apedata + "<superupperright secondline=\"" + titles[h].Replace("\"", "&quot;") + "\">TUTブログ</superupperright>\n";
                    hit_photo = true;
                }
                else
                {
                    // Sentences end only at the full-width 。 or ．, so half-width periods stay
                    // inside a talk. Each piece except the last gets 。 restored. Example: AB。CD
                    // splits into AB and CD, giving talks AB。 and CD.
                    if (System.Text.RegularExpressions.Regex.Match(contenttext, @"(.*?)[。．]", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                    {
                        string[] words = contenttext.Split('。', '．');
                        for (int j = 0; j < words.Length; j++)
                        {
                            string localtmp = words[j].Trim().Replace("\n", "").Replace("\r", "").Replace("\t", "");
                            localtmp = localtmp.Replace(" \u00A0", " ");
                            if (localtmp != "")
                            {
                                if (j == (words.Length - 1))
                                {
                                    apedata = apedata + "<talk>" + localtmp + "</talk>\n";
                                }
                                else
                                {
                                    apedata = apedata + "<talk>" + localtmp + "。</talk>\n";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A paragraph with neither mark is spoken whole, untrimmed, with its line
                        // breaks kept.
                        apedata = apedata + "<talk>" + contenttext + "</talk>\n";
                    }
                    if (hit_photo)
                    {
                        apedata = apedata + "<mainimageoff></mainimageoff>\n";
                        hit_photo = false;
                    }
                }
            }
            apedata = apedata + "<superupperrightoff></superupperrightoff>\n";
            apedata = apedata + "<mainimageoff></mainimageoff>\n";
            apedata = apedata + "<!-- ここからスタジオに戻し -->\n";
            apedata = apedata + "<pause>2</pause>\n";
            h++;
        }

        apedata = apedata + "</apescript>\n";

        return apedata;
    }


    /// <summary>
    /// Ignores its input and returns a fixed script holding a single talk line; Convert uses it for
    /// any unknown sec name.
    /// </summary>
    static string Converter_default(string inputxml)
    {
        string apedata = "";
        apedata = apedata + "<apescript>\n";
        apedata = apedata + "<talk>指定されたSECが無いみたいです。</talk>\n";
        apedata = apedata + "</apescript>\n";

        return apedata;
    }


}
