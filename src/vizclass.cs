/*
 * Plays a slide-and-talk presentation: it frames the ZTvmlengine player as a centred 16:9
 * viewport, draws Play, Pause and Stop buttons, and turns a plain-text script into markup for the
 * engine. Start prepares APE, points the engine at the executable's folder and lays out the
 * screen. Update re-lays out on resize, toggles fullscreen on F11, shows or hides the buttons on
 * clicks elsewhere, and steps a line on the right arrow while playing. Play from a stopped state
 * reads vizscript.txt, converts it with TextToTvml and APE.Convert, and hands the result to
 * engine.playScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class vizclass : MonoBehaviour
{
 	/// <summary>
 	/// Fetched in Start from the same GameObject, so the component must be present there.
 	/// </summary>
 	ZTvmlengine engine;
	/// <summary>
	/// The screen size the layout was last computed for; Update compares it with Screen to notice a
	/// resize.
	/// </summary>
	float volume,width,height,btnx,btny;
	float playeroffx, playeroffy, playerwidth, playerheight;

	public Texture btnplay,btnpause,btnstop,btnff;
	public GUIStyle style;
	string scriptpath,scriptfile;
	int flagplaypause; // 1:playing 0:pause
	/// <summary>
	/// Set by Pause, so the next Play resumes instead of reloading the script.
	/// </summary>
	bool flagpause;
	/// <summary>
	/// Whether the buttons are drawn; clicks away from the buttons and the button actions
	/// themselves toggle it.
	/// </summary>
	bool menuvisible;
	string path;

	public string server_url;
	// Start is called before the first frame update
	void Start()
	{
		engine = GetComponent<ZTvmlengine>();
		path = System.IO.Directory.GetCurrentDirectory();
		APE.Initialize(path, "");
		flagplaypause = 0;
		flagpause = false;
		flagstop = true;
		menuvisible = true;

		// Folder of the running executable, ending in a separator so file names can be appended
		// directly; movie paths in the script are prefixed with it.
		scriptpath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar;
		scriptfile = scriptpath + "vizscript.txt";
		engine.setDataSearchPath(scriptpath);
		initialize();
	}
	/// <summary>
	/// Fits the largest 16:9 rectangle into the screen as viewport fractions. At 2560×1080 the
	/// screen is wider, so the width is 1080 × 16 / 9 / 2560 = 0.75, with 0.125 bars on each side.
	/// At 1280×1024 the height is 1280 × 9 / 16 / 1024 ≈ 0.70, with bars of about 0.15 top and
	/// bottom. An exact 16:9 screen fills 0 to 1.
	/// </summary>
	void initialize()
	{
		width = Screen.width;
		height = Screen.height;
		if (width / height > (16.0f / 9.0f))
		{
			playerwidth = height * 16.0f / 9.0f / width;
			playerheight = 1.0f;
			playeroffx = (1.0f - playerwidth) / 2.0f;
			playeroffy = 0.0f;
		}
		else
		{
			playerwidth = 1.0f;
			playerheight = width * 9.0f / 16.0f / height;
			playeroffx = 0.0f;
			playeroffy = (1.0f - playerheight) / 2.0f;
		}
		engine.setPlayerViewPortRect(playeroffx, playeroffy, playerwidth, playerheight);

		// Two 70-pixel buttons with a 10-pixel gap span 150 pixels centred horizontally, and the
		// 20-pixel row is centred vertically.
		btnx = (width / 2.0f) - (150/2);
		btny = (height / 2.0f) - 10;
	}

	// Update is called once per frame
	void Update()
	{
		// A new resolution takes effect after the frame that asked for it, so the viewport and
		// button positions are laid out again once the screen's size has changed.
		if (width != Screen.width || height != Screen.height)
			initialize();
		// F11 leaves fullscreen at 800×450 or enters it at 1920×1080.
		if (Input.GetKeyDown("f11"))
		{
			if (Screen.fullScreen)
			{
				Screen.SetResolution(800, 450, true);
				Screen.fullScreen=false;
				initialize();
			}
			else
			{
				Screen.SetResolution(1920, 1080, true);
				Screen.fullScreen=true;
				initialize();
			}
		}
		if(Input.GetMouseButtonDown(0)){
			// Input.mousePosition counts from the bottom, but this strip is symmetric about the
			// centre, so it matches the GUI button row. Clicks inside it are left to the buttons
			// and do not toggle the menu.
			if(
				Input.mousePosition.y<(height/2.0f-10) ||
				Input.mousePosition.y>(height/2.0f+10) ||
				Input.mousePosition.x<(width/2.0f-75) ||
				Input.mousePosition.x>(width/2.0f+75)
			){
				if(menuvisible){
					menuvisible=false;
				}else{
					menuvisible=true;
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			// Stepping works only while playing.
			if(flagplaypause==1){
				engine.stepForwardLine();
			}
		}
	}
	private void OnGUI()
	{
		if(menuvisible){
			// Play is drawn while not playing and Pause while playing; Stop is drawn in both
			// states.
			if(flagplaypause==0){
				if (GUI.Button(new Rect(btnx, btny, 70, 20), new GUIContent(btnplay, "Play")))
				{
					// After a pause, Play resumes where playback stopped; otherwise the script is
					// read and converted afresh.
					if(flagpause){
						engine.play();
						flagpause=false;
						flagplaypause=1;
						menuvisible=false;
					}else if(flagstop){
						// The empty loop waits on the main thread for WWW to finish reading the
						// file, so the frame stalls until the script is loaded.
						WWW scr=new WWW(scriptfile);
						do {
						} while (!scr.isDone);
						string script=TextToTvml(scr.text);
						engine.playScript(script);
						flagpause=false;
						flagplaypause=1;
						menuvisible=false;
					}
				}
			}else if(flagplaypause==1){
				if (GUI.Button(new Rect(btnx, btny, 70, 20), new GUIContent(btnpause, "Pause")))
				{
					// Pausing shows the menu again so the viewer can resume or stop.
					engine.pause();
					flagplaypause=0;
					flagpause=true;
					menuvisible=true;
				}
			}
			if (GUI.Button(new Rect(btnx+80, btny, 70, 20), new GUIContent(btnstop, "Stop")))
			{
				// Stop clears the paused state, so the next Play rereads vizscript.txt from disk
				// and picks up any edits.
				engine.stop();
				flagstop=true;
				flagpause=false;
				flagplaypause=0;
				menuvisible=true;
			}
		}
	}

	private bool flagstop=true;
	/// <summary>
	/// Converts the line-based script in two passes. The first collects settings and emits one
	/// plate declaration per image or movie command, named slide1, slide2, … in order. The second
	/// walks the lines again and emits the timeline: the title, slide switches that name the
	/// previous slide, pauses, gaze and section markers, and one talk element per ordinary line.
	/// Settings are read only in the first pass, so the last opening image, opening music and speed
	/// of speech in the file apply everywhere, whatever their position.
	/// </summary>
	string TextToTvml(string script)
	{
		string ret="";
		System.Text.RegularExpressions.Match m, mm;
		string titleimage = "";
		string music = "";
		string duration="6.0";
		string speed="1.0";

		ret = ret + "<apescript ape=\"vizclass\">\n";

		// Splitting on both CRLF and LF accepts either line ending; empty entries are kept and
		// come out as blank lines.
		string[] splittext = script.Split(new string[]{ "\r\n","\n" },System.StringSplitOptions.None);
		int slidecount = 1;
		for (int i = 0; i < splittext.Length; i++)
		{
			// Only a parenthesised command at the very start of a line counts; the non-greedy
			// match stops at the first closing parenthesis. The command is trimmed as in the
			// second pass, so both count the same slides.
			System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(splittext[i].TrimStart(), @"^\((.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			if (match.Success)
			{
				string cmd = match.Groups[1].Value.Trim();
				if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^opening image:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					titleimage = m.Groups[1].Value.Trim();
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^opening music:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					music = m.Groups[1].Value.Trim();
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^image:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					string imagefilename = m.Groups[1].Value.Trim();
					// Only the first slide uses the _opening form; for example image, movie, image
					// gives slide1 as openimageplate_opening, slide2 as openmovieplate and slide3
					// as openimageplate.
					string imagefile="slide"+ slidecount.ToString("d");
					if(slidecount==1){
						ret = ret + "<openimageplate_opening name=\"" + imagefile + "\">" + imagefilename + "</openimageplate_opening>\n";
					}else{
						ret = ret + "<openimageplate name=\""+imagefile+"\">"+imagefilename+"</openimageplate>\n";
					}
					slidecount++;
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^image169:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					string imagefilename = m.Groups[1].Value.Trim();
					string imagefile="slide"+ slidecount.ToString("d");
					if(slidecount==1){
						ret = ret + "<openimageplate169_opening name=\"" + imagefile + "\">" + imagefilename + "</openimageplate169_opening>\n";
					}else{
						ret = ret + "<openimageplate169 name=\""+imagefile+"\">"+imagefilename+"</openimageplate169>\n";
					}
					slidecount++;
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^movie:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					// Movie paths are made absolute with the executable's folder, while image file
					// names are passed on as written.
					string movfilename = scriptpath + m.Groups[1].Value.Trim();
					string movfile="slide"+ slidecount.ToString("d");
					ret = ret + "<openmovieplate name=\"" + movfile + "\">" + movfilename + "</openmovieplate>\n";
					slidecount++;
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^movie169:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					string movfilename = scriptpath + m.Groups[1].Value.Trim();
					string movfile="slide"+ slidecount.ToString("d");
					ret = ret + "<openmovieplate169 name=\"" + movfile + "\">" + movfilename + "</openmovieplate169>\n";
					slidecount++;
				}
				else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^speed of speech:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
				{
					speed = m.Groups[1].Value.Trim();
				}
			}
		}

		// Restarting at 1 lets each slide switch below refer to the same slideN declared above.
		slidecount = 1;
		for (int i = 0; i < splittext.Length; i++)
		{
			// Blank lines and // comment lines are copied through; every other line is either a
			// command or spoken text.
			string line = splittext[i].TrimStart();
			if (line == "")
			{
				ret = ret + "\n";
			}
			else if (line.StartsWith("//"))
			{
				ret = ret + line + "\n";
			}
			else
			{
				System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(line, @"^\((.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				// Commands handled only by the first pass, and unrecognised ones, emit nothing
				// here.
				if (match.Success)
				{
					string cmd = match.Groups[1].Value.Trim();
					if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^opening title:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						ret = ret + "<opening_title";
						if (titleimage != "")
						{
							ret = ret + " titleimage=\"" + titleimage + "\"";
						}
						if (music != "")
						{
							ret = ret + " music=\"" + music + "\"";
						}
						// The duration is the first number in the argument, so "(opening title:
						// 8.5 seconds)" gives 8.5; with no number it falls back to 6.0.
						if ((mm = System.Text.RegularExpressions.Regex.Match(m.Groups[1].Value.Trim(), @"([+-]?[0-9]+\.?[0-9]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
						{
									duration = mm.Groups[1].Value.Trim();
						}else{
							duration = "6.0";
						}
						ret = ret + ">" + duration + "</opening_title>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^image:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						// The first slide switch uses the opening form on slide1; each later one
						// names the new slide and, as prename, the one before it, for example
						// slide3 with prename slide2.
						if(slidecount==1){
								ret = ret + "<subimage_opening name=\"slide1\"></subimage_opening>\n";
						}else{
							string imagefilename="slide"+ slidecount.ToString("d");
							string prefilename="slide"+ (slidecount-1).ToString("d");
							ret = ret + "<subimage name=\""+imagefilename+"\" prename=\""+prefilename+"\"></subimage>\n";
						}
						slidecount++;
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^image169:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						if(slidecount==1){
								ret = ret + "<subimage_opening name=\"slide1\"></subimage_opening>\n";
						}else{
							string imagefilename="slide"+ slidecount.ToString("d");
							string prefilename="slide"+ (slidecount-1).ToString("d");
							ret = ret + "<subimage name=\""+imagefilename+"\" prename=\""+prefilename+"\"></subimage>\n";
						}
						slidecount++;
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^movie:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						string imagefilename="slide"+ slidecount.ToString("d");
						string prefilename="slide"+ (slidecount-1).ToString("d");
						ret = ret + "<submovie name=\""+imagefilename+"\" prename=\""+prefilename+"\"></submovie>\n";

						slidecount++;
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^movie169:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						string imagefilename="slide"+ slidecount.ToString("d");
						string prefilename="slide"+ (slidecount-1).ToString("d");
						ret = ret + "<submovie name=\""+imagefilename+"\" prename=\""+prefilename+"\"></submovie>\n";

						slidecount++;
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^pause:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						string durasec;
						// As with the title, the first number is taken; without one the pause is
						// 1.0.
						if ((mm = System.Text.RegularExpressions.Regex.Match(m.Groups[1].Value.Trim(), @"([+-]?[0-9]+\.?[0-9]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
						{
									durasec = mm.Groups[1].Value.Trim();
						}else{
									durasec="1.0";
						}
						ret = ret + "<pause>" + durasec + "</pause>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^look at screen$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						ret = ret + "<look_at_screen></look_at_screen>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^look at camera$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						ret = ret + "<look_at_camera></look_at_camera>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^intro start$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
										ret = ret + "<intro_start></intro_start>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^intro end$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
										ret = ret + "<intro_end></intro_end>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^sound fadeout$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
										ret = ret + "<sound_fadeout></sound_fadeout>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^ending start$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
										ret = ret + "<ending_start></ending_start>\n";
					}
					else if ((m = System.Text.RegularExpressions.Regex.Match(cmd, @"^ending end$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
										ret = ret + "<ending_end></ending_end>\n";
					}
				}
				else
				{
					// Ordinary lines become talk elements at the script-wide speed.
					string text="";
					string subtitle = "";
					// The subtitle is the first (subtitle:...) group, and only that group is removed
					// from the spoken text.
					if ((match = System.Text.RegularExpressions.Regex.Match(line, @"\(subtitle:(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)).Success)
					{
						subtitle=match.Groups[1].Value.Trim();
						text=System.Text.RegularExpressions.Regex.Replace(line, @"\(subtitle:.*?\)", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					}else{
						text=line;
					}
					// Every straight apostrophe in the spoken text becomes the prime character ′.
					text=System.Text.RegularExpressions.Regex.Replace(text, @"'", "′", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

					if (subtitle == "")
					{
						ret = ret + "<talk speed=\"" + speed + "\">" + text + "</talk>\n";
					}
					else
					{
						ret = ret + "<talk subtitle=\"" + subtitle + "\" speed=\"" + speed + "\">" + text + "</talk>\n";
					}
				}
			}
		}

		// The assembled apescript markup is passed through APE.Convert, and that result is what
		// engine.playScript receives.
		ret += "</apescript>";

		return APE.Convert(ret,false);
	}
}
