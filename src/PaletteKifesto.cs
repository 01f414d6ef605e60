/*
 * Draws a color palette with IMGUI at a screen position set by the alignment settings, and lets a
 * click pick a color. A click is tested against the mask's alpha, and the selection is the first
 * entry whose texture covers the point. Update realigns on resolution change and applies the alpha
 * from LogicKifesto. Show and Hide only raise flags; OnCameraFadingIn applies them. GetColor hands
 * out the chosen color only while the mouse is outside the palette.
 */
using UnityEngine;

[System.Serializable]
public class PaletteKifesto : MonoBehaviour {

	[HideInInspector]
    public string additionalProperties;

	public Vector2 padding                   = Vector2.zero;
	public float sizeMultiplier              = 1;

	public Texture2D texture;
	public Texture2D mask;

	public ColorSelection[] colorSelections  = new ColorSelection[0];
    private Color color                      = Color.white;
	public HorzAlign horzAlign;
	public vertAlign vertAlign;

	public bool showing;
	public bool hiding;

	private LogicKifesto logic;

	private Vector2 position                 = Vector2.zero;
	/// <summary>
	/// Kept from Awake so that OnSkinChanged scales from the inspector value instead of compounding
	/// on each change.
	/// </summary>
	private float originalSizeMultiplier     = 1;
	private Texture2D selectionTexture;
	private float lastScreenWidth;
	private float lastScreenHeight;
	/// <summary>
	/// Transparent black serves as the "no color chosen" value throughout.
	/// </summary>
	private Color COLOR_NULL                 = new Color(0,0,0,0);

	private ColorSelection selection;
	private Color tempColor;

	private KifestoMainPaletteCanvasHandler kifestoMainPaletteCanvasHandler;
	private Color tmpClr;

	public virtual void Awake() {
		originalSizeMultiplier = sizeMultiplier;
		logic = GameObject.FindObjectOfType<LogicKifesto>();
	}

	public virtual void Start () {
		Align();
	}

	public virtual void SetKifestoMainPaletteCanvasHandler( KifestoMainPaletteCanvasHandler _kifestoMainPaletteCanvasHandler) {
		kifestoMainPaletteCanvasHandler = _kifestoMainPaletteCanvasHandler;
	}

	/// <summary>
	/// Positions are in screen pixels, and padding scales with the skin size. With Screen.width
	/// 1920, size.x 300, padding.x 10 and skin size 1, Right gives 1920-300-10 = 1610. Center gives
	/// 960-150 = 810.
	/// </summary>
	private void Align() {

		if ( texture && mask ) {

			Vector2 size = GetSize();

			if ( horzAlign == HorzAlign.Left ) {
				position.x = padding.x * kGlobals.skinSize;
			} else if ( horzAlign == HorzAlign.Center ) {
				position.x = Mathf.Round(Screen.width / 2 - size.x / 2);
			} else if ( horzAlign == HorzAlign.Right ) {
				position.x = Screen.width - size.x - padding.x * kGlobals.skinSize;
			}

			if ( vertAlign == vertAlign.Top ) {
				position.y = padding.y * kGlobals.skinSize;	
			} else if ( vertAlign == vertAlign.Center ) {
				position.y = Mathf.Round(Screen.height / 2 - size.y / 2);
			} else if ( vertAlign == vertAlign.Bottom ) {
				position.y = Screen.height - size.y - padding.y * kGlobals.skinSize;
			}

		}

	}


	public virtual void SetColor( Color _color ) {

		this.color = _color;

		// Only clearing to COLOR_NULL is passed on to the canvas handler; choosing a real color is
		// not.
		if ( _color == COLOR_NULL && kifestoMainPaletteCanvasHandler ) {
			kifestoMainPaletteCanvasHandler.ResetColor();		
		}

	}

	public virtual void ResetColor() {
		SetColor( COLOR_NULL );
		selectionTexture = null;
	}

	public virtual Color GetColor() {

		Color color = new Color();

		Vector2 size = GetSize();
		// The rect matches the one OnGUI draws. It returns transparent while the pointer is over
		// the palette, so a press on the palette does not yield the color.
		Rect rect = new Rect( position.x, position.y - ( Screen.height - kScreen.rect.bottom ), size.x, size.y );

		if ( !rect.Contains( kUtils.ReverseY(Input.mousePosition) ) ) {
			color = this.color;		
		}

		return color;

	}

	public virtual Vector2 GetPosition() {
		return position;
	}

	public virtual Vector2 GetSize() {
		return new Vector2( this.texture.width * sizeMultiplier, this.texture.height * sizeMultiplier );
	}

