/*
 * Turns an apescript XML document into output text by expanding per-tag templates. Initialize
 * stores the base path and server URL and allocates a 100-slot template table; it must run before
 * Convert. Convert reads the root's ape and sec attributes and loads the named template set from a
 * server, a local file or a Unity resource into the shared static table. It can hand the script
 * body to SEC to be rewritten, then expands each child element through the template whose tag
 * matches it, wrapped in the start and end templates. GetInfoFromApescript reads the title and
 * icon filename from a script without expanding anything.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Text;

/// <summary>
/// All state here is static, so every call shares one template table and one pair of apename and
/// secname values, which Convert overwrites on each call.
/// </summary>
public class APE : MonoBehaviour
{
    /// <summary>
    /// Written in place by the two parsers; after a load, only the first numtemplate entries belong
    /// to the current template set.
    /// </summary>
    static tvmltemplate[] templates;
    static int numtemplate;
    /// <summary>
    /// Base directory for local template files on Windows and Linux players.
    /// </summary>
    static string path;
    static string apename;
    static string secname;
    /// <summary>
    /// Prefix for template URLs when Convert is called with use_server true.
    /// </summary>
    static string server_url;

    /// <summary>
    /// Must be called before Convert, because it allocates the table the parsers write into;
    /// calling it again replaces that table with a fresh one.
    /// </summary>
    public static void Initialize(string pathname, string url)
    {
        path = pathname;
        server_url = url;
        templates = new tvmltemplate[100];
    }

    /// <summary>
    /// Reads the direct title and iconfilename children of an apescript root. A missing child gives
    /// an empty string, and a root with any other name leaves both ref arguments untouched.
    /// Malformed XML makes XmlDocument.Load throw.
    /// </summary>
    public static void GetInfoFromApescript(string apescript, ref string title, ref string iconfilename)
    {
        XmlDocument xd = new XmlDocument();
        xd.Load(new StringReader(apescript));
        XmlNode xn = xd.DocumentElement;
        if (xn.Name == "apescript")
        {
            XmlNode xn2;
            xn2 = xn.SelectSingleNode("title");
            if (xn2 == null)
            {
                title = "";
            }
            else
            {
                title = xn2.InnerText;
            }
            xn2 = xn.SelectSingleNode("iconfilename");
            if (xn2 == null)
            {
                iconfilename = "";
            }
            else
            {
                iconfilename = xn2.InnerText;
            }
        }
    }

    /// <summary>
    /// Returns the expanded text, or an empty string when the root is not named apescript. With no
    /// ape attribute, the template set named default is used.
    /// </summary>
    public static string Convert(string apescript, bool use_server)
    {
        string starttemplate = "";
        string tmpstr = "";
        string endtemplate = "";

        // Reset so that attributes from an earlier call do not carry into this one.
        apename = "";
        secname = "";

        XmlDocument xd = new XmlDocument();
        xd.Load(new StringReader(apescript));
        XmlNode xn = xd.DocumentElement;
        if (xn.Name == "apescript")
        {
            if (xn.NodeType == XmlNodeType.Element)
            {
                foreach (XmlNode attr in xn.Attributes)
                {
                    if (attr.Name == "ape")
                    {
                        apename = attr.Value;
                    }
                    if (attr.Name =="sec")
                    {
                        secname = attr.Value;
                    }
                }
            }

            if (apename=="")
            {
                apename = "default";
            }

            // Templates load before the SEC step, so the ape attribute of the original script, not
            // of the SEC output, picks the template set.
            ReadApeTemplate(apename, use_server);

            // SEC receives only the inner XML of the root and returns a whole document. Its root
            // then replaces the original, and its children are what get expanded.
            if (secname!="")
            {
                string converted_apescript = SEC.Convert(xn.InnerXml, secname);
                XmlDocument xd2 = new XmlDocument();
                xd2.Load(new StringReader(converted_apescript));
                xn = xd2.DocumentElement;
            }


            // If several templates are tagged start or end, the last one in the table wins.
            for (int i = 0; i < numtemplate; i++)
            {
                if (templates[i].tagname == "start")
                {
                    starttemplate = templates[i].template;
                }
                if (templates[i].tagname == "end")
                {
                    endtemplate = templates[i].template;
                }
            }

            // Walks only the direct children of the root, in document order. A node whose Name
            // matches no template tag adds nothing to the output.
            xn = xn.FirstChild;
            int pos = 0;
            string outputtemplate = "";
            while (xn != null)
            {
                // InnerText flattens any markup inside the element, so nested tags contribute only
                // their text.
                string contenttext = xn.InnerText;
                for (int i = 0; i < numtemplate; i++)
                {
                    // The first template with a matching tag is used; the break after appending
                    // stops the search.
                    if (xn.Name == templates[i].tagname)
                    {
                        outputtemplate = templates[i].template;
                        // Each pass replaces the first remaining placeholder, so the loop ends
                        // once none are left.
                        while (true)
                        {
                            // Example: in <img src="<$file$|none.png|>"> group 1 is file and group
                            // 2 is none.png. An empty name, as in <$$||>, stands for the element's
                            // text.
                            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(outputtemplate, @"<\$(.*?)\$\|(.*?)\|>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                            if (!m.Success)
                            {
                                break;
                            }
                            // The Replace calls below start searching at this index, so they
                            // rewrite this placeholder rather than an earlier tag in the template.
                            // Their pattern <(.*?)> runs from the placeholder's < to the next >,
                            // which is its closing |> when the name and default hold no >.
                            pos = m.Index;
                            string attrstr = "";
                            string attrname = m.Groups[1].Value;
                            string defvalue = m.Groups[2].Value;

                            bool got_attr_value = false;
                            // Empty name: the element text is used if there is any, otherwise the
                            // default. A default of $$ means the element text, which is empty at
                            // that point.
                            if (attrname == "")
                            {
                                if (contenttext != "")
                                {
                                    attrstr = contenttext;
                                }
                                else
                                {
                                    attrstr = defvalue;
                                    if (defvalue == "$$")
                                    {
                                        attrstr = contenttext;
                                    }
                                }
                                // Doubling every $ stops Regex.Replace from reading the value as a
                                // group reference. For example, a value of $5 is inserted
                                // literally, not as the text of group 5.
                                outputtemplate = new System.Text.RegularExpressions.Regex("<(.*?)>").Replace(outputtemplate, attrstr.Replace("$", "$$"), 1, pos);
                            }
                            else
                            {
                                // Named placeholder: the first attribute with exactly that
                                // case-sensitive name supplies the value, even when that value is
                                // empty.
                                if (xn.NodeType == XmlNodeType.Element)
                                {
                                    foreach (XmlNode attr in xn.Attributes)
                                    {
                                        if (attrname == attr.Name)
                                        {
                                            attrstr = attr.Value;
                                            got_attr_value = true;
                                            break;
                                        }
                                    }
                                }
                                if (got_attr_value)
                                {
                                    outputtemplate = new System.Text.RegularExpressions.Regex("<(.*?)>").Replace(outputtemplate, attrstr.Replace("$", "$$"), 1, pos);
                                }
                                else
                                {
                                    // No such attribute: fall back to the default, where $$ again
                                    // means the element text. For example, <$speed$|$$|> on
                                    // <talk>Hello</talk> yields Hello.
                                    attrstr = defvalue;
                                    if (defvalue == "$$")
                                    {
                                        attrstr = contenttext;
                                    }
                                    outputtemplate = new System.Text.RegularExpressions.Regex("<(.*?)>").Replace(outputtemplate, attrstr.Replace("$", "$$"), 1, pos);
                                }
                            }
                        }
                        // Expanded templates are joined in the order their elements appear.
                        tmpstr = tmpstr + outputtemplate;
                        break;
                    }
                }                    
                xn = xn.NextSibling;
            }
            return starttemplate + tmpstr + endtemplate;
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Fills the static table through one of the parsers. Nothing is parsed when the platform is
    /// not Windows, Linux or Android, or when the server request reports an error. In those cases
    /// the table keeps whatever an earlier load left in it.
    /// </summary>
    static void ReadApeTemplate(string apename, bool use_server)
    {
        TextAsset ta;

        if (use_server)
        {
            // The URL is server_url, then /APES/, the ape name and ape_windows.txt or
            // ape_android.txt. Other platforms get the bare ape_ suffix.
            string url = server_url + "/APES/" + apename + "/ape_";
            if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer  || UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer)
            {
                url += "windows.txt";
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                url += "android.txt";
            }
            WWW www = new WWW(url);
            while (!www.isDone) ;
            if (www.error == null)
            {
                // Here @ in the templates becomes this directory URL rather than a local path.
                ParseApeTemplateServer(www.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), server_url + "/APES/"+apename);
                return;
            }
        }
        else
        {
            if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.LinuxPlayer)
            {
                // Reads <path>/BROADCAST/APES/<apename>/ape.txt as UTF-8; its directory is what
                // replaces @ in the templates.
                string fname = Path.Combine(path, "BROADCAST", "APES", apename, "ape.txt");
                StreamReader sr = new StreamReader(fname, new UTF8Encoding());
                string dirpath = Path.GetDirectoryName(fname);
                ParseApeTemplate(sr, dirpath);
                sr.Close();
                return;
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // Resources.Load takes a path relative to a Resources folder with no file
                // extension. Here @ becomes that relative resource path.
                ta = (UnityEngine.Resources.Load("APES/" + apename + "/ape") as TextAsset);
                ParseApeTemplateServer(ta.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), "APES/" + apename);
            }
        }
    }

    /// <summary>
    /// Reads blocks made of a &lt;tag&gt; line, body lines and a &lt;/tag&gt; line. Lines outside a
    /// block are ignored. Inside a block, every line other than the exact closing line is kept
    /// verbatim with \n appended, so tag-like lines can appear in a body.
    /// </summary>
    static void ParseApeTemplate(StreamReader sr, string directory_path)
    {
        string line = "";
        string template = "";
        bool template_tag_found = false;
        int i = 0;
        while (true)
        {
            line = sr.ReadLine();
            if (line == null)
            {
                break;
            }
            // Every < and > is stripped from the opening line, so <talk> gives the tag name talk.
            if (line.StartsWith("<") && line.EndsWith(">") && !template_tag_found)
            {
                template_tag_found = true;
                template = "";
                templates[i].tagname = line.Replace("<", "").Replace(">", "");
            }
            else
            {
                if (template_tag_found)
                {
                    if (line == "</" + templates[i].tagname + ">")
                    {
                        template_tag_found = false;
                        templates[i].template = template;
                        // Blocks are stored in file order from index 0. A block with no closing
                        // line is never stored and does not count.
                        i++;
                    }
                    else
                    {
                        template = template + line + "\n";
                    }
                }
            }
        }
        // @ stands for the template set's directory, so a template line @/bg.png becomes
        // <directory>/bg.png.
        numtemplate = i;
        for (i=0;i<numtemplate;i++)
        {
            templates[i].template = templates[i].template.Replace("@",directory_path);
        }
    }

    /// <summary>
    /// Uses the same block format as ParseApeTemplate, but takes lines already split on \n with
    /// empty entries removed, so blank lines never reach a template body.
    /// </summary>
    static void ParseApeTemplateServer(string[] sr, string directory_path)
    {
        string line = "";
        string template = "";
        bool template_tag_found = false;
        int i = 0;
        for (int j=0;j<sr.Length;j++)
        {
            line = sr[j];
            if (line == null)
            {
                break;
            }
            if (line.StartsWith("<") && line.EndsWith(">") && !template_tag_found)
            {
                template_tag_found = true;
                template = "";
                templates[i].tagname = line.Replace("<", "").Replace(">", "");
            }
            else
            {
                if (template_tag_found)
                {
                    if (line == "</" + templates[i].tagname + ">")
                    {
                        template_tag_found = false;
                        templates[i].template = template;
                        i++;
                    }
                    else
                    {
                        template = template + line + "\n";
                    }
                }
            }
        }
        numtemplate = i;
        for (i = 0; i < numtemplate; i++)
        {
            templates[i].template = templates[i].template.Replace("@", directory_path);
        }
    }

}
