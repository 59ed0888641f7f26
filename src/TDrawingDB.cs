/*
 * Keeps a named list of screen drawings (base planes, images and texts) and creates each one as a
 * TDrawing component on a single hidden, persistent generator object. UpdateServer lays them all
 * out again in pixels for a given fraction of the screen size. initialize must run first, because
 * it creates both the list and the generator. OpenBase, SetText and SetImage all pass through
 * CreateNewDrawing, which resolves the parent by name, packs the strings into the shared
 * DrawingAttribute field, removes any drawing with the same name and then builds the new one.
 * Top-level drawings get a layer number, and a clash pushes the drawings at and above that layer
 * further along z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

public class TDrawingDB : MonoBehaviour {
	/// <summary>
	/// Layer name handed to each new TDrawing's Initialize; SetLayerName replaces it, and only
	/// drawings created after that call use the new value.
	/// </summary>
	private string _layername="Default";
	/// <summary>
	/// Object that every TDrawing component is added to; initialize creates it, so CreateNewDrawing
	/// needs that call to have happened.
	/// </summary>
	private GameObject TDrawingGenerator;
	/// <summary>
	/// AttributePacker fills this and TDrawing.Initialize reads it within the same CreateNewDrawing
	/// call; each pack replaces the object, so it only ever holds the latest drawing's attributes.
	/// </summary>
	private DrawingHelper.DrawingAttributes DrawingAttribute;
	/// <summary>
	/// Highest layer value seen for top-level drawings; a top-level drawing with no usable layer
	/// gets (int)LatestLayerID + 1, so 3 gives 4. LayerArranger can also raise it to a z value.
	/// </summary>
	private float LatestLayerID;

	/// <summary>
	/// Drawings in creation order. UpdateServer walks this order, so a child reads its parent's
	/// pixelInset as already laid out in the same pass when the parent sits earlier in the list.
	/// </summary>
	public List<TDrawing> DrawingServer;
	/// <summary>
	/// Does nothing; all setup happens in initialize.
	/// </summary>
	void Awake               ()
	{

	}
	// Update Screen Size
	// 0.0 -1.0
	public void UpdateServer ( float Width , float Height )
	{
		// Reused across iterations; each branch assigns all four before reading them.
		float PosX , PosY , PlaneWidth , PlaneHeight ;
		// Screen area in pixels that top-level drawings are laid out in; for example, Width 0.5 on
		// a 1920-pixel-wide screen gives 960.
		float ParentWidth = Screen.width * Width;
		float ParentHeight = Screen.height * Height;

		foreach ( TDrawing CurrentDrawing in DrawingServer )
		{
			// Open base
			if ( CurrentDrawing.Type == DRAWING_TYPE.OPENBASE )
			{
				// A base plane is sized and placed against the screen area only, then GetRefmode
				// adjusts the position for its size and refmode before the rectangle is written.
				DrawingHelper.DrawingAccessories.GetPlaneSize (
						CurrentDrawing.DA.width ,
						CurrentDrawing.DA.height ,
						ParentWidth ,
						ParentHeight ,
						out PlaneWidth ,
						out PlaneHeight );

				DrawingHelper.DrawingAccessories.GetXYPosition (
						CurrentDrawing.DA.x ,
						CurrentDrawing.DA.y ,
						ParentWidth ,
						ParentHeight ,
						out PosX ,
						out PosY );

				DrawingHelper.DrawingAccessories.GetRefmode (
						PosX ,
						PosY ,
						PlaneWidth ,
						PlaneHeight ,
						CurrentDrawing.DA.refmode ,
						out PosX ,
						out PosY );

				CurrentDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset =
					new Rect (
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight );

			} // if ( CurrentDrawing.Type == DRAWING_TYPE.OPENBASE )


			// SetImage
			if ( CurrentDrawing.Type == DRAWING_TYPE.SETIMAGE)
			{

				// Without a parent the image is sized against the screen area, otherwise against
				// the parent's current pixelInset, so a child follows its parent's size.
				if ( CurrentDrawing.Parent == null )
				{
					DrawingHelper.DrawingAccessories.GetPlaneSize (
							CurrentDrawing.DA.width ,
							CurrentDrawing.DA.height ,
							ParentWidth ,
							ParentHeight ,
							out PlaneWidth ,
							out PlaneHeight );
				}
				else
				{
					DrawingHelper.DrawingAccessories.GetPlaneSize (
							CurrentDrawing.DA.width ,
							CurrentDrawing.DA.height ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height ,
							out PlaneWidth ,
							out PlaneHeight );
				}


				if ( CurrentDrawing.Parent == null )
				{
					DrawingHelper.DrawingAccessories.GetXYPosition (
							CurrentDrawing.DA.x ,
							CurrentDrawing.DA.y ,
							ParentWidth ,
							ParentHeight ,
							out PosX ,
							out PosY );
				}
				else
				{
					DrawingHelper.DrawingAccessories.GetXYPositionOnParent (
							CurrentDrawing.DA.x ,
							CurrentDrawing.DA.y ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height ,
							out PosX ,
							out PosY );
				}

				// GetAspect may replace the plane size using the aspect setting and the texture,
				// so it runs after sizing and before the size is used.
				DrawingHelper.DrawingAccessories.GetAspect (
						CurrentDrawing.DA.aspect ,
						PlaneWidth ,
						PlaneHeight ,
						CurrentDrawing.Texture ,
						out PlaneWidth ,
						out PlaneHeight );

				// Writes the aspect-corrected size with the position as it stands before refmode
				// and alignment; the rectangle is written again below with the final position.
				CurrentDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset =
					new Rect (
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight );

				// Refmode receives the size as GetAspect returned it.
				DrawingHelper.DrawingAccessories.GetRefmode (
						PosX ,
						PosY ,
						PlaneWidth ,
						PlaneHeight ,
						CurrentDrawing.DA.refmode ,
						out PosX ,
						out PosY );

				// Create Align
				if ( CurrentDrawing.Parent == null )
				{
					// A top-level image aligns within the whole screen area.
					DrawingHelper.DrawingAccessories.GetImageAlign (
							CurrentDrawing.DA.align,
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight ,
							ParentWidth ,
							ParentHeight ,
							out PosX ,
							out PosY );
				}
				else
				{
					// Alignment on a parent reads the parent's current pixelInset, as the earlier
					// steps do.
					Rect ParentRect = CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset;
					// In this call the parent's width and height come before its x and y, unlike
					// the GetXYPositionOnParent call above.
					DrawingHelper.DrawingAccessories.GetImageAlignOnParent (
							CurrentDrawing.DA.align ,
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight ,
							ParentRect.width ,
							ParentRect.height ,
							ParentRect.x ,
							ParentRect.y ,
							out PosX ,
							out PosY );

				}


				// Reflect previous changes
				CurrentDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset =
					new Rect (
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight );

			} // if ( CurrentDrawing.Type == DRAWING_TYPE.SETIMAGE)

			// A text drawing has a GUITexture for its plane, a separate GUIText object, and border
			// objects that GetTextWithAttribute produces.
			if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT )
			{
				// GetAlign sets these offsets and the anchor, and they are only used inside the
				// size check below.
				float Xoffset = 0.0f ,
					  Yoffset = 0.0f;
				TextAnchor textanchor;
				// Passed by ref to GetTextWithAttribute; it starts empty for every text drawing on
				// every pass.
				String ReceivedString="";
				Color textcolor;

				// Sizing and positioning follow the same parent-or-screen rule as images.
				if ( CurrentDrawing.Parent == null )
				{
					DrawingHelper.DrawingAccessories.GetPlaneSize (
							CurrentDrawing.DA.width ,
							CurrentDrawing.DA.height ,
							ParentWidth ,
							ParentHeight ,
							out PlaneWidth ,
							out PlaneHeight );
				}
				else
				{
					DrawingHelper.DrawingAccessories.GetPlaneSize (
							CurrentDrawing.DA.width ,
							CurrentDrawing.DA.height ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
							out PlaneWidth ,
							out PlaneHeight );
				}


				// X Y position on this plane
				if ( CurrentDrawing.Parent == null )
				{
					DrawingHelper.DrawingAccessories.GetXYPosition (
							CurrentDrawing.DA.x ,
							CurrentDrawing.DA.y,
							ParentWidth ,
							ParentHeight ,
							out PosX ,
							out PosY  );
				}
				else
				{
					DrawingHelper.DrawingAccessories.GetXYPositionOnParent (
							CurrentDrawing.DA.x ,
							CurrentDrawing.DA.y,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.x ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.y,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.width ,
							CurrentDrawing.Parent.DrawingInstance.GetComponent<GUITexture>().pixelInset.height,
							out PosX ,
							out PosY );
				}

				// Warning : Plane acquired in case of width : 0 or height : 0
				if ( PlaneHeight >= 10.0f && PlaneWidth > 0.0f )
				{
					// Reached only when the plane is at least 10 pixels tall and wider than 0;
					// otherwise the text, its rectangle and its borders stay as the previous pass
					// left them.
					DrawingHelper.DrawingAccessories.GetRefmode (
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight ,
							CurrentDrawing.DA.refmode ,
							out PosX ,
							out PosY );

					// Reflect previous changes
					CurrentDrawing.DrawingInstance.GetComponent<GUITexture>().pixelInset =
						new Rect (
								PosX ,
								PosY ,
								PlaneWidth ,
								PlaneHeight );
					// The raw text is set first; GetTextWithAttribute reads DA.text again below
					// and may hand back a different text object.
					CurrentDrawing.DrawingText.GetComponent<GUIText>().text = CurrentDrawing.DA.text;

					// Alignment gives the GUIText a pixel offset and an anchor; it does not move
					// the rectangle.
					DrawingHelper.DrawingAccessories.GetAlign (
							CurrentDrawing.DA.align ,
							PosX ,
							PosY ,
							PlaneWidth ,
							PlaneHeight ,
							out Xoffset ,
							out Yoffset ,
							out textanchor );

					// reflect align to anchor
					CurrentDrawing.DrawingText.GetComponent<GUIText>().anchor = textanchor;
					// Set position of anchor
					CurrentDrawing.DrawingText.GetComponent<GUIText>().pixelOffset =
						new Vector2 (
								Xoffset,
								Yoffset );

					// set color
					DrawingHelper.DrawingAccessories.GetColorWithTone (
							CurrentDrawing.DA.basecolor ,
							CurrentDrawing.DA.halftone ,
							out textcolor );

					// reflect color
					CurrentDrawing.DrawingInstance.GetComponent<GUITexture>().color = textcolor;

					// Text with attributes
					ArrayList borderObjs; // For EFCT
					// Replaces CurrentDrawing.DrawingText with the object it returns and hands
					// back new border objects; GetOverText then works on that returned object.
					DrawingHelper.DrawingAccessories.GetTextWithAttribute (
							CurrentDrawing.DA.text ,
							CurrentDrawing.DrawingText,
							CurrentDrawing.DrawingInstance,
							ref	ReceivedString,
							out CurrentDrawing.DrawingText ,
							out borderObjs);


					// Overtext is appended and removed automatically
					DrawingHelper.DrawingAccessories.GetOverText (
							CurrentDrawing.DA.overtext ,
							CurrentDrawing.DrawingText,
							CurrentDrawing.DrawingInstance,
							out CurrentDrawing.DrawingText
							);



					// destroy border objects
					foreach ( GameObject borderObject in CurrentDrawing.BorderObjects )
					{
						// Borders from the previous pass are destroyed only after
						// GetTextWithAttribute has made new ones, and the list is replaced below,
						// so borders don't build up each time UpdateServer runs.
						DestroyImmediate(borderObject);
					}
					CurrentDrawing.BorderObjects.Clear();

					// 特殊効果を設定
					DrawingHelper.DrawingAccessories.EffectToBorderElement (
							borderObjs,
							CurrentDrawing.DrawingText );

					// Store borderObjs in drawing
					CurrentDrawing.BorderObjects = borderObjs ;
				}

			} // if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT)


		} // foreach ( TDrawing CurrentDrawing in DrawingServer )
	} // public void UpdateServer ( float Width , float Height )

	/// <summary>
	/// Call once before creating any drawing; calling it again starts an empty list and a second
	/// generator and leaves the earlier objects in place.
	/// </summary>
	public void initialize ()
	{
		DrawingServer = new List<TDrawing>();

		// Create GameObject
		TDrawingGenerator = new GameObject ( "TDrawingGenerator" ) ;
		// Keeps the generator, and every TDrawing component on it, through scene loads;
		// HideInHierarchy keeps it out of the editor's hierarchy view.
		DontDestroyOnLoad(TDrawingGenerator);
		TDrawingGenerator.hideFlags = HideFlags.HideInHierarchy;
	}

	/// <summary>
	/// Linear scan that returns the first drawing with this name, or null if there is none;
	/// CreateNewDrawing removes same-named drawings before adding, so normally at most one matches.
	/// </summary>
	public TDrawing Search ( string Name )
	{
		for ( int step = 0 ; step < DrawingServer.Count ; step++ )
		{
			if ( DrawingServer[step].Name == Name )
			{
				return DrawingServer[step];
			}
		}
		return null;
	} // public TDrawing Search



	/*************************************************************
	 * Drawing Garbages Collection
	 *************************************************************/
	private void CheckDuplicatedName ( string DrawingName )
	{
		// -1 means no drawing has the name; only the first match is removed.
		int FoundPosition = -1;

		// "ServerList" empty or not.
		if (DrawingServer == null) return;

		// Search a drawing with the same name.
		for ( int Count = 0 ; Count < DrawingServer.Count ; Count++ )
		{
			if ( DrawingServer[Count].Name == DrawingName )
			{
				// found!
				FoundPosition = Count ;
				break ;
			}
		}

		// If not found, leave.
		if (FoundPosition == -1) return;

		// Instance destroy
		DestroyImmediate( DrawingServer[FoundPosition].DrawingInstance );

		// In case of SetText.
		if ( DrawingServer[FoundPosition].Type == DRAWING_TYPE.SETTEXT )
		{
			// textobject destroy
			DestroyImmediate(DrawingServer[FoundPosition].DrawingText);

			// BorderObject destroy
			if ( DrawingServer[FoundPosition].BorderObjects.Count > 0 )
			{
				foreach (GameObject borderObject in DrawingServer[FoundPosition].BorderObjects)
				{
					DestroyImmediate(borderObject);
				}
				DrawingServer[FoundPosition].BorderObjects.Clear();

			}
		}

		// remove list.
		DrawingServer.RemoveAt (FoundPosition);
	}



	/*************************************************************
	 * Confirm m_layerID perfectly matches TDrawing.LayerID.
	 *************************************************************/
	private bool CheckDuplicatedID ( float CurrentLayerID )
	{
		// compare all LayerID in TDrawing. if a new given ID was found a already
		foreach ( TDrawing tempDrawing in DrawingServer )
		{
			// Exact equality on the layer value; returns true as soon as any drawing, child or
			// not, already uses it.
			if ( tempDrawing.LayerID == CurrentLayerID ) return true;
		}
		return false;
	}


	/// <summary>
	/// Base planes take no parent, text or image, and are the only drawings that pass Layer and
	/// Color through.
	/// </summary>
	public void OpenBase(String Name, String X, String Y, String Refmode,
			String Height, String Width, String Layer, String Color)
	{
		// Arguments follow CreateNewDrawing's order, where Height comes before Width.
		CreateNewDrawing(Name, null, null, null, X, Y, Refmode, Height, Width,
			Layer, null, null, null, null, Color, null, null,
			DRAWING_TYPE.OPENBASE);
	}

	public void SetText(String Name, String Text, String Parent, String X,
			String Y, String Refmode, String Height, String Width,
			String Align, String Overtext, String Language, String Basecolor,
			String Halftone)
	{

		// Layer is always null here, so a top-level text takes the next layer after LatestLayerID.
		CreateNewDrawing(Name, null, Text, Parent, X, Y, Refmode, Height,
			Width, null, Align, null, Overtext, Language, null, Basecolor,
			Halftone, DRAWING_TYPE.SETTEXT);
	}

	public void SetImage(String Name, String FileName, String Parent,
			String X, String Y, String Refmode, String Height, String Width,
			String Align, String Aspect)
	{
		// As with SetText, no layer is passed; file name and Aspect are the image-only settings.
		CreateNewDrawing(Name, FileName, null, Parent, X, Y, Refmode, Height,
			Width, null, Align, Aspect, null, null, null, null, null,
			DRAWING_TYPE.SETIMAGE);
	}

	/*********************************************************
	 * Recieve Drawing
	 *********************************************************/
	public void CreateNewDrawing ( string Name ,string Filename ,string Text ,
			string Parent , String X , String Y , String Refmode ,
			String Height , String Width ,
			string Layer , String Align , String Aspect , String OverText , String Language ,
			String Color , String BaseColor , String Halftone ,
			DRAWING_TYPE Type )
	{
		// Order matters below: attributes are packed, using LatestLayerID, before any same-named
		// drawing is destroyed, and the new TDrawing is built from the shared DrawingAttribute
		// before it joins the list.
		TDrawing WorkDrawingClass;

		TDrawing Other_Drawing = null;

		if ( Parent != null && Parent.Length > 0 )
		{
			// Plane
			Other_Drawing = Search ( Parent ) ;
		}

		// An empty or unknown parent name makes the drawing top-level: Parent is cleared, so
		// AttributePacker treats it as having no parent.
		if ( Other_Drawing == null )
		{
			Parent = null ;
		}

		// Flattening Customize Browser unit's Drawing.
		AttributePacker ( Name , Filename , Text , Parent , X , Y , Refmode , Height , Width , Layer , Align ,
				Aspect , OverText , Language , Color , BaseColor , Halftone , Type );

		// Confirm a GameObject that has been used already and delete if exits.
		CheckDuplicatedName ( Name );

		// Texture Generation and return recieved instance
		WorkDrawingClass = TDrawingGenerator.AddComponent<TDrawing>()
			.Initialize ( DrawingAttribute , Other_Drawing , _layername);
		// DrawingDB Assign to private variable
		WorkDrawingClass.drawingdb = this ;

		// Only top-level drawings take part in layer ordering. LayerArranger runs before the new
		// drawing is added, so it moves only existing ones; then LatestLayerID is raised to the
		// new layer if that is higher.
		if ( ! WorkDrawingClass.IsChild )
		{
			// :Layer Parent Keep everything in order.
			LayerArranger(WorkDrawingClass.Name,WorkDrawingClass.LayerID);

			// :Update LatestLayer
			if ( WorkDrawingClass.LayerID > LatestLayerID )  LatestLayerID = WorkDrawingClass.LayerID;
		}

		// :Add Texture to List.
		DrawingServer.Add(WorkDrawingClass);
	}

	/*******************************************
	 * Set Layer
	 *******************************************/
	public void SetLayerName(String layername)
	{
		// Affects only drawings created after this call.
		_layername = layername ;
	}



	/********************************************************
     * Adjust LayerID
     ********************************************************/
	public void LayerArranger ( string CurrentDrawingName , float CurrentLayerID )
	{
		// Check to see duplicated LayerID
		// If not found duplicated LayerID return
		if ( CheckDuplicatedID ( CurrentLayerID ))
		{
			// :move back Z axis.
			for ( int index = 0 ; index < DrawingServer.Count ; index++ )
			{
				// Reached only when some drawing already uses the new layer. Each top-level
				// drawing at or above it, together with its text, borders and listed children,
				// moves one unit along z, so a drawing at z 3 goes to z 4; LayerID itself is
				// unchanged.
				TDrawing CurrentDrawing = DrawingServer[index];

				// Arranging layer of this list
				if ( CurrentDrawing.IsChild == false && CurrentDrawing.LayerID >= CurrentLayerID )
				{
					// The position is rebuilt as (0, 0, z+1), so any x or y on the transform is
					// reset to 0.
					float offset = CurrentDrawing.DrawingInstance.transform.position.z + 1.0f ;
					// Drawing
					CurrentDrawing.DrawingInstance.transform.position =
						new Vector3 ( 0.0f , 0.0f , offset );

					// For SETTEXT
					if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT )
					{
						// Text
						CurrentDrawing.DrawingText.transform.position =
							new Vector3 ( 0.0f , 0.0f , CurrentDrawing.DrawingText.transform.position.z + 1.0f );

						// Border
						if ( CurrentDrawing.BorderObjects.Count > 0 )
						{
							foreach ( GameObject BorderObj in CurrentDrawing.BorderObjects )
							{
								BorderObj.transform.position = new Vector3 ( 0.0f , 0.0f , BorderObj.transform.position.z + 1.0f );
							}
						}
					} // if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT )

					// Update children
					if ( CurrentDrawing.ChildList.Count > 0 )
					{
						foreach ( String ChildName in CurrentDrawing.ChildList )
						{
							// Children are found by name, and CurrentDrawing is reused for each
							// one; offset was taken from the top-level drawing beforehand, so the
							// LatestLayerID update below still uses that drawing's new z.
							CurrentDrawing = Search ( ChildName );
							// Drawing
							CurrentDrawing.DrawingInstance.transform.position =
								new Vector3 ( 0.0f , 0.0f , CurrentDrawing.DrawingInstance.transform.position.z + 1.0f );

							// For SETTEXT
							if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT )
							{
								// Text
								CurrentDrawing.DrawingText.transform.position =
									new Vector3 ( 0.0f , 0.0f , CurrentDrawing.DrawingText.transform.position.z + 1.0f );

								// Border
								if ( CurrentDrawing.BorderObjects.Count > 0 )
								{
									foreach ( GameObject BorderObj in CurrentDrawing.BorderObjects )
									{
										BorderObj.transform.position
											= new Vector3 ( 0.0f , 0.0f , BorderObj.transform.position.z + 1.0f );
									}
								}
							} // if ( CurrentDrawing.Type == DRAWING_TYPE.SETTEXT )
						} // foreach ( String ChildName in CurrentDrawing.ChildList )
					} // if ( CurrentDrawing.ChildList.Count > 0 )

					// LayerID for the largest recent.
					if ( offset > LatestLayerID ) LatestLayerID = offset ;
				}
			}// for ( int index = 0 ; index < DrawingServer.Count ; index++ )
		}
	}

	/****************************************
	 * Packing Attributes
	 ***************************************/
	private void AttributePacker ( String Name , String Filename , String Text ,
			String Parent , String X , String Y ,
			string Refmode , String Height , String Width , String Layer ,
			String Align , String Aspect , String OverText , String Language ,
			String Color , String BaseColor , String Halftone , DRAWING_TYPE Type )
	{
		// initialise garbage.
		DrawingAttribute = new DrawingHelper.DrawingAttributes();

		// Only the fields each type uses are copied, and the rest keep the defaults of a fresh
		// DrawingAttributes; base planes never get a parent.
		if ( Type == DRAWING_TYPE.OPENBASE )
		{
			DrawingAttribute.name = Name ;
			DrawingAttribute.x = X ;
			DrawingAttribute.y = Y ;
			DrawingAttribute.refmode = Refmode ;
			DrawingAttribute.height = Height ;
			DrawingAttribute.width = Width ;
			DrawingAttribute.layer = Layer ;
			DrawingAttribute.color = Color ;
			DrawingAttribute.type = Type ;
		}

		if ( Type == DRAWING_TYPE.SETTEXT )
		{
			DrawingAttribute.name = Name ;
			DrawingAttribute.text = Text ;
			DrawingAttribute.parent = Parent ;
			DrawingAttribute.x = X ;
			DrawingAttribute.y = Y ;
			DrawingAttribute.refmode = Refmode ;
			DrawingAttribute.height = Height ;
			DrawingAttribute.width = Width ;
			DrawingAttribute.align = Align ;
			DrawingAttribute.overtext = OverText ;
			DrawingAttribute.language = Language ;
			DrawingAttribute.basecolor = BaseColor ;
			DrawingAttribute.halftone = Halftone ;
			DrawingAttribute.type = Type ;
		}

		if ( Type == DRAWING_TYPE.SETIMAGE )
		{
			DrawingAttribute.name = Name ;
			DrawingAttribute.filename = Filename ;
			DrawingAttribute.parent = Parent ;
			DrawingAttribute.x = X ;
			DrawingAttribute.y = Y ;
			DrawingAttribute.refmode = Refmode ;
			DrawingAttribute.height = Height ;
			DrawingAttribute.width = Width ;
			DrawingAttribute.align = Align ;
			DrawingAttribute.aspect = Aspect ;
			DrawingAttribute.type = Type ;
		}

		// Confirm LayerID
		int LayerID = 0 ;
		// A null, non-numeric, zero or negative Layer all lead to the first branch.
		int.TryParse(Layer, out LayerID);		// Even null returns 0, so no need for error check
		if (LayerID <= 0 || Layer == null )
		{
			// create no layer when its empty.
			if ( String.IsNullOrEmpty(Parent) )
			{
				// A top-level drawing with no usable layer goes one above LatestLayerID, truncated
				// first, so 3.0 gives 4; a child keeps whatever LayerID the new attributes object
				// starts with.
				DrawingAttribute.LayerID = (int)LatestLayerID + 1 ;
			}
		}
		else
		{
			// asigne the parents layerID
			int.TryParse ( Layer, out DrawingAttribute.LayerID );
		}
	}

	/*************************************************
	 * Delete All Instance
	 *************************************************/
	public void Reset ()
	{
		// Destroys each drawing's instance, plus the text and borders of SETTEXT drawings, then
		// empties the list.
		if ( DrawingServer.Count > 0 )
		{
			foreach ( TDrawing DrawingInside in DrawingServer )
			{
				// destroy instance
				DestroyImmediate( DrawingInside.DrawingInstance );
				// in case of setText
				if ( DrawingInside.Type == DRAWING_TYPE.SETTEXT )
				{
					// destroy setText
					DestroyImmediate( DrawingInside.DrawingText );
					// destroy border
					if ( DrawingInside.BorderObjects != null )
					{
						foreach ( GameObject BorderInstance in DrawingInside.BorderObjects )
						{
							DestroyImmediate(BorderInstance);
						}
					}
				}
			}
		}
		// clear list
		DrawingServer.Clear();
	}

	/*************************************************
	 * Delete only one GameObject
	 * specified with its name.
	 *************************************************/
	public void Delete ( string name )
	{
		// if server is empty,leave.
		if (DrawingServer.Count == 0) return;

		// myplace ends up as the last index with the name, and childplace collects drawings whose
		// Parent has that name, so only direct children are matched; if the name is not found,
		// nothing is destroyed, children included.
		int myplace = -1 ;
		ArrayList childplace = new ArrayList ();
		for ( int counter = 0 ; counter < DrawingServer.Count ; counter++ )
		{
			if ( DrawingServer[counter].Name == name )
			{
				myplace = counter ;
			}
			else
			{
				if ( DrawingServer[counter].Parent != null )
				{
					if (DrawingServer[counter].Parent.Name == name )
					{
						childplace.Add(counter);
					}
				}
			}
		}
		// case the name is found
		if ( myplace != -1 )
		{
			// a deleted child leaves its parent's list
			if ( DrawingServer[myplace].Parent != null ) DrawingServer[myplace].Parent.ChildList.Remove( name );
			// destroy children
			for ( int counter = 0 ; counter < childplace.Count ; counter++ )
			{
				// Children are destroyed and set to null in place rather than removed, so the
				// stored indices stay valid during this loop.
				DestroyImmediate( DrawingServer[(int)childplace[counter]].DrawingInstance );
				if ( DrawingServer[(int)childplace[counter]].Type == DRAWING_TYPE.SETTEXT )
				{
					DestroyImmediate(DrawingServer[(int)childplace[counter]].DrawingText);
					if ( DrawingServer[(int)childplace[counter]].BorderObjects != null )
					{
						foreach ( GameObject borderObject in
								DrawingServer[(int)childplace[counter]].BorderObjects )
						{
							DestroyImmediate(borderObject);
						}
					}
				}
				DrawingServer[(int)childplace[counter]] = null ;
			}
			// destroy parents
			DestroyImmediate(DrawingServer[myplace].DrawingInstance);
			if ( DrawingServer[myplace].Type == DRAWING_TYPE.SETTEXT )
			{
				DestroyImmediate(DrawingServer[myplace].DrawingText);
				if ( DrawingServer[myplace].BorderObjects != null )
				{
					foreach ( GameObject borderObject in DrawingServer[myplace].BorderObjects )
					{
						DestroyImmediate(borderObject);
					}
				}
			}
			// The drawing itself is nulled the same way, then every null entry is collected for
			// removal.
			DrawingServer[myplace] = null ;
			ArrayList Removespace = new ArrayList ();
			// Create deleteplaces list
			for ( int counter = 0 ; counter < DrawingServer.Count ; counter++ )
			{
				if (DrawingServer[counter] == null ) Removespace.Add(counter);
			}
			// Remove delete items
			for ( int counter = Removespace.Count-1 ; counter >= 0 ; counter-- )
			{
				// Removing from the highest index down keeps the lower indices valid: nulls at 1
				// and 4 are removed as RemoveAt(4), then RemoveAt(1).
				DrawingServer.RemoveAt((int)Removespace[counter]);
			}
		}
	}
} // public class TDrawingDB : MonoBehaviour