	public virtual void Show() {

		// Show only records a pending state while the component is disabled. OnCameraFadingIn does
		// the actual enabling later.
		if ( !enabled ) {
			this.enabled 	= false;
			this.showing 	= true;
			this.hiding 	= false;
		}

	}

	public virtual void Hide() {

		if ( enabled ) {
			this.enabled 	= true;
			this.hiding 	= true;
			this.showing 	= false;
		}

	}

	public virtual void OnCameraFadingIn( object[] _params ) {

		if ( showing ) {
			this.enabled = true;
		}

		// Hiding is checked second, so if both flags were set the component ends disabled. Both
		// flags are then cleared.
		if ( hiding ) {
			this.enabled = false;
		}

		showing = false;
		hiding = false;

	}

	private Color GetPixelColorFromMask( Vector2 clickPos, Rect textureRect ) {
		return GetPixelColorFromMask( clickPos, textureRect, this.mask );
	}

	private Color GetPixelColorFromMask( Vector2 clickPos, Rect textureRect, Texture2D _mask ) {

		Color color = new Color(0,0,0,0);

		if ( _mask ) {
			clickPos.x 		= clickPos.x - textureRect.x;
			clickPos.y 		= clickPos.y - textureRect.y;

			// Screen coordinates become mask pixels by subtracting the rect origin and dividing by
			// sizeMultiplier; y is flipped against the mask height. With rect.x 100, a click at x
			// 160 and a multiplier of 2, this samples column 30.
			Color c = _mask.GetPixel( Mathf.FloorToInt(clickPos.x / sizeMultiplier), Mathf.FloorToInt(_mask.height - (clickPos.y / sizeMultiplier) ));
			// Only fully opaque pixels count; anything partly transparent reads as COLOR_NULL.
			if ( c.a == 1 ) {
				color = c;
			}

		}

		return color;
	}

	private ColorSelection GetSelectionByPosition( Vector2 mousePosition, Rect rect ) {

		ColorSelection _selection = null;

		// The array order sets priority: the first entry whose texture is opaque at the point
		// wins.
		for ( int i = 0; i < colorSelections.Length; i++ ) {

			if( GetPixelColorFromMask( mousePosition, rect, colorSelections[i].texture ).a > 0 ) {
				_selection = colorSelections[i];
				break;
			}

		}

		return _selection;

	}

	private Texture2D GetSelectionTextureByColor( Color _color ) {

		Texture2D texture = null;

		for ( int i = 0; i < colorSelections.Length; i++ ) {

			// The color must match exactly, and the first match wins.
			if ( colorSelections[i].color == _color ) {
				texture = colorSelections[i].texture;
				break;
			}

		}

		return texture;

	}

	public virtual void Update() {

		// The stored sizes start at 0, so this also aligns on the first Update.
		if ( lastScreenWidth != Screen.width || lastScreenHeight != Screen.height ) {
			lastScreenWidth 	= Screen.width;
			lastScreenHeight 	= Screen.height;
			Align();
		}

		if ( logic ) {
			tmpClr = GUI.color;
			tmpClr.a = logic.guiAlpha;
			GUI.color = tmpClr;

			if ( kifestoMainPaletteCanvasHandler ) {
				kifestoMainPaletteCanvasHandler.SetAlpha( logic.guiAlpha );
			}

		}

	}

	public virtual void OnGUI () {

		if ( k.service.UsingOnGUI() && this.texture && this.mask ) {

			Vector2 size = GetSize();
			Rect rect = new Rect( position.x, position.y - ( Screen.height - kScreen.rect.bottom ), size.x, size.y );
			
			GUI.DrawTexture( rect, this.texture );

			if ( selectionTexture ) {
				GUI.DrawTexture( rect, selectionTexture );			
			}

			if ( Event.current.type == EventType.MouseDown && rect.Contains( Event.current.mousePosition ) ) {

				// A press on an opaque mask pixel picks a selection and its overlay. A press on a
				// transparent area clears both. Use() consumes the event so other GUI code does
				// not handle the same click.
				if ( GetPixelColorFromMask( Event.current.mousePosition, rect ) != COLOR_NULL ) {
				    
				    selection 	= GetSelectionByPosition( Event.current.mousePosition, rect);

					if ( selection != null ) {
						selectionTexture 	= selection.texture;
						SetColor( selection.color );
					}

				} else {
					SetColor( COLOR_NULL );
					selectionTexture = null;

				}

				Event.current.Use();

			}
		}
	}

	public virtual void OnSkinChanged() {
		// Scaling always starts from the original multiplier, so repeated skin changes stay
		// consistent.
		sizeMultiplier = originalSizeMultiplier * kGlobals.skinSize;
		Align();
	}

}
