/*
 * Converts layout strings into pixel values and prepares Unity legacy GUIText objects for a
 * drawing layer. Sizes and positions given as percentages or plain numbers are resolved against a
 * base box, alignment and reference-mode keywords move a box or pick a text anchor, and "#RRGGBB"
 * colour strings become Colors. For text, GetTextWithAttribute passes the raw string to
 * GetTagKeyAndValue, which turns <br> into newlines and reads <font ...> and <border ...>
 * attributes, and then to SetTextCompressor, which applies font, size and colour and creates
 * outline GameObjects. EffectToBorderElement has to run after that, since those outlines get their
 * text, font and size only by copying them from the main text. GetOverText fits or wraps the text
 * to a GUITexture's pixel inset, and every method is static, passing results through return
 * values, out and ref parameters and the GameObjects handed in.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
namespace DrawingHelper

{
/// <summary>
/// The class keeps no fields. The outline GameObjects built by SetTextCompressor and
/// CreateBorderObject carry HideFlags.DontSave, so they are not saved with the scene and stay alive
/// until the caller destroys them.
/// </summary>
public class DrawingAccessories
{

        /// <summary>
        /// Width, Height 가 %인경우 평면의 크기를 결정하는 함수
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="BaseWidth"></param>
        /// <param name="BaseHeight"></param>
        /// <param name="ResultWidth"></param>
        /// <param name="ResultHeight"></param>
        public static void GetPlaneSize(string Width,string Height,float BaseWidth,float BaseHeight,out float ResultWidth,out float ResultHeight){
            
            
            // A bare "%" (surrounding spaces allowed) is read as the full base size. The Height
            // line comes first, but the order does not matter because the two dimensions are
            // independent.
            if (Height.Trim()=="%")Height="100%";
            if(Width.Trim()=="%")Width="100%";
            

            // The string is first tried as a plain number. A "%" makes that parse fail, so the
            // digits before the first '%' are parsed instead: "25%" gives 25. A plain "25" parses
            // straight away and is still scaled as a percentage below. A non-numeric string
            // without any '%' makes IndexOf return -1, and Substring(0, -1) then throws
            // ArgumentOutOfRangeException.
            if(float.TryParse(Width, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ResultWidth)==false)
                float.TryParse(Width.Substring(0,Width.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ResultWidth);
            if(float.TryParse(Height, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ResultHeight)==false)
                float.TryParse(Height.Substring(0,Height.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ResultHeight);

            
            // A positive width is scaled as a percentage of the base, for example BaseWidth 800
            // with "25%" gives 800 * 25 / 100 = 200. Zero, negative and unparsed widths all end as
            // 0.
            if(ResultWidth  >0f){
               ResultWidth= BaseWidth * ResultWidth / 100;
            }
            else
                ResultWidth  = 0f ;

            // The height test is >= rather than >, so a zero height goes through the scaling and
            // still comes out 0. Only a negative height reaches the reset after the early return.
            // Example: BaseHeight 600 with "50%" gives 300.
            if(ResultHeight  >=0f){
                ResultHeight= BaseHeight * ResultHeight / 100;
                return;
            }
            ResultHeight  = 0f;
        
        
        }


        /// <summary>
        /// Because i want a Clipping ability so i made thi function
        /// This function is set text with text's attribute
        /// </summary>
        /// <param name="OrginalText"></param>
        /// <param name="DrawingText"></param>
        /// <param name="DrawingInstance"></param>
        /// <param name="FontSize"></param>
        /// <param name="EditedSetText"></param>
        /// <param name="BorderObjects"></param>
        public static void GetTextWithAttribute(string OrginalText,GameObject DrawingText,GameObject DrawingInstance,ref string FontSize,out GameObject EditedSetText,out ArrayList BorderObjects )
        {
            // Parses the markup first, then applies it to DrawingText. FontSize is overwritten
            // only when a font tag carries a size key, and then holds the raw value such as "50%".
            // BorderObjects comes back as a new list, empty when no border width was given.
            SetTextCompressor(GetTagKeyAndValue(OrginalText),DrawingText,DrawingInstance,ref FontSize, out EditedSetText ,out BorderObjects);
            
        }



        /// <summary>
        /// 텍스트의 Over 속성 계산하는 함수 
        /// </summary>
        /// <param name="OverText"></param>
        /// <param name="DrawingText"></param>
        /// <param name="DrawingInstance"></param>
        /// <param name="EditedSetText"></param>
        public static void GetOverText(string OverText,GameObject DrawingText,GameObject DrawingInstance,out GameObject EditedSetText)
        {
            // Sets the margin the fit loops allow around the box width. Text shorter than 20
            // characters gets 10 pixels, longer text gets 15, and text of exactly 20 characters
            // matches neither test and keeps 0.
            int ShortLineLength=0;
            if(DrawingText.GetComponent<GUIText>().text.Length<20)
                ShortLineLength=10;
            if(DrawingText.GetComponent<GUIText>().text.Length>20)
            ShortLineLength=15;
            string  FitText=string.Empty;

            // A font size of 0 is replaced with a concrete size, so the grow and shrink loops
            // below start from a real value. GetFontSize with a null size yields the inset height
            // divided by 18, for example 180 gives 10.
            if(DrawingText.GetComponent<GUIText>().fontSize == 0)
                DrawingText.GetComponent<GUIText>().fontSize =GetFontSize(null,DrawingInstance.GetComponent<GUITexture>().pixelInset.height);


            if(OverText=="fit")
            {
                                  
                   // Grows the font until the text reaches the box width minus the margin, then
                   // shrinks it until it is no wider than the box plus the margin. An empty text
                   // has no width to grow, so its font is left as it is.
                   while(DrawingText.GetComponent<GUIText>().text.Length>0 && DrawingText.GetComponent<GUIText>().GetScreenRect().width<DrawingInstance.GetComponent<GUITexture>().pixelInset.width-(ShortLineLength))
                       DrawingText.GetComponent<GUIText>().fontSize++;                   
                   
                       // The grow loop stops at the first size whose width is at least the box
                       // width minus the margin, which can overshoot. This loop steps back while
                       // the text is wider than the box plus the margin. Example: inset width 300
                       // and margin 15 give a target band of 285 to 315 pixels.
                       while(DrawingText.GetComponent<GUIText>().GetScreenRect().width>DrawingInstance.GetComponent<GUITexture>().pixelInset.width+(ShortLineLength))
                       DrawingText.GetComponent<GUIText>().fontSize--;
                   
           
            }

            // "flowreturn" wraps the text character by character at the box width and keeps the
            // current font size.
            if(OverText=="flowreturn")
            {
                string  OriginalText;

                // Leading and trailing whitespace is dropped, so it never counts toward the first
                // or last line.
                OriginalText=DrawingText.GetComponent<GUIText>().text.Trim();

                // The GUIText is emptied and then reused as a measuring buffer that holds only the
                // current line, so GetScreenRect reports that line's width alone.
                DrawingText.GetComponent<GUIText>().text=null;

                // Each character is appended to the current line while the line is narrower than
                // the inset width minus a fixed 20 pixels. Otherwise a newline goes into FitText
                // before the character. The width is checked before the character is added, so a
                // line can end up to one character wider than that limit. Example: with an inset
                // width of 200, a line keeps growing until it measures at least 180 pixels.
                for (int j=0;j<OriginalText.Length;j++)
                {                                                                    

                    if (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width -20)
                    {

                        DrawingText.GetComponent<GUIText>().text += OriginalText[j].ToString();                               
                        FitText += OriginalText[j].ToString();
                        
                    }else {
                        
                        FitText += "\n" + OriginalText[j].ToString();
                        // The overflowing character starts the measured text of the new line.
                        DrawingText.GetComponent<GUIText>().text = OriginalText[j].ToString();
                    
                   }

                }
          
                // The measuring buffer is replaced by the full wrapped text that was collected in
                // FitText.
                DrawingText.GetComponent<GUIText>().text=string.Empty;
                DrawingText.GetComponent<GUIText>().text = FitText;
            }


           
            // "fitreturn" wraps exactly as "flowreturn" does, then shrinks the font when the
            // wrapped block is taller than the box.
            if(OverText=="fitreturn"){
                
                string  OriginalText;

                OriginalText=DrawingText.GetComponent<GUIText>().text.Trim();
                DrawingText.GetComponent<GUIText>().text=null;

                for (int j=0;j<OriginalText.Length;j++)
                {                                                                    

                    // Uses the same fixed 20-pixel margin as the flowreturn wrap, not
                    // ShortLineLength.
                    if (DrawingText.GetComponent<GUIText>().GetScreenRect().width < DrawingInstance.GetComponent<GUITexture>().pixelInset.width-20 )
                    {

                        DrawingText.GetComponent<GUIText>().text += OriginalText[j].ToString();                       
                        FitText += OriginalText[j].ToString();
                        
                    }else {
                        
                        FitText += "\n" + OriginalText[j].ToString();
                        DrawingText.GetComponent<GUIText>().text = OriginalText[j].ToString();
                    
                   }

                }
          
                // The line breaks are fixed at this point, so the shrinking below keeps them where
                // they were placed at the starting font size.
                DrawingText.GetComponent<GUIText>().text = FitText;

               // The shrink starts only when the block is taller than the inset height, and then
               // continues until it fits below the inset height minus the margin. Example: an
               // inset height of 100 and a margin of 15 start shrinking above 100 and stop at 85
               // or less.
               if(DrawingText.GetComponent<GUIText>().GetScreenRect().height > DrawingInstance.GetComponent<GUITexture>().pixelInset.height )
                    while(DrawingText.GetComponent<GUIText>().GetScreenRect().height > DrawingInstance.GetComponent<GUITexture>().pixelInset.height-ShortLineLength  )
                        DrawingText.GetComponent<GUIText>().fontSize--;
            }

                

            // When a font size ends at zero or below, the text is grown back up until its width
            // reaches the box width minus the margin. This uses the same condition as the first
            // "fit" loop but without the empty-text check.
            if(DrawingText.GetComponent<GUIText>().fontSize<=0)
                 while(DrawingText.GetComponent<GUIText>().GetScreenRect().width<DrawingInstance.GetComponent<GUITexture>().pixelInset.width-ShortLineLength)
                       DrawingText.GetComponent<GUIText>().fontSize++;    
           
            // The same GameObject that came in is handed back; all changes were made in place on
            // its GUIText.
            EditedSetText =  DrawingText;

        }



        /// <summary>
        /// 텍스트 출력 관련 텍스트 객체의 태그 속성을 계산하기 위한 함수
        /// </summary>
        /// <param name="BorderObjects"></param>
        /// <param name="DrawingText"></param>
        public static void EffectToBorderElement(ArrayList BorderObjects, GameObject DrawingText)
	    {
		    // Every property of the source is read before the null check. DrawingText must
		    // therefore be non-null even when BorderObjects is null.
		    string Text = DrawingText.GetComponent<GUIText>().text;
		    int FontSize = DrawingText.GetComponent<GUIText>().fontSize;
		    // The outlines are placed at x and y zero, with a z just 0.00001 below the source
		    // text. Their visible offsets come from the pixelOffset values that SetTextCompressor
		    // gave them.
		    Vector3 LocalPosition = new Vector3(0, 0, DrawingText.transform.position.z - 0.00001f);
		    TextAlignment LocalAlignment = DrawingText.GetComponent<GUIText>().alignment;
		    TextAnchor LocalTextAnchor = DrawingText.GetComponent<GUIText>().anchor;
		    Font LocalFont = DrawingText.GetComponent<GUIText>().font;
		    bool CheckEnable = DrawingText. GetComponent<GUIText>().enabled ;
            if (BorderObjects == null) return;

		    // The list is untyped, so every entry is cast to GameObject. Any other kind of object
		    // in it makes the foreach throw InvalidCastException.
		    foreach (GameObject item in BorderObjects)
		    {
			    item.transform.localScale = Vector3.zero;
			    item.GetComponent<GUIText>().text = Text;
			    item.GetComponent<GUIText>().fontSize = FontSize;
                // The font is copied only when the source has one, and the material is cleared
                // together with it. The outline colour was set through the GUIText color property,
                // which this loop leaves alone.
                if( LocalFont !=null)
                {
                    item.GetComponent<GUIText>().font = LocalFont;
                    item.GetComponent<GUIText>().material = null;
                
                }
				

			    item.GetComponent<GUIText>().alignment = LocalAlignment;
			    item.GetComponent<GUIText>().anchor = LocalTextAnchor;
			    item.transform.position = LocalPosition;
			    // Outlines follow the source's enabled state, so a disabled text also hides its
			    // outline.
			    item.GetComponent<GUIText>().enabled =  CheckEnable;
		    }

	    }



        /// <summary>
        /// DrawingText의 폰트 크기 속성을 변경하는 함수
        /// </summary>
        /// <param name="sFontSize"></param>
        /// <param name="BaseHeight"></param>
        /// <returns></returns>
        public static int GetFontSize(string sFontSize,float BaseHeight)
	    {
            
            // ResultSize stays 0 whenever a parse fails. The check at the end then falls back to
            // the height-based size.
            int ResultSize=0;

            if (!string.IsNullOrEmpty(sFontSize))
            {
                // A percentage is taken of the base height minus 10. Example: "50%" with
                // BaseHeight 110 gives (110 - 10) * 50 / 100 = 50.
                if (sFontSize.IndexOf('%') != -1)
                {
                    sFontSize = sFontSize.Substring(0, sFontSize.IndexOf('%'));
                    int.TryParse(sFontSize, out ResultSize);
                     
                    // Convert.ToInt16 rounds to the nearest whole number, with halves going to the
                    // even one, instead of truncating. It throws OverflowException when the value
                    // does not fit in a short.
                    ResultSize = Convert.ToInt16((BaseHeight-10) * ResultSize / 100);
                }
                else if (sFontSize.IndexOf('*') != -1)
                {
                    // A '*' anywhere in the string selects the default size, the base height
                    // divided by 18. Example: 180 gives 10, and 207 gives 11.5, which rounds to
                    // 12.
                    ResultSize = Convert.ToInt16(BaseHeight / 18);
                }
                else int.TryParse(sFontSize, out ResultSize);
                    
            }
            else
            {
             
                // A null or empty size, as passed by GetOverText, also gets height / 18.
                ResultSize = Convert.ToInt16(BaseHeight / 18 );

            }
            
            // A zero, negative or unparsable size is replaced by height / 18. That fallback can
            // itself be 0 for small heights: 9 / 18 = 0.5 rounds to 0.
            if (ResultSize <= 0) ResultSize = Convert.ToInt16(BaseHeight / 18 );
	    return ResultSize;


	    }



        /// <summary>
        /// 텍스트를 출력하기 위해 텍스트 객체를 설정하는 함수
        /// </summary>
        /// <param name="textAndAttribute"></param>
        /// <param name="SetText"></param>
        /// <param name="DrawingInstance"></param>
        /// <param name="FontSize"></param>
        /// <param name="EditedSetText"></param>
        /// <param name="BorderObjects"></param>
        public static void SetTextCompressor(TextAndAttribute textAndAttribute, GameObject SetText, GameObject DrawingInstance,ref string FontSize,out GameObject EditedSetText,out ArrayList BorderObjects)
	    {
		    // R, G and B start at 255 and are shared by the font and border tags, so an r, g or b
		    // set in one tag carries into later tags.
		    Color color = new Color32(0, 0, 0, 40);
		    // The R, G and B channels start at full intensity, so a tag that sets only one channel
		    // leaves the other two at 255. Example: a single r='0' gives cyan (0, 255, 255).
		    int HaveToBeUsed = 255;  //< i can use 0~255 so use max num = 255
		    byte B;
		    byte G;
		    byte R = Convert.ToByte(HaveToBeUsed);
		    G = Convert.ToByte(HaveToBeUsed);
		    B = Convert.ToByte(HaveToBeUsed);

		    // A fresh list is created on every call. The outlines added to it carry only colour
		    // and offset; their text, font and size come later from EffectToBorderElement.
		    BorderObjects = new ArrayList();
            // The plain text is set before any tag runs, so font and colour changes below apply to
            // it.
            SetText.GetComponent<GUIText>().text = textAndAttribute.Text;

		    // Tags are applied in the order they were parsed, so a later tag overrides an earlier
		    // one on the same property.
		    for (int k = 0; k < textAndAttribute.Tags.Count; k++)
		    {

			    String TagName = textAndAttribute.Tags[k].TagName;

			    if (TagName == "font")
			    {
				    for (int s = 0; s < textAndAttribute.Tags[k].Key.Count; s++)
				    {
					    // Key and Value are parallel lists read at the same index. Value must hold
					    // at least as many entries as Key.
					    String keyData = textAndAttribute.Tags[k].Key[s];
					    String ValueData = textAndAttribute.Tags[k].Value[s];

					     
					    if (keyData == "name" || keyData == "face")
					    {
                            
						    Font TempFont;
						    // The font is loaded by name from the Resources "Fonts" folder.
						    // Resources.Load returns null when there is no such asset, and that
						    // null is assigned as is.
						    TempFont = (Font)Resources.Load("Fonts/" + ValueData);

                            SetText.GetComponent<GUIText>().font = TempFont;
						   

					    }
                        if (keyData == "size")
                        {
                            // The GUIText receives the pixel size worked out from the inset
                            // height. The caller's FontSize receives the raw string, for example
                            // "50%".
                            SetText.GetComponent<GUIText>().fontSize = GetFontSize(ValueData, DrawingInstance.GetComponent<GUITexture>().pixelInset.height);
                            
                            FontSize = ValueData;
                        }

                        else  if (keyData == "color")
                        {
                            // GetColor returns Color.clear both for "transparent" and for any
                            // colour it cannot read, and the text is drawn white in both cases.
                            if (GetColor(ValueData) == Color.clear)
                                SetText.GetComponent<GUIText>().material.color = Color.white;
                            else
                                SetText.GetComponent<GUIText>().material.color = GetColor(ValueData);
                            

                        }
                        else if (keyData == "r")
                        {
                            // A value from 0 to 1 is scaled to a byte, and anything above 1 is
                            // clamped to 1. Example: "0.5" gives 127.5, which the cast truncates
                            // to 127. An unparsable value leaves 0. The resulting colour always
                            // has alpha 255.
                            float TempNumber = 0;
                            float.TryParse( ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber = 1f;
                            TempNumber = 255f* TempNumber /1f;
                            R = (byte)TempNumber;
                            color = new Color32(R, G, B, 255);
                            
                            SetText.GetComponent<GUIText>().material.color = color;
                            

                        }
                        else if (keyData == "g")
                        {
                            // Same scaling as r, applied to the green channel; R and B keep their
                            // current values.
                            float TempNumber = 0;
                            float.TryParse(ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber = 1;
                            TempNumber = 255f* TempNumber /1f;
                            G = (byte)TempNumber;
                            color = new Color32(R, G, B, 255);

                            SetText.GetComponent<GUIText>().material.color = color; 
                                              
                        
                        }
                        else if (keyData == "b")
                        {
                            // Same scaling as r, applied to the blue channel.
                            float TempNumber = 0;
                            float.TryParse(ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber =1;
                            TempNumber = 255f* TempNumber /1f;
                            B = (byte)TempNumber;
                            color = new Color32(R, G, B, 255);
                            SetText.GetComponent<GUIText>().material.color = color;                       
                        
                        }
			        }
                    
		  
			    }
                // Each border tag starts from black. The keys are then handled strictly in order,
                // so whatever colour is current when "width" is reached is the colour of the
                // outlines it creates.
                if (TagName == "border")
			    {
			        Color tempColor=Color.black;

				    for (int s = 0; s < textAndAttribute.Tags[k].Key.Count; s++)
				    {
					    String keyData = textAndAttribute.Tags[k].Key[s].ToString();
					    String ValueData = textAndAttribute.Tags[k].Value[s].ToString();

				        // An unreadable or "transparent" colour gives Color.clear, which makes the
				        // outlines invisible.
				        if (keyData == "color")
                        {
                            tempColor =GetColor(ValueData);                           

                        }
                        // These channels are the same R, G and B that the font tag uses, so values
                        // carry over between the two tags. Example: a font r='1' followed by a
                        // border g='0.5' gives a border of (255, 127, 255).
                        if (keyData == "r")
                        {
                            float TempNumber = 0;
                            float.TryParse( ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber = 1;
                            TempNumber= 255.0f* TempNumber /1f;
                            R = (byte)TempNumber;
                            tempColor = new Color32(R, G, B, 255);


                        }
                        if (keyData == "g")
                        {
                            float TempNumber = 0;
                            float.TryParse(ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber = 1;
                            TempNumber= 255.0f* TempNumber /1.0f;
                            G = (byte)TempNumber;
                            tempColor = new Color32(R, G, B, 255);
                        }
                        if (keyData == "b")
                        {
                            float TempNumber = 0;
                            float.TryParse(ValueData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempNumber);
                            if (TempNumber > 1) TempNumber = 1;
                            TempNumber= 255.0f* TempNumber /1f;
                            B = (byte)TempNumber;
                            tempColor = new Color32(R, G, B, 255);
                            
                        }

                        // An unparsable width is treated as 1, and zero or a negative width
                        // creates no outlines. Keys that come after width in the same tag do not
                        // change outlines that have already been made.
                        if (keyData == "width")
                        {
                            int Width=0;
                            if (int.TryParse(ValueData, out Width ) == false)
                                Width = 1;
                            // The outline offsets are measured from the text's pixelOffset as it
                            // is at this moment.
                            float XPosition = SetText.GetComponent<GUIText>().pixelOffset.x;
                            float YPosition = SetText.GetComponent<GUIText>().pixelOffset.y;

                           
                           // Ring i sits i + 1 pixels out and adds 4 + 8i copies. A width of w
                           // therefore creates 4w² objects, for example width 2 gives 4 + 12 = 16.
                           for (int i = 0; i < Width; i++)
				            {

						            GameObject instanceLeft;
						            GameObject instanceRight;
						            GameObject instanceUp;
						            GameObject instanceDown;

						            instanceLeft = new GameObject(SetText.name + ":outline");
						            instanceRight = new GameObject(SetText.name + ":outline");
						            instanceUp = new GameObject(SetText.name + ":outline");
						            instanceDown = new GameObject(SetText.name + ":outline");

                            instanceLeft.AddComponent<GUIText>();
						            instanceRight.AddComponent<GUIText>();
						            instanceUp.AddComponent<GUIText>();
						            instanceDown.AddComponent<GUIText>();

                                instanceLeft.GetComponent<GUIText>().color = tempColor;
						            instanceRight.GetComponent<GUIText>().color = tempColor;
						            instanceUp.GetComponent<GUIText>().color = tempColor;
						            instanceDown.GetComponent<GUIText>().color = tempColor;

						            int RingOffset = (i + 1);
						            // The four axis copies sit at +x, +y, -x and -y, at the ring's
						            // distance from the text.
						            instanceLeft.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition + RingOffset, YPosition);
						            instanceRight.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition, YPosition + RingOffset);
						            instanceUp.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition - RingOffset, YPosition);
						            instanceDown.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition, YPosition - RingOffset);

						            // DontSave keeps these objects out of the saved scene. The
						            // only reference to them is the returned list.
						            instanceLeft.hideFlags = HideFlags.DontSave;
						            instanceRight.hideFlags = HideFlags.DontSave;
						            instanceUp.hideFlags = HideFlags.DontSave;
						            instanceDown.hideFlags = HideFlags.DontSave;
						            BorderObjects.Add(instanceLeft);
						            BorderObjects.Add(instanceRight);
						            BorderObjects.Add(instanceUp);
						            BorderObjects.Add(instanceDown);

						            // The inner loop fills the sides of the ring with offsets of 1
						            // to i along the other axis. Corner spots, where both offsets
						            // equal the ring distance, are not filled. Example: ring
						            // distance 2 covers (±2, 0), (0, ±2), (±2, ±1) and (±1, ±2),
						            // but not (±2, ±2).
						            for (int j = 0; j < i; j++)
						            {
							            GameObject instanceLeftUp;
							            GameObject instanceLeftDown;
							            GameObject instanceRightUp;
							            GameObject instanceRightDown;
							            GameObject instanceUpLeft;
							            GameObject instanceUpRight;
							            GameObject instanceDownLeft;
							            GameObject instanceDownRight;
							            instanceLeftUp = new GameObject(SetText.name + ":outline");
							            instanceLeftDown = new GameObject(SetText.name + ":outline");
							            instanceRightUp = new GameObject(SetText.name + ":outline");
							            instanceRightDown = new GameObject(SetText.name + ":outline");
							            instanceUpLeft = new GameObject(SetText.name + ":outline");
							            instanceUpRight = new GameObject(SetText.name + ":outline");
							            instanceDownLeft = new GameObject(SetText.name + ":outline");
							            instanceDownRight = new GameObject(SetText.name + ":outline");

							            instanceLeftUp.AddComponent<GUIText>();
							            instanceLeftDown.AddComponent<GUIText>();
							            instanceRightUp.AddComponent<GUIText>();
							            instanceRightDown.AddComponent<GUIText>();
							            instanceUpLeft.AddComponent<GUIText>();
							            instanceUpRight.AddComponent<GUIText>();
							            instanceDownLeft.AddComponent<GUIText>();
							            instanceDownRight.AddComponent<GUIText>();

							            instanceLeftUp.GetComponent<GUIText>().color = tempColor;
							            instanceLeftDown.GetComponent<GUIText>().color = tempColor;
							            instanceRightUp.GetComponent<GUIText>().color = tempColor;
							            instanceRightDown.GetComponent<GUIText>().color = tempColor;
							            instanceUpLeft.GetComponent<GUIText>().color = tempColor;
							            instanceUpRight.GetComponent<GUIText>().color = tempColor;
							            instanceDownLeft.GetComponent<GUIText>().color = tempColor;
							            instanceDownRight.GetComponent<GUIText>().color = tempColor;

							            int InnerOffset = (j + 1);
							            instanceLeftUp.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition - RingOffset, YPosition + InnerOffset);
							            instanceLeftDown.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition + InnerOffset, YPosition - RingOffset);
							            instanceRightUp.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition + RingOffset, YPosition + InnerOffset);
							            instanceRightDown.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition + InnerOffset, YPosition + RingOffset);
							            instanceUpLeft.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition - RingOffset, YPosition - InnerOffset);
							            instanceUpRight.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition - InnerOffset, YPosition - RingOffset);
							            instanceDownLeft.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition + RingOffset, YPosition - InnerOffset);
							            instanceDownRight.GetComponent<GUIText>().pixelOffset = new Vector2(XPosition - InnerOffset, YPosition + RingOffset);
							            instanceLeftUp.hideFlags = HideFlags.DontSave;
							            instanceLeftDown.hideFlags = HideFlags.DontSave;
							            instanceRightUp.hideFlags = HideFlags.DontSave;
							            instanceRightDown.hideFlags = HideFlags.DontSave;
							            instanceUpLeft.hideFlags = HideFlags.DontSave;
							            instanceUpRight.hideFlags = HideFlags.DontSave;
							            instanceDownLeft.hideFlags = HideFlags.DontSave;
							            instanceDownRight.hideFlags = HideFlags.DontSave;

							            BorderObjects.Add(instanceLeftUp);
							            BorderObjects.Add(instanceLeftDown);
							            BorderObjects.Add(instanceRightUp);
							            BorderObjects.Add(instanceRightDown);
							            BorderObjects.Add(instanceUpLeft);
							            BorderObjects.Add(instanceUpRight);
							            BorderObjects.Add(instanceDownLeft);
							            BorderObjects.Add(instanceDownRight);

						            }


				            }

                        }

                    }

                  
			    }
	            
                

                
		   }
		   // The GameObject passed in as SetText is returned, changed in place.
		   EditedSetText = SetText;

         }
        
        
        

        /// <summary>
        /// 텍스트에 테두리를 그리기 위해 객체를 생성 하는 함수
        /// </summary>
        /// <param name="BorderWidth"></param> 테두리 두께
        /// <param name="BaseName"></param> 텍스트의 이름
        /// <param name="BaseX"></param>텍스트의 X 위치
        /// <param name="BaseY"></param>텍스트의 Y 위치
        /// <param name="BorderColor"></param> 테두리 색
        /// <returns>테두리 객체의 리스트</returns>
        public static List<GameObject> CreateBorderObject(int BorderWidth,string BaseName,float BaseX,float BaseY,Color BorderColor)
        {
            // Builds the same ring pattern as the border width code in SetTextCompressor, with the
            // same count of 4 * BorderWidth² objects. Here the colour goes on each GUIText's
            // material instead of the color property, and the result is a typed list.
            List<GameObject> BorderObjects = new List<GameObject>();

            // A clear colour, which is what GetColor returns for unreadable input, is replaced by
            // black so the border stays visible.
            if (BorderColor == Color.clear) BorderColor = Color.black;
                var Width=BorderWidth;

               // A zero or negative width skips the loop and returns an empty list.
               for (int i = 0; i < Width; i++)
				{

						GameObject instanceLeft;
						GameObject instanceRight;
						GameObject instanceUp;
						GameObject instanceDown;

						instanceLeft = new GameObject(BaseName + ":outline");
						instanceRight = new GameObject(BaseName + ":outline");
						instanceUp = new GameObject(BaseName + ":outline");
						instanceDown = new GameObject(BaseName + ":outline");

                    instanceLeft.AddComponent<GUIText>();
						instanceRight.AddComponent<GUIText>();
						instanceUp.AddComponent<GUIText>();
						instanceDown.AddComponent<GUIText>();

                    instanceLeft.GetComponent<GUIText>().material.color = BorderColor;
						instanceRight.GetComponent<GUIText>().material.color = BorderColor;
						instanceUp.GetComponent<GUIText>().material.color = BorderColor;
						instanceDown.GetComponent<GUIText>().material.color = BorderColor;

						int RingOffset = (i + 1);
						instanceLeft.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX + RingOffset, BaseY);
						instanceRight.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX, BaseY + RingOffset);
						instanceUp.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX - RingOffset, BaseY);
						instanceDown.GetComponent<GUIText>().pixelOffset = new Vector2(BaseX, BaseY - RingOffset);

                    BorderObjects.Add(instanceLeft);
						BorderObjects.Add(instanceRight);
						BorderObjects.Add(instanceUp);
						BorderObjects.Add(instanceDown);

                    instanceLeft.hideFlags = HideFlags.DontSave;
						instanceRight.hideFlags = HideFlags.DontSave;
						instanceUp.hideFlags = HideFlags.DontSave;
						instanceDown.hideFlags = HideFlags.DontSave;

						// Ring i again gets eight extra copies per inner step j below i. The spots
						// where both offsets equal the ring distance stay empty.
						for (int j = 0; j < i; j++)
						{
							GameObject instanceLeftUp;
							GameObject instanceLeftDown;
							GameObject instanceRightUp;
							GameObject instanceRightDown;
							GameObject instanceUpLeft;
							GameObject instanceUpRight;
							GameObject instanceDownLeft;
							GameObject instanceDownRight;
							instanceLeftUp = new GameObject(BaseName + ":outline");
							instanceLeftDown = new GameObject(BaseName + ":outline");
							instanceRightUp = new GameObject(BaseName + ":outline");
							instanceRightDown = new GameObject(BaseName + ":outline");
							instanceUpLeft = new GameObject(BaseName + ":outline");
							instanceUpRight = new GameObject(BaseName + ":outline");
							instanceDownLeft = new GameObject(BaseName + ":outline");
							instanceDownRight = new GameObject(BaseName + ":outline");

                         instanceLeftUp.AddComponent<GUIText>();
							instanceLeftDown.AddComponent<GUIText>();
							instanceRightUp.AddComponent<GUIText>();
							instanceRightDown.AddComponent<GUIText>();
							instanceUpLeft.AddComponent<GUIText>();
							instanceUpRight.AddComponent<GUIText>();
							instanceDownLeft.AddComponent<GUIText>();
							instanceDownRight.AddComponent<GUIText>();

                        instanceLeftUp.GetComponent<GUIText>().material.color = BorderColor;
							instanceLeftDown.GetComponent<GUIText>().material.color = BorderColor;
							instanceRightUp.GetComponent<GUIText>().material.color = BorderColor;
							instanceRightDown.GetComponent<GUIText>().material.color = BorderColor;
							instanceUpLeft.GetComponent<GUIText>().material.color = BorderColor;
							instanceUpRight.GetComponent<GUIText>().material.color = BorderColor;
							instanceDownLeft.GetComponent<GUIText>().material.color = BorderColor;
							instanceDownRight.GetComponent<GUIText>().material.color = BorderColor;

							int InnerOffset = (j + 1);
							instanceLeftUp.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX - RingOffset, BaseY + InnerOffset);
							instanceLeftDown.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX + InnerOffset, BaseY - RingOffset);
							instanceRightUp.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX + RingOffset, BaseY + InnerOffset);
							instanceRightDown.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX + InnerOffset, BaseY + RingOffset);
							instanceUpLeft.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX - RingOffset, BaseY - InnerOffset);
							instanceUpRight.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX - InnerOffset, BaseY - RingOffset);
							instanceDownLeft.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX + RingOffset, BaseY - InnerOffset);
							instanceDownRight.GetComponent<GUIText>().pixelOffset = new Vector2( BaseX - InnerOffset, BaseY + RingOffset);

						instanceLeftUp.hideFlags = HideFlags.DontSave;
							instanceLeftDown.hideFlags = HideFlags.DontSave;
							instanceRightUp.hideFlags = HideFlags.DontSave;
							instanceRightDown.hideFlags = HideFlags.DontSave;
							instanceUpLeft.hideFlags = HideFlags.DontSave;
							instanceUpRight.hideFlags = HideFlags.DontSave;
							instanceDownLeft.hideFlags = HideFlags.DontSave;
							instanceDownRight.hideFlags = HideFlags.DontSave;

                        BorderObjects.Add(instanceLeftUp);
							BorderObjects.Add(instanceLeftDown);
							BorderObjects.Add(instanceRightUp);
							BorderObjects.Add(instanceRightDown);
							BorderObjects.Add(instanceUpLeft);
							BorderObjects.Add(instanceUpRight);
							BorderObjects.Add(instanceDownLeft);
							BorderObjects.Add(instanceDownRight);

						}
				}
              return BorderObjects;
        }


        /// <summary>
        /// Builds a colour from three channel strings, each expected to lie from 0 to 1 and scaled
        /// to 0 to 255. Example: "1", "0.5", "0" gives (255, 127, 0) with alpha 225. float.Parse
        /// throws FormatException on bad input, unlike the TryParse calls elsewhere, and values
        /// above 1 are not clamped here.
        /// </summary>
        private static Color GetColorForText(string R,string G,string B)
	    {
		    var color = new Color32(0, 0, 0, 40);
		    int HaveToBeUsed = 225;  //< i can use 0~255 so use max num = 225
		    byte B1;
		    byte G1;
		    byte R1 = Convert.ToByte(HaveToBeUsed);
		    G1 = Convert.ToByte(HaveToBeUsed);
		    B1 = Convert.ToByte(HaveToBeUsed);

		    // The loop simply runs the R, G and B steps in that order. The starting value of 225
		    // is overwritten for all three channels.
		    for (int i = 0; i < 3; i++)
		    {
			    if (i == 0)
			    {

				    float number = float.Parse(R, CultureInfo.InvariantCulture);
				    number = 255f * number / 1f;
				    R1 = (byte)number;
				    color = new Color32(R1, G1, B1, 225);
			    }
			    if (i == 1)
			    {
				    float number = float.Parse(G, CultureInfo.InvariantCulture);
				    number = 255f * number / 1f;
				    G1 = (byte)number;
				    color = new Color32(R1, G1, B1, 225);


			    }
			    if (i == 2)
			    {
				    float number = float.Parse(B, CultureInfo.InvariantCulture);
				    number = 255f * number / 1f;
				    B1 = (byte)number;
				    color = new Color32(R1, G1, B1, 225);
			    }


		    }
		    return color;


	    }

        

        /// <summary>
        /// 테그의 Key,Value 함수 
        /// </summary>
        /// <param name="TextWithString"></param>
        /// <returns></returns>
        private static TextAndAttribute  GetTagKeyAndValue(string TextWithString)
        {

            // FoundIndex is reused as a scratch index for every search below. The tag-name loop
            // leaves it at -1 when neither "font" nor "border" appears in a piece.
            int FoundIndex = -1;
            TextAndAttribute TextResult = new TextAndAttribute();

            string[] splitbr = new string[]{"<br>"};

		    // The number of replacements equals the number of non-empty pieces minus one. A "<br>"
		    // at either end, or two in a row, produces no extra piece. Example: "a<br>b<br>"
		    // splits into two pieces, so only the first "<br>" becomes a newline and the trailing
		    // one stays in the text.
		    int CheckNumber = TextWithString.Split (splitbr , StringSplitOptions.RemoveEmptyEntries).Length - 1;
		    if (CheckNumber > 0) {

			    for (int i = 0; i < CheckNumber; i++) {

				    // Each pass replaces the first remaining "<br>" with a newline.
				    if ((FoundIndex = TextWithString.IndexOf ("<br>")) != -1) {
					    TextWithString=TextWithString.Remove (FoundIndex, 4);
					    TextWithString=TextWithString.Insert (FoundIndex, "\n")  ;
					    // A matching "</br>", where there is one, is removed outright rather than
					    // turned into a newline.
					    FoundIndex = TextWithString.IndexOf("</br>");
					    if (FoundIndex != -1)
						    TextWithString=TextWithString.Remove (FoundIndex, 5);
				    }

			    }

		    }
		    bool HadFont = false;
            bool HadBorder = false;

            // Tags are parsed only when a closing "</font>" or "</border>" is present. Otherwise
            // the text, with its newlines, is returned and the tag list stays empty.
            if ((FoundIndex = TextWithString.IndexOf("</font>")) != -1) HadFont = true;
		   if ((FoundIndex = TextWithString.IndexOf("</border>")) != -1) HadBorder  = true;

                if (HadBorder == false && HadFont ==false)
                {

                    TextResult.Text = TextWithString;
                    return TextResult;

                }
            string [] AttributesOfString = {"font","border" };
            // Splitting on '>' yields two pieces for every tag pair. Example: "<font
            // size='20'>Hi</font>" gives "<font size='20'", "Hi</font" and "", so Count is 1. A
            // nested "<font ..><border ..>Hi</border></font>" gives five pieces, so Count is 2:
            // the first two are the opening tags and piece 2 holds the text.
            var TextSplitOnParameters = TextWithString.Split('>');
            int Count = (TextSplitOnParameters.Length -1) / 2;
            string Temp_Value=string.Empty;
            for (var j = 0; j < Count; j++)
            {
                Tag TempTag = new Tag();
                TextSplitOnParameters[j] = TextSplitOnParameters[j].Trim();
                // "font" is looked for before "border". The first name found anywhere in the piece
                // decides the tag, and its position becomes the start of TempData.
                for (int i=0;i<AttributesOfString.Length;i++)
                if ((FoundIndex = TextSplitOnParameters[j].IndexOf(AttributesOfString[i])) != -1) break;               
                
                if (FoundIndex != -1)
                {
                    string TempData = TextSplitOnParameters[j].Substring(FoundIndex).Trim();
                    string NameForTag = string.Empty;
                    // The tag name runs up to the first space. A tag with no space, such as
                    // "<font>", keeps its whole text as the name and has no attributes.
                    if ((FoundIndex = TempData.IndexOf(' ')) > -1)
                        NameForTag = TempData.Substring(0, FoundIndex).Trim();
                    else NameForTag = TempData.Trim();

                   TempTag.TagName = NameForTag;
                    if ((FoundIndex = TempData.IndexOf(' ')) > -1)
                        TempData = TempData.Substring(FoundIndex).Trim();
                    else TempData = string.Empty;


                   
                   
                    // One key/value pair is read per '=' in the attribute text. Example:
                    // "size='20' color='#FF0000'" gives two passes.
                    int EqualsCount = TempData.Split('=').Length - 1;
                    for (var i = 0; i < EqualsCount; i++)
                    {
                        string Key = string.Empty;
                        // The key is the trimmed text before the next '=', for example "size".
                        if ((FoundIndex = TempData.IndexOf('=')) > -1)
                            Key = TempData.Substring(0, FoundIndex).Trim();

                        


                        TempTag.Key.Add(Key);
                        // The value is the text between the next pair of single quotes, for
                        // example "20". Double quotes are not recognised.
                        string TempValue = TempData.Substring(TempData.IndexOf('\'') + 1).Trim();
                        if ((FoundIndex = TempValue.IndexOf('\'')) > -1)
                            Temp_Value = TempValue.Substring(0, FoundIndex).Trim();

                        // An empty color value is read as white.
                        if (string.IsNullOrEmpty(Temp_Value) && Key == "color")
                            Temp_Value = "#FFFFFF";

                        TempTag.Value.Add(Temp_Value);
                        // The attribute text is advanced past the closing quote, so the next pass
                        // starts at the following key.
                        TempData = TempValue.Substring(TempValue.IndexOf('\'') + 1).Trim();

                        // The tag is added only after its last pair is consumed, when nothing is
                        // left. A tag with no '=' runs no passes and is never added.
                        if (string.IsNullOrEmpty(TempData)) TextResult.Tags.Add(TempTag);

                    }

                    // The display text is the piece at index Count cut at its first '<'. Example:
                    // "Hi</border" gives "Hi". It is worked out again for each tag found and
                    // always comes out the same.
                    string TextValueTemp = TextSplitOnParameters[Count].Trim();
                    if (TextValueTemp.IndexOf('<') == -1)
                        TextResult.Text = TextValueTemp.Trim();
                    else
                        TextResult.Text = TextValueTemp.Substring(0, TextValueTemp.IndexOf('<')).Trim();
                }
            }
           
            return TextResult;

        }

        /// <summary>
        /// 문자열을 색으로 반환하는 함수
        /// </summary>
        /// <param name="Color"></param>
        /// <returns>색을 반환함</returns>
        public static Color GetColor(string Color)
        {
            
                Color ResultColor=new Color32(0, 0, 0, 40);


                // "transparent" and every unreadable string all come back as Color.clear (0, 0, 0,
                // 0), so a caller cannot tell them apart by the result.
                if (Color == "transparent") ResultColor = UnityEngine.Color.clear;
                else if (Color.Length == 7 && Color[0] == '#')
                {
                        // Only the exact form "#RRGGBB" is read. Example: "#FF8000" splits into
                        // "FF", "80" and "00", giving (255, 128, 0) with alpha 255. Shorter forms
                        // such as "#FFF" and colour names return clear.
                        string R1 = (Color.Substring(1, 2));
                        string G1 = (Color.Substring(1 + 2, 2));
                        string B1 = (Color.Substring(1 + 2 + 2, 2));
                        try
                        {
                            // Convert.ToByte with base 16 throws FormatException on characters
                            // that are not hex digits, such as in "#GG0000". The catch passes the
                            // message to TError.Log and returns clear.
                            byte HexaR1 = Convert.ToByte(R1, 16);
                            byte HexaG1 = Convert.ToByte(G1, 16);
                            byte HexaB1 = Convert.ToByte(B1, 16);
                            ResultColor = new Color32(HexaR1, HexaG1, HexaB1,255);
                        }
                        catch (FormatException error)
                        {
                            TError.Log(String.Format(" Color Error : \r\n{0}", error.Message));
                            return UnityEngine.Color.clear;
                        }
      
                }
                else return UnityEngine.Color.clear ;


		    return ResultColor;
        }


        /// <summary>
        ///  문자열을 색으로 변경하는 함수, 출력되는 텍스트의 톤값 속성을 변경한다
        /// </summary>
        /// <param name="BaseColor"></param>
        /// <param name="Halftone"></param>
        /// <param name="ColorWithTone"></param>
        public static void GetColorWithTone(string BaseColor,string Halftone,out Color ColorWithTone)
        {
           // The colour comes from GetColor. When it is clear, the tone is forced to "1%", so an
           // unreadable colour ends up as black with alpha 0.01.
           ColorWithTone=Color.clear;
            ColorWithTone= GetColor (BaseColor);
            if(ColorWithTone==Color.clear) Halftone = "1%";
            // "transparent" skips the alpha step entirely and keeps alpha 0.
            if (BaseColor != "transparent")
            {
                int SplitIndex = -1;
                // A percentage sets the alpha: "50%" gives 0.5, and a bare "%" is read as 100 and
                // gives 1. An unparsable number makes TryParse output 0, which gives alpha 0. A
                // tone without '%' always gives full alpha, so "50" gives 1.
                if ((SplitIndex = Halftone.IndexOf('%')) != -1)
                {

                    float Number = 1f;
                    Halftone = Halftone.Substring(0, SplitIndex);
                    if (string.IsNullOrEmpty(Halftone))Halftone = "100";
                    float.TryParse(Halftone, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Number);
                    ColorWithTone.a = 1.0f * Number / 100;

                }
                else ColorWithTone.a = 1.0f;
                
            }

        }


         /// <summary>
        /// 객체의 컨테이너의 좌표를 반환함
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="BaseX"></param>
        /// <param name="BaseY"></param>
        /// <param name="BaseWidth"></param>
        /// <param name="BaseHeight"></param>
        /// <param name="ResultX"></param>
        /// <param name="ResultY"></param>
        public static void GetXYPositionOnParent(string X, string Y, float BaseX, float BaseY, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY)
	    {
		    ResultX = 0.0f;
		    ResultY = 0.0f;
		    float TempResult;
		    // Positions are measured from the centre of the parent box. Example: BaseX 100 and
		    // BaseWidth 400 put the centre at 300.
		    float BaseXCenter = BaseX + BaseWidth / 2.0f;
		    float BaseYCenter = BaseY + BaseHeight / 2.0f;
		    // A percentage is taken of the parent width and added to the centre. Example: "25%"
		    // gives 300 + 100 = 400.
		    if (X.IndexOf('%') != -1 && float.TryParse(X.Substring(0, X.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
		    {
			    if (TempResult == 0.0f)
				    ResultX = BaseXCenter;
			    else
			    {
				    TempResult = Mathf.Abs(TempResult);
				    ResultX = (BaseWidth * TempResult / 100);


				    // The sign comes from a '-' anywhere in the string, while the size of the
				    // offset comes from the absolute value. So "-25%" gives 300 - 100 = 200.
				    if (X.IndexOf('-') == -1)
					    ResultX = BaseXCenter + ResultX;
				    else
					    ResultX = BaseXCenter - ResultX;
			    }

		    }
		    else
			    if (float.TryParse(X, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
		    {
			    if (TempResult == 0.0f)
				    ResultX = BaseXCenter;
			    else
			    {
				    TempResult = Mathf.Abs(TempResult);
				    ResultX = (BaseWidth * TempResult / 100);
				    if (X.IndexOf('-') == -1)
					    ResultX = BaseXCenter + ResultX;
				    else
					    ResultX = BaseXCenter - ResultX;
			    }

		    }
		    else
			    ResultX = BaseXCenter;
		    // Y follows the same rules as X, using the parent's height and vertical centre.
		    if (Y.IndexOf('%') != -1 && float.TryParse(Y.Substring(0, Y.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
		    {
			    if (TempResult == 0.0f)
			    {
				    ResultY = BaseYCenter;
				    // Both coordinates are set by this point, so returning early skips nothing.
				    return;
			    }
			    TempResult = Mathf.Abs(TempResult);
			    ResultY = (BaseHeight * TempResult / 100);
			    if (Y.IndexOf('-') == -1)
				    ResultY = BaseYCenter + ResultY;
			    else
				    ResultY = BaseYCenter - ResultY;
		    }
		    else
			    if (float.TryParse(Y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
		    {
			    if (TempResult == 0.0f)
			    {
				    ResultY = BaseYCenter;
				    return;
			    }

			    TempResult = Mathf.Abs(TempResult);
			    ResultY = (BaseHeight * TempResult / 100);
			    if (Y.IndexOf('-') == -1)
				    ResultY = BaseYCenter + ResultY;
			    else
				    ResultY = BaseYCenter - ResultY;
		    }
		    else
			    ResultY = BaseYCenter;

	    }

        /// <summary>
        /// 객체의 컨테이너가 없는 좌표를 반환함
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="BaseWidth"></param>
        /// <param name="BaseHeight"></param>
        /// <param name="ResultX"></param>
        /// <param name="ResultY"></param>
        public static void GetXYPosition(string X, string Y, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY)
        {
            ResultX = 0.0f;
            ResultY = 0.0f;
            float TempResult;
            // Without a parent, the centre is half the base size measured from zero.
            float BaseXCenter = BaseWidth / 2.0f;
            float BaseYCenter = BaseHeight / 2.0f;
            if (X.IndexOf('%') != -1 && float.TryParse(X.Substring(0, X.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
            {
                if (TempResult == 0.0f)
                    ResultX = BaseWidth / 2.0f;
                else
                {
                    TempResult = Mathf.Abs(TempResult);
                    // Dividing the half-width by 50 is the same as taking a percentage of the full
                    // width. Example: BaseWidth 800 with "25%" gives 400 * 25 / 50 = 200, so the
                    // result is 400 + 200 = 600.
                    ResultX = BaseXCenter * TempResult / 50;
             

                    if (X.IndexOf('-') == -1)
                        ResultX = BaseXCenter + ResultX;
                    else
                        ResultX = BaseXCenter - ResultX;
                }

            }
            else
                if (float.TryParse(X, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
            {
                if (TempResult == 0.0f)
                    ResultX = BaseWidth / 2.0f;
                else
                {
                    TempResult = Mathf.Abs(TempResult);
                    ResultX = BaseXCenter * TempResult / 50;
                    if (X.IndexOf('-') == -1)
                        ResultX = BaseXCenter + ResultX;
                    else
                        ResultX = BaseXCenter - ResultX;
                }

            }
            else
                ResultX = BaseXCenter;
            // Y is handled like X, using the base height. An unreadable value falls back to the
            // vertical centre.
            if (Y.IndexOf('%') != -1 && float.TryParse(Y.Substring(0, Y.IndexOf('%')), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
            {
                if (TempResult == 0.0f)
                {
                    ResultY = BaseHeight / 2.0f;
                    return;
                }
                TempResult = Mathf.Abs(TempResult);
                ResultY = BaseYCenter * TempResult / 50;
                if (Y.IndexOf('-') == -1)
                    ResultY = BaseYCenter + ResultY;
                else
                    ResultY = BaseYCenter - ResultY;
            }
            else
                if (float.TryParse(Y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out TempResult))
            {
                if (TempResult == 0.0f)
                {
                    ResultY = BaseHeight / 2f;
                    return;
                }

                TempResult = Mathf.Abs(TempResult);
                ResultY = BaseYCenter * TempResult / 50.0f;
                if (Y.IndexOf('-') == -1)
                    ResultY = BaseYCenter + ResultY;
                else
                    ResultY = BaseYCenter - ResultY;
            }
            else
                ResultY = BaseYCenter;

        }


        /// <summary>
        /// 문자열을 색 객체로 반환함
        /// </summary>
        /// <param name="ColorCode"></param>
        /// <param name="ResultColor"></param>
        public static void GetColor(string ColorCode, out Color ResultColor)
        {
            
            // Starts as fully transparent black, which is also the result for "transparent", for
            // any other format and for a hex parse failure. Unlike the one-argument GetColor, this
            // version never returns Color.clear explicitly.
            ResultColor = new Color32(0, 0, 0, 0);

            if (ColorCode == "transparent")  { return; }
            if (ColorCode.Length == 7 && ColorCode[0] == '#')
            {
                string R1 = (ColorCode.Substring(1, 2));
                string G1 = (ColorCode.Substring(1 + 2, 2));
                string B1 = (ColorCode.Substring(1 + 2 + 2, 2));
                try
                {
                    // Example: "#00FF7F" gives (0, 255, 127) with alpha 255. Non-hex digits throw
                    // FormatException, which is caught and passed to TError.Log.
                    byte HexaR1 = Convert.ToByte(R1, 16);
                    byte HexaG1 = Convert.ToByte(G1, 16);
                    byte HexaB1 = Convert.ToByte(B1, 16);
                    ResultColor = new Color32(HexaR1, HexaG1, HexaB1,255);
                }
                catch (FormatException error)
                {
                    TError.Log(String.Format(" Color Error : \r\n{0}", error.Message));
                   
                }

            }
      
            

        }


        /// <summary>
        /// By default the box is centred on X, Y, so half the width and height are subtracted.
        /// Example: X 100 and Width 40 give 80. "right" subtracts another half width, giving 60 = X
        /// - Width, and "left" adds it back, giving 100 = X. "top" and "bottom" work the same way
        /// on Y.
        /// </summary>
        public  static  void GetRefmode(float X,float Y,float Width,float Height,string Refmode,out float ResultX,out float ResultY)
	    {
		    ResultX = X;
		    ResultY = Y;
            ResultX = ResultX - Width / 2f;
            ResultY = ResultY - Height / 2.0f;

            // Each mode is checked separately, and only one can match a given string. An unknown
            // mode keeps the centred result.
            if(Refmode== "right") ResultX = ResultX - Width /2.0f ;
             
             if(Refmode== "left") ResultX = ResultX + Width/2.0f;
            
             if(Refmode== "top") ResultY =   ResultY- Height / 2.0f ;
            
             if(Refmode== "bottom")  ResultY =ResultY  + Height / 2.0f ;
            
             if(Refmode== "topleft") { ResultY = ResultY- Height / 2.0f ;ResultX = ResultX + Width/2.0f ; }
             
             if(Refmode== "topright") { ResultY = ResultY- Height / 2.0f ; ResultX = ResultX - Width /2.0f ;}
            
             if(Refmode== "bottomleft") { ResultY =ResultY  + Height / 2.0f; ResultX = ResultX + Width/2.0f; }
            
             if(Refmode== "bottomright") { ResultY = ResultY + Height / 2.0f;  ResultX = ResultX - Width /2.0f;  }

          

	    }


        /// <summary>
        /// 영역 속성을 계산하기 위한 함수
        /// </summary>
        /// <param name="Aspect"></param>
        /// <param name="ImageAreaWidth"></param>
        /// <param name="ImageAreaHeight"></param>
        /// <param name="ActualTexture"></param>
        /// <param name="ResultWidth"></param>
        /// <param name="ResultHeight"></param>
	    public static void GetAspect(string Aspect,float ImageAreaWidth,float ImageAreaHeight,Texture ActualTexture,out float  ResultWidth ,out float  ResultHeight)
	     {
		     
              // The image area size is the default result. It is also what comes back for a null
              // texture and for "free".
              ResultWidth=ImageAreaWidth;
              ResultHeight=ImageAreaHeight;

            

		    if (ActualTexture == null) return;
		    if (Aspect == "free")
		    {
			    ResultWidth = ImageAreaWidth;
			    ResultHeight = ImageAreaHeight;
		    }
		    // "fit" scales the texture to the largest size that keeps its width-to-height ratio
		    // inside the area. Example: a 400x200 area (ratio 2) with a 100x100 texture (ratio 1)
		    // gives 200x200, while a 400x100 texture (ratio 4) gives 400x100.
		    if (Aspect == "fit")
		    {
			    float RateImageSizeToAreaSize = ImageAreaWidth / ImageAreaHeight;
			    float RateActualSizeToTextureSize = (float)ActualTexture.width / (float)ActualTexture.height;
			    if (RateActualSizeToTextureSize <= RateImageSizeToAreaSize)
			    {
				    ResultHeight = ImageAreaHeight;
				    ResultWidth = ImageAreaHeight * RateActualSizeToTextureSize;
			    }
			    else
			    {
				    ResultWidth = ImageAreaWidth;
				    ResultHeight = ResultWidth / RateActualSizeToTextureSize;
			    }

		    }
	     }
        /// <summary>
        /// 영역 정렬(Align) 계산
        /// </summary>
        /// <param name="Align"></param>
        /// <param name="PlaneX"></param>
        /// <param name="PlaneY"></param>
        /// <param name="PlaneWidth"></param>
        /// <param name="PlaneHeight"></param>
        /// <param name="ParentWidth"></param>
        /// <param name="ParentHeight"></param>
        /// <param name="ParentX"></param>
        /// <param name="ParentY"></param>
        /// <param name="ResultX"></param>
        /// <param name="ResultY"></param>
	    public static void GetImageAlignOnParent(string Align,float PlaneX,float PlaneY,float PlaneWidth,float PlaneHeight,float ParentWidth,float ParentHeight,float ParentX,float ParentY,out float ResultX,out float ResultY){	    
            
            // The plane keeps its own position unless one of the eight keywords matches. Side
            // keywords move only one axis, for example "right" leaves Y unchanged.
            ResultX=PlaneX;
            ResultY=PlaneY;
			// Edges are measured inside the parent box. Example: ParentX 100, ParentWidth 500 and
			// PlaneWidth 50 give a right-aligned X of 100 + 500 - 50 = 550.
			if(Align=="right")
			ResultX = ParentX + ParentWidth - PlaneWidth;
			if(Align=="left")
			ResultX = ParentX;
			// Top is the parent's Y plus its height minus the plane's height, so larger Y values
			// lie higher.
			if(Align=="top")
			ResultY = ParentY + ParentHeight - PlaneHeight;
			if(Align=="topright")
			{ResultY = ParentY + ParentHeight - PlaneHeight;ResultX = ParentX + ParentWidth - PlaneWidth;}
			if(Align=="topleft")
			{ ResultY = ParentY + ParentHeight - PlaneHeight; ResultX = ParentX;}
			if(Align=="bottom")
			ResultY = ParentY;
			if(Align=="bottomright")
			{ResultY = ParentY;ResultX = ParentX + ParentWidth - PlaneWidth;}
			if(Align=="bottomleft")
			{ResultY = ParentY;ResultX = ParentX;}
			
	}


        /// <summary>
        /// 영역 정렬 계산 , 컨테이너가 없는 환경
        /// </summary>
        /// <param name="Align"></param>
        /// <param name="PlaneX"></param>
        /// <param name="PlaneY"></param>
        /// <param name="PlaneWidth"></param>
        /// <param name="PlaneHeight"></param>
        /// <param name="BaseWidth"></param>
        /// <param name="BaseHeight"></param>
        /// <param name="ResultX"></param>
        /// <param name="ResultY"></param>
        public static void GetImageAlign(string Align, float PlaneX, float PlaneY, float PlaneWidth, float PlaneHeight, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY)
        {

            // Same keywords as GetImageAlignOnParent, with a base box whose lower-left corner is
            // at zero. Example: BaseWidth 800 and PlaneWidth 100 give a right-aligned X of 700.
            ResultX = PlaneX;
            ResultY = PlaneY;
            if (Align == "right")
                ResultX = BaseWidth - PlaneWidth;
            if (Align == "left")
                ResultX = 0;
            if (Align == "top")
                ResultY = BaseHeight - PlaneHeight;
            if (Align == "topright")
            { ResultY = BaseHeight - PlaneHeight; ResultX = BaseWidth - PlaneWidth; }
            if (Align == "topleft")
            { ResultY = BaseHeight - PlaneHeight; ResultX = 0; }
            if (Align == "bottom")
                ResultY = 0;
            if (Align == "bottomright")
            { ResultY = 0; ResultX = BaseWidth - PlaneWidth; }
            if (Align == "bottomleft")
            { ResultY = 0; ResultX = 0; }

        }


        /// <summary>
        /// 정렬속성을 계산하기 위한 함수
        /// </summary>
        /// <param name="Align"></param>
        /// <param name="BaseX"></param>
        /// <param name="BaseY"></param>
        /// <param name="BaseWidth"></param>
        /// <param name="BaseHeight"></param>
        /// <param name="ResultX"></param>
        /// <param name="ResultY"></param>
        /// <param name="textAnchor"></param>
        public static void GetAlign(string Align, float BaseX, float BaseY, float BaseWidth, float BaseHeight, out float ResultX, out float ResultY, out TextAnchor textAnchor)
        {
            ResultX = 0;
            ResultY = 0;
            textAnchor = TextAnchor.MiddleCenter;
            // The default point is the box centre with a MiddleCenter anchor. Example: a box at
            // (10, 20) sized 100x50 gives (60, 45).
            ResultX = BaseX + BaseWidth / 2.0f;
            ResultY = BaseY + BaseHeight / 2.0f;

            // Each keyword moves the point to that edge or corner and picks the anchor on the same
            // side. That keeps the text inside the box: "right" puts X at 110 with MiddleRight, so
            // the text ends at the edge.
            if (Align == "right")
            {
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.MiddleRight;
            }
            if (Align == "left")
            {
                ResultX = BaseX;
                textAnchor = TextAnchor.MiddleLeft;
            }
            // "top" uses BaseY + BaseHeight with an upper anchor, so Y grows upward here, matching
            // the image-align methods.
            if (Align == "top")
            {
                ResultY = BaseY + BaseHeight;
                textAnchor = TextAnchor.UpperCenter;
            }
            if (Align == "topright")
            {
                ResultY = BaseY + BaseHeight;
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.UpperRight;

            }
            if (Align == "topleft")

            {
                ResultY = BaseY + BaseHeight;
                ResultX = BaseX;
                textAnchor = TextAnchor.UpperLeft;
            }
            if (Align == "bottom")
            {

                ResultY = BaseY;
                textAnchor = TextAnchor.LowerCenter;
            }
            if (Align == "bottomright")
            {


                ResultY = BaseY;
                ResultX = BaseX + BaseWidth;
                textAnchor = TextAnchor.LowerRight;
            }
            if (Align == "bottomleft")
            {

                ResultY = BaseY;
                ResultX = BaseX;
                textAnchor = TextAnchor.LowerLeft;
            }
        }
    }


}
