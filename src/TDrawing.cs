/*
 * Builds and animates one on-screen element made of a GUITexture plane and, for text elements, a
 * GUIText with optional border texts, all placed in pixels against the camera's screen size or the
 * parent's rectangle. Initialize has to run first. It measures the screen, creates the objects,
 * takes a z layer from the parent's child counters and lays the element out by its DRAWING_TYPE;
 * images load in a coroutine, and Update finishes their layout once the texture arrives. A parent
 * keeps its children's names in ChildList and resolves them through drawingdb, so Move and Display
 * reach its children, and Fade does so for a drawing without a parent. Move and Fade run as
 * coroutines that raise moveStatus or fadeStatus and lower it when they end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System;
using System.Diagnostics;
using DrawingHelper;

public class TDrawing : MonoBehaviour
{
	/// <summary>
	/// Registry used to turn the names in ChildList back into TDrawing objects; Move, Fade and
	/// Display look up children through it, so it has to be assigned before they run on a drawing
	/// with children.
	/// </summary>
	[HideInInspector]
	public TDrawingDB drawingdb;

	//Screen Size
	private int ScreenWidth;
	private int ScreenHeight;

	//Base Texture;
	private Texture2D BaseTexture;

	//Debug Plane With Texture
    public GameObject DrawingInstance;
	/// <summary>
	/// Created only for SETTEXT drawings; after Initialize it holds the object that
	/// GetTextWithAttribute and GetOverText hand back, which need not be the one first created.
	/// </summary>
	public GameObject DrawingText;

	/// <summary>
	/// Z position of DrawingInstance; the text object sits just above it at LayerID + 0.001.
	/// </summary>
	public float LayerID;
	public string Name;
	public DRAWING_TYPE Type;
	/// <summary>
	/// Extra GameObjects, each with a GUIText, filled by GetTextWithAttribute; Move shifts their
	/// pixelOffset along with the main text, and Display refreshes them through
	/// EffectToBorderElement.
	/// </summary>
	public ArrayList BorderObjects;
	/// <summary>
	/// Used when this drawing is a SETTEXT or SETIMAGE parent: the LayerID handed to its most
	/// recent child, with 0 meaning no child yet.
	/// </summary>
	public float LatestChildID;
	public bool IsChild;

	/// <summary>
	/// Only stored and read through setMoveAsync and getMoveAsync here; Stop clears it.
	/// </summary>
	public bool moveWait;
	public bool fadeWait;

	/// <summary>
	/// True from Move until MoveObject reaches its target on both axes; clearStatus also resets it.
	/// </summary>
	public bool moveStatus;
	public bool fadeStatus;

	/// <summary>
	/// Set by LoadTexture_IE when a texture arrives; together with SetTextureAttribute it makes
	/// Update run CalculateTextureAttribute exactly once.
	/// </summary>
	public bool TextureIsLoaded;
	public bool SetTextureAttribute;
	/// <summary>
	/// Names of child drawings, added by each child's Initialize; created in Initialize, so it
	/// stays null on a drawing that was never initialized.
	/// </summary>
	public ArrayList ChildList;
	/// <summary>
	/// Used when this drawing is an OPENBASE parent, which keeps separate counters for text
	/// children and image children; 0 means none yet.
	/// </summary>
	public float LatestChildSetTextID;
	public float LatestChildSetImageID;
    /// <summary>
    /// Type of the child most recently initialized under this drawing; the next child reads it to
    /// pick its z step.
    /// </summary>
    public DRAWING_TYPE LatestChildType;
	/// <summary>
	/// Set by Display; children of an OPENBASE parent copy it into their enabled state when they
	/// are created.
	/// </summary>
	public bool ActiveStatus;
	public string Refmode;
	public string FontSize;
	public TDrawing Parent;
	/// <summary>
	/// Attributes this drawing was created from; MoveObject overwrites x and y so later layout from
	/// DA lands on the new spot.
	/// </summary>
	public DrawingHelper.DrawingAttributes DA;
	//Pixel Objects
	public float Width;
	public float Height;
	public float X;
	public float Y;

	/// <summary>
	/// Loader added to this GameObject only for SETIMAGE drawings; GetStatusTexture treats null as
	/// no loader.
	/// </summary>
	private TLoadTextures m_TLoadTexture;
    /// <summary>
    /// Texture delivered by the loader; GetAspect reads it to fit the image size.
    /// </summary>
    public Texture Texture;

    public static bool FinishedCapturing;

	/// <summary>
	/// Handle of the last MoveObject started by Move, kept so Stop can end it.
	/// </summary>
	private Coroutine moveCoroutine;

	void Awake()
	{
	}

    void Start ()
    {
        // Initialize loads the same texture itself, because it can run before Start has.
        BaseTexture = Resources.Load("Draw/clear") as Texture2D;
    }

    void Update()
    {
        // For images, layout waits here for the texture, since GetAspect needs it to size the
        // plane.
        if (TextureIsLoaded && !SetTextureAttribute)
        {
            CalculateTextureAttribute();
        }
    }

	#region Drawing View Module

	/// <summary>
	/// Resets both run flags without stopping a coroutine that is still running.
	/// </summary>
	public void clearStatus()
	{
		moveStatus = false;
		fadeStatus = false;
	}

	/// <summary>
	/// Returns this for chaining. Parent may be null for a top-level drawing; a child registers
	/// itself in Parent.ChildList and advances the parent's z counters, so children have to be
	/// initialized in the order they should stack.
	/// </summary>
	public TDrawing Initialize(DrawingHelper.DrawingAttributes DA, TDrawing Parent, string layername)
    {
        // Base texture for the plane; SETIMAGE drawings replace it once their file has loaded.
        BaseTexture = Resources.Load("Draw/clear") as Texture2D;

        // Screen size comes from the active ZCamera, then from a Camera under the object named
        // "Acam"; if neither exists, an error is logged and both values stay 0.
        ZCamera acam = ZCameraDB.getActiveCamera();
		if (acam != null)
		{
			ScreenWidth = acam.GetComponent<Camera>().pixelWidth;
			ScreenHeight = acam.GetComponent<Camera>().pixelHeight;
		}
		else
		{
			GameObject cameraContainer;
			cameraContainer = GameObject.Find("Acam");
			if (cameraContainer != null)
			{
				Camera camera;
				camera = cameraContainer.GetComponentInChildren<Camera>();
				ScreenWidth = camera.GetComponent<Camera>().pixelWidth;
				ScreenHeight = camera.GetComponent<Camera>().pixelHeight;
			}
			else
			{
				TError.Log(string.Format(" Drawing Error : \r\n" + 
					"Please Set Camera 'Acam'"));
			}
		}

		// A size still at 0, because no camera was found or the camera reported 0, falls back to
		// Screen.width and Screen.height.
		if (ScreenWidth == 0)
		{
			ScreenWidth = Screen.width;
		}
		if (ScreenHeight == 0)
		{
			ScreenHeight = Screen.height;
		}

		//Init Actiove Status
		Name = DA.name;
		Type = DA.type;
		Refmode = DA.refmode;
        // Created before any child can register under this drawing.
        ChildList = new ArrayList();

			// The plane is created for every type, including SETTEXT, where it serves as the
			// background behind the text.
			DrawingInstance = new GameObject(DA.name);
			DrawingInstance.AddComponent<GUITexture>();
			DrawingInstance.GetComponent<GUITexture>().texture = BaseTexture;
        
		//Snapping Layer Of Drawing Instance
		if (LayerMask.LayerToName (0) != layername) 
		{
			// Runs only when layername differs from the name of layer 0; otherwise the object
			// stays on layer 0.
			int layerNumber;
			layerNumber = LayerMask.NameToLayer (layername);
			DrawingInstance.layer = layerNumber;
		}

        //Set Initial Postiion
		this.Parent = Parent;
		this.DA = DA;
		// With a zero scale, a GUITexture takes its on-screen size from pixelInset alone, which
		// every layout step below writes.
		DrawingInstance.transform.localScale = Vector3.zero;
		// Starts hidden; a child of an OPENBASE parent follows the parent's ActiveStatus below,
		// and any other drawing waits for Display.
		DrawingInstance.GetComponent<GUITexture> ().enabled = false;
        
        //Calculate LayerID
        if (Parent != null)
        {
            // Under an OPENBASE parent, text children and image children climb on separate
            // counters; any other child type keeps the LayerID it already has.
            if (Parent.Type == DRAWING_TYPE.OPENBASE)
            {
                if (Type == DRAWING_TYPE.SETTEXT)
                {
                    // Text children step by 0.03 after a first offset of 0.01; with parent LayerID
                    // 1 they get 1.01, 1.04, 1.07.
                    if (Parent.LatestChildSetTextID == 0)
                    {
                        LayerID = Parent.LayerID + 0.01f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildSetTextID + 0.03f;
                    }
                    Parent.LatestChildSetTextID = LayerID;
                }
                if (Type == DRAWING_TYPE.SETIMAGE)
                {
                    // Image children step by 0.0001; with parent LayerID 1 they get 1.0001,
                    // 1.0002, and stay below the first text child at 1.01.
                    if (Parent.LatestChildSetImageID == 0)
                    {
                        LayerID = Parent.LayerID + 0.0001f;
                    }
                    else
                    {
                        LayerID = Parent.LatestChildSetImageID + 0.0001f;
                    }
                    Parent.LatestChildSetImageID = LayerID;
                }
            }
            if (Parent.Type == DRAWING_TYPE.SETTEXT)
            {
                if (Type == DRAWING_TYPE.SETTEXT)
                {
                    // Under a SETTEXT or SETIMAGE parent both child types share LatestChildID: the
                    // first child sits 0.03 above the parent, and each later one 0.03 above the
                    // previous child if that child was text, otherwise 0.01.
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else
                    {
                        if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                            LayerID = Parent.LatestChildID + 0.03f;
                        else
                            LayerID = Parent.LatestChildID + 0.01f;

                    }
                    Parent.LatestChildID = LayerID;
                }
                if (Type == DRAWING_TYPE.SETIMAGE)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else
                    {
                        if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                            LayerID = Parent.LatestChildID + 0.03f;
                        else
                            LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
            }
            if (Parent.Type == DRAWING_TYPE.SETIMAGE)
            {
                if (Type == DRAWING_TYPE.SETTEXT)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        // Under a SETIMAGE parent, a first text child sits only 0.01 above the
                        // parent, while a first image child sits 0.03 above it.
                        LayerID = Parent.LayerID + 0.01f;
                    }
                    else
                    {
                        if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                            LayerID = Parent.LatestChildID + 0.03f;
                        else
                            LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
                if (Type == DRAWING_TYPE.SETIMAGE)
                {
                    if (Parent.LatestChildID == 0)
                    {
                        LayerID = Parent.LayerID + 0.03f;
                    }
                    else
                    {
                        if (Parent.LatestChildType == DRAWING_TYPE.SETTEXT)
                            LayerID = Parent.LatestChildID + 0.03f;
                        else
                            LayerID = Parent.LatestChildID + 0.01f;
                    }
                    Parent.LatestChildID = LayerID;
                }
            }
            // LatestChildType is written only after the LayerID choice above, so that choice saw
            // the previous child's type.
            IsChild = true;
            Parent.ChildList.Add(Name);
            Parent.LatestChildType = Type;
            if (Parent.Type == DRAWING_TYPE.OPENBASE)
            {
                // Only OPENBASE parents pass their visibility on at creation; the text object
                // follows the same rule further down.
                DrawingInstance.GetComponent<GUITexture>().enabled = Parent.ActiveStatus;
            }
        }
        else
        {
            // A top-level drawing takes its z directly from the attributes.
            LayerID = DA.LayerID;
        }

        // x and y stay 0 because placement is done in pixels through pixelInset; only z is used,
        // to order drawings.
        DrawingInstance.transform.position = new Vector3(0, 0, LayerID);

		//Do Behavior
		//Behavior: OPEN BASE
		if (DA.type == DRAWING_TYPE.OPENBASE)
		{
			// OPENBASE is sized and placed against the screen and colored from DA.color; it does
			// not look at the parent.
			DrawingAccessories.GetPlaneSize(DA.width, DA.height, ScreenWidth, ScreenHeight, out Width, out Height);
			DrawingAccessories.GetXYPosition(DA.x, DA.y, ScreenWidth, ScreenHeight, out X, out Y);
			DrawingAccessories.GetRefmode(X, Y, Width, Height, DA.refmode, out X, out Y);

			Color color;
			DrawingAccessories.GetColor(DA.color, out color);

			DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);
			DrawingInstance.GetComponent<GUITexture>().color = color;
		}
		//Behavior: SetText
		if (DA.type == DRAWING_TYPE.SETTEXT)
		{
			//Create GUIText
			DrawingText = new GameObject(DA.name + ":Text");
			DrawingText.AddComponent<GUIText>();

			//Snapping Layer Of Drawing Instance
			if (LayerMask.LayerToName (0) != layername) 
			{
				int layerNumber;
				layerNumber = LayerMask.NameToLayer (layername);
				DrawingText.layer = layerNumber;
			}

			//Set Initial Alignment
			DrawingText.GetComponent<GUIText>().alignment = TextAlignment.Center;
			// Zero scale here too, so size and placement come from pixelOffset and the font rather
			// than from the transform.
			DrawingText.transform.localScale = Vector3.zero;

			DrawingInstance.transform.position = new Vector3(0, 0, LayerID);
			// The 0.001 puts the text just above its own background plane, and under the 0.01 and
			// 0.03 gaps to the next drawing.
			DrawingText.transform.position = new Vector3(0, 0, LayerID+0.001f);
			// A text object with no parent, or with a non-OPENBASE parent, always starts hidden.
			if (Parent != null && Parent.Type == DRAWING_TYPE.OPENBASE)
			{
				DrawingText.GetComponent<GUIText>().enabled = Parent.ActiveStatus;
			}
			else
			{
				DrawingText.GetComponent<GUIText>().enabled = false;
			}

			if (Parent == null)
			{
				DrawingAccessories.GetPlaneSize(DA.width, DA.height, ScreenWidth, ScreenHeight, out Width, out Height);
			}
			else
			{
				// A child is sized against its parent's current pixelInset, so the parent has to
				// be laid out first.
				DrawingAccessories.GetPlaneSize(DA.width, DA.height, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out Width, out Height);
			}

			if (Parent == null)
			{
				DrawingAccessories.GetXYPosition(DA.x, DA.y, ScreenWidth, ScreenHeight, out X, out Y);
			}
			else
			{
				DrawingAccessories.GetXYPositionOnParent(DA.x, DA.y, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out X, out Y);
			}
			//Set Text
			if (Height >= 10 && Width > 0)
			{
				// Below a height of 10 pixels or at zero width, layout, text and color are all
				// skipped, and the plane keeps an empty inset.
				DrawingAccessories.GetRefmode(X, Y, Width, Height, DA.refmode, out X, out Y);
				DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);
				DrawingText.GetComponent<GUIText>().text = DA.text;
				float AX;
				float AY;
				TextAnchor Anchor;
				DrawingAccessories.GetAlign(DA.align, X, Y, Width, Height, out AX, out AY, out Anchor);
				DrawingText.GetComponent<GUIText>().anchor = Anchor;
				DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(AX, AY);
				Color color;
				DrawingAccessories.GetColorWithTone(DA.basecolor, DA.halftone, out color);
				// The background is tinted from basecolor and halftone. The three phases below
				// then replace DrawingText, fill BorderObjects and apply effects to the borders,
				// in that order, because each phase works on the object the previous one returned.
				DrawingInstance.GetComponent<GUITexture>().color = color;
				//Text
				//Phase 1: GetTextWithAttribute
				DrawingAccessories.GetTextWithAttribute(DA.text, DrawingText, DrawingInstance, ref FontSize, out DrawingText, out BorderObjects);
				//Phase 2: GetOverText
				DrawingAccessories.GetOverText(DA.overtext, DrawingText, DrawingInstance, out DrawingText);
				//Phase 3: Text Special Effect
				DrawingAccessories.EffectToBorderElement(BorderObjects, DrawingText);
			}
		}
		//Behavior: SetImage
		if (DA.type == DRAWING_TYPE.SETIMAGE)
		{
			// Layout is not done here: it runs in Update through CalculateTextureAttribute once
			// the texture exists.
			m_TLoadTexture = gameObject.AddComponent<TLoadTextures>();
			LoadTexture(DA.filename, DrawingInstance);
		}

        return this;
	}

    /// <summary>
    /// Repeats the size and position steps of Initialize against the screen or the parent, then
    /// fits the size to the texture with GetAspect, applies refmode and finally the image
    /// alignment, which also needs the screen or parent rectangle.
    /// </summary>
    private void CalculateTextureAttribute()
    {
        if (Parent == null)
        {
            DrawingAccessories.GetPlaneSize(DA.width, DA.height, ScreenWidth, ScreenHeight, out Width, out Height);
        }
        else
        {
            DrawingAccessories.GetPlaneSize(DA.width, DA.height, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out Width, out Height);
        }

        if (Parent == null)
        {
            DrawingAccessories.GetXYPosition(DA.x, DA.y, ScreenWidth, ScreenHeight, out X, out Y);
        }
        else
        {
            DrawingAccessories.GetXYPositionOnParent(DA.x, DA.y, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out X, out Y);
        }

        // Aspect is applied before refmode and alignment, because both work from the final width
        // and height.
        DrawingAccessories.GetAspect(DA.aspect, Width, Height, Texture, out Width, out Height);
        DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);
        DrawingAccessories.GetRefmode(X, Y, Width, Height, DA.refmode, out X, out Y);
        // A top-level image aligns inside the screen; a child aligns inside its parent's
        // pixelInset, read at this moment.
        if (Parent == null)
        {
            DrawingAccessories.GetImageAlign(DA.align, X, Y, Width, Height, ScreenWidth, ScreenHeight, out X, out Y);
        }
        else
        {
            Rect ParentRect = Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset;
            DrawingAccessories.GetImageAlignOnParent(DA.align, X, Y, Width, Height, ParentRect.width, ParentRect.height, ParentRect.x, ParentRect.y, out X, out Y);
        }

        DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(X, Y, Width, Height);
        // Prevents Update from laying the image out again on later frames.
        SetTextureAttribute = true;
    }

    /// <summary>
    /// Waits for the loader's coroutine to finish before it reads the result.
    /// </summary>
    private IEnumerator LoadTexture_IE(string filename, GameObject ImagePlane)
    {
        TFILE_TYPE Type = TFILE_TYPE.ANOTHER;
        m_TLoadTexture.SetPath(filename, Type);
        yield return StartCoroutine(m_TLoadTexture.LoadTexture());
        // If no texture comes back, TextureIsLoaded stays false, and the image keeps the base
        // texture and is never laid out.
        if (m_TLoadTexture.GetTexture() != null)
        {
            Texture = ImagePlane.GetComponent<GUITexture>().texture = m_TLoadTexture.GetTexture();
            TextureIsLoaded = true;
        }
    }

    void LoadTexture(string filename, GameObject ImagePlane)
	{
        StartCoroutine(LoadTexture_IE(filename, ImagePlane));
	}

	/// <summary>
	/// Reports whether waiting on the image can end: true once the texture is loaded, and also when
	/// the loader's error check returns 1, so a failed load still ends the wait.
	/// </summary>
	public bool GetStatusTexture()
	{
		bool Status;
		Status = TextureIsLoaded;
		//For Canceling
		if (m_TLoadTexture != null) 
		{	
			// Only the value 1 counts here; any other value leaves the loaded flag as the result.
			if (m_TLoadTexture.CheckTextureloaderror() == 1) 
			{
				Status = true;
			}
		}
		return Status;
	}
	#endregion

	/// <summary>
	/// moveStatus is raised before the coroutine starts, so a caller polling getStatusMove sees
	/// true at once.
	/// </summary>
	public void Move(string X, string Y, float Speed, bool SkipScript)
	{
		moveStatus = true;
		moveCoroutine = StartCoroutine(MoveObject(X, Y, Speed, SkipScript));
	}

	/// <summary>
	/// Ends the stored coroutine and clears moveWait; moveStatus is left as it is, and clearStatus
	/// resets it.
	/// </summary>
	public void Stop()
	{
		if(moveCoroutine != null)
		{
			StopCoroutine(moveCoroutine);
		}
		setMoveAsync(false);
	}

	/// <summary>
	/// Only stores the flag; no code here reads it besides getMoveAsync.
	/// </summary>
	public void setMoveAsync(bool wait)
	{
		moveWait = wait;
	}

	public bool getMoveAsync()
	{
		return moveWait;
	}

	public bool getStatusMove()
	{
		return moveStatus;
	}

	//Move Cannot Use Center Point
	public IEnumerator MoveObject(string X, string Y, float Speed, bool SkipScript)
	{
		//If Speed Empty then speed set 1
		if (Speed == 0)
		{
			// Moves the plane's center toward the target, with its text, borders and direct
			// children, a fixed number of pixels per frame. A speed of 0 means the default of 1.
			Speed = 1f;
		}

		// Speed becomes the number of frames for the move: with Speed 1 a 300-pixel distance takes
		// 60 steps of 5 pixels.
		Speed = Speed * 60;

		string AnalyzeX;
		string AnalyzeY;
		AnalyzeX = X;
		AnalyzeY = Y;
		bool Stop;
		Stop = false;
		bool IncreaseXPoint;
		IncreaseXPoint = false;
		bool IncreaseYPoint;
		IncreaseYPoint = false;
		bool WithBorder;
		// These flags are taken once; a null BorderObjects or ChildList is skipped for the whole
		// move.
		WithBorder = BorderObjects == null ? false : true;
		bool WithChild;
		WithChild = ChildList == null ? false : true;
		bool XIsFinished;
		XIsFinished = false;
		bool YIsFinished;
		YIsFinished = false;
        float TargetX = 0;
        float TargetY = 0;
		float ResultX = 0;
		float ResultY = 0;
		float SubResultX = 0;
		float SubResultY = 0;

		float ObjectX;
        // Positions are compared by the plane's center, while the target from GetXYPosition is
        // shifted by half the size below to match.
        ObjectX = DrawingInstance.GetComponent<GUITexture>().pixelInset.x + DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2;
        float ObjectY;
        ObjectY = DrawingInstance.GetComponent<GUITexture>().pixelInset.y + DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2;
        //Percentage Check
        //Get X Y Position

		if (string.IsNullOrEmpty(X))
		{
            // An empty coordinate becomes "0%", which keeps that axis from resolving against an
            // empty string.
            AnalyzeX = "0%";
		}
		if (string.IsNullOrEmpty(Y))
		{
            AnalyzeY = "0%";
		}
        // Written before the move starts, so DA holds the target even if the move is stopped.
        DA.x = AnalyzeX;
        DA.y = AnalyzeY;

            
        // The target is resolved against the screen size, or for a child on its parent, as its
        // first placement is.
        if (Parent == null)
            DrawingAccessories.GetXYPosition(AnalyzeX, AnalyzeY, ScreenWidth, ScreenHeight, out TargetX, out TargetY);
        else
            DrawingAccessories.GetXYPositionOnParent(AnalyzeX, AnalyzeY, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height, out TargetX, out TargetY);
        // Half the plane size turns the computed corner into a center, and GetRefmode then applies
        // the same reference mode as the first placement.
        TargetX = TargetX + DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2;
        TargetY = TargetY + DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2;
        DrawingAccessories.GetRefmode(TargetX, TargetY , DrawingInstance.GetComponent<GUITexture>().pixelInset.width , DrawingInstance.GetComponent<GUITexture>().pixelInset.height , Refmode, out ResultX, out ResultY);
        // Signed distance per axis; the sign is dropped below, and direction comes from comparing
        // ObjectX with ResultX.
        SubResultX = ResultX - ObjectX;
        SubResultY = ResultY - ObjectY;

        int X_Percent_Char;
        int Y_Percent_Char;
        float Percent_X;
        float Percent_Y;
        // The percent sign is looked for in AnalyzeX and AnalyzeY, which hold "0%" for an empty
        // argument, so a null argument does not throw.
        X_Percent_Char = AnalyzeX.IndexOf('%');
        Y_Percent_Char = AnalyzeY.IndexOf('%');

        // An axis is not moved if its argument was empty, or if it has a '%' and the text before
        // it does not parse as a number; a value with no '%' is not checked here.
        if (string.IsNullOrEmpty(X) || (X_Percent_Char != -1 && !float.TryParse(X.Substring(0, X_Percent_Char), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Percent_X)))
        { 
            SubResultX = 0;
            XIsFinished = true;
        }

        if(string.IsNullOrEmpty(Y) || (Y_Percent_Char != -1 && !float.TryParse(Y.Substring(0, Y_Percent_Char), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Percent_Y)))
        { 
            SubResultY = 0;
            YIsFinished = true;
        }

        // Per-step size is always positive; the loop adds or subtracts it according to the
        // direction flags.
        SubResultX = Mathf.Abs(SubResultX);
        SubResultY = Mathf.Abs(SubResultY);

        float MoveXPixel;
        float MoveYPixel;
        if(SkipScript)
        {
            // When SkipScript is set, the whole distance is covered in a single step.
            MoveXPixel = Mathf.RoundToInt(SubResultX);
            MoveYPixel = Mathf.RoundToInt(SubResultY);
        }
        else
        {
            // A whole-pixel distance divided by the frame count; 100 pixels at Speed 1 gives about
            // 1.667 per frame, and the last step can pass the target by less than one step.
            MoveXPixel = Mathf.RoundToInt(SubResultX) / Speed;
            MoveYPixel = Mathf.RoundToInt(SubResultY) / Speed;
        }
        // A distance that rounds to no whole pixel leaves that axis where it is.
        if (MoveXPixel == 0)
            XIsFinished = true;
        if (MoveYPixel == 0)
            YIsFinished = true;

		//Check Increase X Point
		if (ObjectX < ResultX)
		{
			// Direction is fixed here; if the target equals the current center, the loop's else
			// branches mark that axis finished.
			IncreaseXPoint = true;
		}
		//Check Increase Y Point
		if (ObjectY < ResultY)
		{
			IncreaseYPoint = true;
		}

		// Also ends if DrawingInstance is destroyed, and in that case moveStatus is not cleared.
		while (!Stop && DrawingInstance != null)
		{
			//Loop End Check
			ObjectX = DrawingInstance.GetComponent<GUITexture>().pixelInset.x + DrawingInstance.GetComponent<GUITexture>().pixelInset.width / 2;
			ObjectY = DrawingInstance.GetComponent<GUITexture>().pixelInset.y + DrawingInstance.GetComponent<GUITexture>().pixelInset.height / 2;
			// The center is read again every frame from the live inset, so the test below sees the
			// moves already made.
			if (XIsFinished && YIsFinished)
			{
				moveStatus = false;
				Stop = true;
				break;
			}
			//X Point Moving
			//Direction
			//Increase
			if (IncreaseXPoint)
			{
				// The axis keeps stepping while its center is short of the target, then is marked
				// finished; there is no clamp to the exact target.
				if (ObjectX < ResultX && !XIsFinished)
				{
					DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x + MoveXPixel, DrawingInstance.GetComponent<GUITexture>().pixelInset.y, DrawingInstance.GetComponent<GUITexture>().pixelInset.width, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
					if (Type == DRAWING_TYPE.SETTEXT)
					{
						DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x + MoveXPixel, DrawingText.GetComponent<GUIText>().pixelOffset.y);
					}
					if (WithBorder)
					{
						foreach (GameObject Border in BorderObjects)
						{
							Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x + MoveXPixel, Border.GetComponent<GUIText>().pixelOffset.y);
						}
					}
					// Only the names directly in this ChildList are shifted, each resolved through
					// drawingdb on every step; their own children are not touched here.
					if (WithChild)
					{
						foreach (string ChildName in ChildList)
						{
							TDrawing ChildDrawing = drawingdb.Search(ChildName);
							ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.x + MoveXPixel, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
							if (ChildDrawing.Type == DRAWING_TYPE.SETTEXT)
							{
								ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.x + MoveXPixel, ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.y);
								if (ChildDrawing.BorderObjects != null)
								{
									foreach (GameObject Border in ChildDrawing.BorderObjects)
									{
										Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x + MoveXPixel, Border.GetComponent<GUIText>().pixelOffset.y);
									}
								}
							}
						}
					}
				}
				else
				{
					XIsFinished = true;
				}

			}
			//Decrease
			else if (ObjectX > ResultX && !XIsFinished)
			{
				DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x - MoveXPixel, DrawingInstance.GetComponent<GUITexture>().pixelInset.y, DrawingInstance.GetComponent<GUITexture>().pixelInset.width, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
				if (Type == DRAWING_TYPE.SETTEXT)
				{
					DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x - MoveXPixel, DrawingText.GetComponent<GUIText>().pixelOffset.y);
				}
				if (WithBorder)
				{
					foreach (GameObject Border in BorderObjects)
					{
						Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x - MoveXPixel, Border.GetComponent<GUIText>().pixelOffset.y);
					}
				}
				if (WithChild)
				{
					foreach (string ChildName in ChildList)
					{
						TDrawing ChildDrawing = drawingdb.Search(ChildName);
						ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.x - MoveXPixel, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.y, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
						if (ChildDrawing.Type == DRAWING_TYPE.SETTEXT)
						{
							ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.x - MoveXPixel, ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.y);
							if (ChildDrawing.BorderObjects != null)
							{
								foreach (GameObject Border in ChildDrawing.BorderObjects)
								{
									Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x - MoveXPixel, Border.GetComponent<GUIText>().pixelOffset.y);
								}
							}
						}
					}
				}
			}
			else
			{
				// Reached when the center is already at or past the target, or the axis has
				// finished, so X never turns around.
				XIsFinished = true;
			}

			//Y Point Moving
			//Direction
			//Increase
			if (IncreaseYPoint)
			{
				if (ObjectY < ResultY && !YIsFinished)
				{
					DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x, DrawingInstance.GetComponent<GUITexture>().pixelInset.y + MoveYPixel, DrawingInstance.GetComponent<GUITexture>().pixelInset.width, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
					if (Type == DRAWING_TYPE.SETTEXT)
					{
						DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x, DrawingText.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
					}
					if (WithBorder)
					{
						foreach (GameObject Border in BorderObjects)
						{
							Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x, Border.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
						}
					}
					if (WithChild)
					{
						foreach (string ChildName in ChildList)
						{
							TDrawing ChildDrawing = drawingdb.Search(ChildName);
							ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.y + MoveYPixel, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
							if (ChildDrawing.Type == DRAWING_TYPE.SETTEXT)
							{
								ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.x, ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
								if (ChildDrawing.BorderObjects != null)
								{
									foreach (GameObject Border in ChildDrawing.BorderObjects)
									{
										Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x, Border.GetComponent<GUIText>().pixelOffset.y + MoveYPixel);
									}
								}
							}
						}
					}
				}
				else
				{
					YIsFinished = true;
				}
			}
			//Decrease
			else if (ObjectY > ResultY && !YIsFinished)
			{
				DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(DrawingInstance.GetComponent<GUITexture>().pixelInset.x, DrawingInstance.GetComponent<GUITexture>().pixelInset.y - MoveYPixel, DrawingInstance.GetComponent<GUITexture>().pixelInset.width, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
				if (Type == DRAWING_TYPE.SETTEXT)
				{
					DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(DrawingText.GetComponent<GUIText>().pixelOffset.x, DrawingText.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
				}
				if (WithBorder)
				{
					foreach (GameObject Border in BorderObjects)
					{
						Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x, Border.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
					}
				}
				if (WithChild)
				{
					foreach (string ChildName in ChildList)
					{
						TDrawing ChildDrawing = drawingdb.Search(ChildName);
						ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset = new Rect(ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.x, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.y - MoveYPixel, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.width, ChildDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
						if (ChildDrawing.Type == DRAWING_TYPE.SETTEXT)
						{
							ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset = new Vector2(ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.x, ChildDrawing.DrawingText.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
							if (ChildDrawing.BorderObjects != null)
							{
								foreach (GameObject Border in ChildDrawing.BorderObjects)
								{
									Border.GetComponent<GUIText>().pixelOffset = new Vector2(Border.GetComponent<GUIText>().pixelOffset.x, Border.GetComponent<GUIText>().pixelOffset.y - MoveYPixel);
								}
							}
						}
					}
				}
			}
			else
			{
				YIsFinished = true;
			}
			// Waits a zero-length delay, which gives one step per frame at most.
			yield return new WaitForSeconds(0);
		}
	}

	#region Fade Module

	/// <summary>
	/// Starts the fade without keeping its handle, so Stop does not end it; fadeStatus goes back to
	/// false when FadeObject finishes.
	/// </summary>
	public void Fade(string Transparent, float Speed, bool SkipScript)
	{
		fadeStatus = true;
		StartCoroutine(FadeObject(Transparent, Speed, SkipScript));
	}

	public void setFadeAsync(bool wait)
	{
		fadeWait = wait;
	}

	public bool getFadeAsync()
	{
		return fadeWait;
	}

	public bool getStatusFade()
	{
		return fadeStatus;
	}

	/// <summary>
	/// Transparent is a percentage string, 0 to 100, turned into an alpha of 0 to 1; Speed is
	/// roughly the fade time in seconds, and SkipScript only matters when Speed is 0 or less.
	/// </summary>
	public IEnumerator FadeObject(String Transparent, float Speed, bool SkipScript)
	{
		// ParseFloat returns 0 for text it cannot read, so an unreadable value fades to fully
		// transparent.
		float transparent = ParseFloat(Transparent);
		transparent = transparent / 100.0f;

		//Range : 0-100
		//SetText
		//Children Fade With Parent Status

		if (Parent == null)
		{
			// Only a drawing without a parent passes the fade to its children, each running its
			// own FadeObject with the same arguments; children do not pass it further down.
			if (ChildList.Count > 0)
			{
				for (int i = 0; i < ChildList.Count; i++)
				{
					string ChildName = (string)ChildList[i];
					TDrawing ChildDrawing = drawingdb.Search(ChildName);
					ChildDrawing.Fade(Transparent, Speed, SkipScript);
				}
			}
		}
		if (Type == DRAWING_TYPE.SETTEXT)
		{

			Color color;
			// The original RGB is kept for the whole fade, so only alpha changes.
			color = DrawingText.GetComponent<GUIText>().material.color;
			float ColorDiff;
			ColorDiff = color.a - transparent;

			//if fadetime > 0 Fade with Benel
			//if fadetime == 0 Fade without Benel
			if (Speed > 0)
			{
				//Get Fluctuating Value
				float fluctuateValue;
				// Steps of 0.1 seconds: fading from alpha 1 to 50% with Speed 2 gives a difference
				// of 0.5, steps of 0.025, and 20 steps over about 2 seconds.
				fluctuateValue = ((ColorDiff / Speed) / 10);

				if (ColorDiff > 0)
				{
					// Alpha goes down while it is above the target; the assignment after the loop
					// puts it exactly on the target.
					while (transparent < DrawingText.GetComponent<GUIText>().material.color.a)
					{
						DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, DrawingText.GetComponent<GUIText>().material.color.a - fluctuateValue);
						yield return new WaitForSeconds(0.1f);
					}
				}
				else
				{
					fluctuateValue = fluctuateValue * -1.0f;
					while (transparent > DrawingText.GetComponent<GUIText>().material.color.a)
					{
						DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, DrawingText.GetComponent<GUIText>().material.color.a + fluctuateValue);
						yield return new WaitForSeconds(0.1f);
					}
				}
				// The last step may pass the target, so the fade ends on it.
				DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, transparent);
			}
			else if (Speed == 0 || !SkipScript)
			{
				// With no positive speed the alpha jumps straight to the target, unless SkipScript
				// is set and Speed is negative, in which case nothing changes.
				DrawingText.GetComponent<GUIText>().material.color = new Color(color.r, color.g, color.b, transparent);
			}
		}
		//SetImage Dissolve
		if (Type == DRAWING_TYPE.SETIMAGE || Type == DRAWING_TYPE.OPENBASE)
		{
			Color color;
			// Image and base drawings fade the GUITexture color itself, with the same stepping as
			// text.
			color = DrawingInstance.GetComponent<GUITexture>().color;
			float ColorDiff;
			ColorDiff = color.a - transparent;

			//if fadetime > 0 Fade with Benel
			//if fadetime == 0 Fade without Benel
			if (Speed > 0)
			{
				//Get Fluctuating Value
				float fluctuateValue;
				fluctuateValue = ((ColorDiff / Speed) / 10);

				if (ColorDiff > 0)
				{
					while (transparent < DrawingInstance.GetComponent<GUITexture>().color.a)
					{
						DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, DrawingInstance.GetComponent<GUITexture>().color.a - fluctuateValue);
						yield return new WaitForSeconds(0.1f);
					}
				}
				else
				{
					fluctuateValue = fluctuateValue * -1.0f;
					while (transparent > DrawingInstance.GetComponent<GUITexture>().color.a)
					{
						DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, DrawingInstance.GetComponent<GUITexture>().color.a + fluctuateValue);
						yield return new WaitForSeconds(0.1f);
					}
				}
				DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, transparent);
			}
			else if (Speed == 0 || !SkipScript)
			{
				DrawingInstance.GetComponent<GUITexture>().color = new Color(color.r, color.g, color.b, transparent);
			}
		}
		// Any other type changes nothing, yet still clears the flag after the child fades have
		// started.
		fadeStatus = false;
	}

	/// <summary>
	/// Turns a percentage string into a number. A full-width percent sign is first made ASCII, the
	/// last '%' and everything after it are cut off, full-width digits become ASCII digits, and the
	/// result is parsed with the invariant culture; "５０％" gives 50.
	/// </summary>
	static float ParseFloat(String value)
	{
		String val = value;

		//Delete special character
		if (val.IndexOf("％") != -1)
		{
			val = val.Replace("％", "%");
		}
		// LastIndexOf together with Remove drops the sign and any text after it, so "50% x" parses
		// as "50".
		int PercentIndex = val.LastIndexOf("%");
		if (PercentIndex != -1)
		{
			val = val.Remove(PercentIndex);
		}

		String p_val = "";
		// Characters other than full-width digits are copied as they are, so signs, decimal points
		// and commas reach the parser unchanged.
		for (int i = 0; i < val.Length; i++)
		{
			if (val[i] == '０')
			{
				p_val += "0";
			}
			else if (val[i] == '１')
			{
				p_val += "1";
			}
			else if (val[i] == '２')
			{
				p_val += "2";
			}
			else if (val[i] == '３')
			{
				p_val += "3";
			}
			else if (val[i] == '４')
			{
				p_val += "4";
			}
			else if (val[i] == '５')
			{
				p_val += "5";
			}
			else if (val[i] == '６')
			{
				p_val += "6";
			}
			else if (val[i] == '７')
			{
				p_val += "7";
			}
			else if (val[i] == '８')
			{
				p_val += "8";
			}
			else if (val[i] == '９')
			{
				p_val += "9";
			}
			else
			{
				p_val += val[i];
			}
		}
		val = p_val;

		float temp = 0;
		// Thousands separators are allowed, so "1,000" gives 1000; anything that fails to parse
		// gives 0.
		if (!float.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp))
		{
			temp = 0;
		}

		return temp;
	}
	#endregion

	#region Display Module

	/// <summary>
	/// Only the exact, lower-case "on" shows the drawing; any other value hides it, along with its
	/// text, borders and direct children.
	/// </summary>
	public void Display(string Switch)
	{
		bool active;
		active = Switch == "on" ? true : false;
		ActiveStatus = active;
		DrawingInstance.GetComponent<GUITexture>().enabled = active;
		if (Type == DRAWING_TYPE.SETTEXT)
		{
			DrawingText.GetComponent<GUIText>().enabled = active;
			DrawingAccessories.EffectToBorderElement(BorderObjects, DrawingText);
		}
		//Change Child Status
		if (ChildList != null)
		{
			// Children get the same state directly, but their own ActiveStatus is not updated, and
			// their own children are not visited.
			foreach (string name in ChildList)
			{
				TDrawing ChildDrawing = drawingdb.Search(name);
				ChildDrawing.DrawingInstance.GetComponent<GUITexture>().enabled = active;
				if (ChildDrawing.Type == DRAWING_TYPE.SETTEXT)
				{
					ChildDrawing.DrawingText.GetComponent<GUIText>().enabled = active;
					DrawingAccessories.EffectToBorderElement(ChildDrawing.BorderObjects, ChildDrawing.DrawingText);
				}
			}
		}
	}

	#endregion
}
