/*
 * Draws a whole HUD through one generated mesh whose 19 submeshes each use the material of the
 * same index. Vertices and UVs come from one shared pool of quads. ReserveCharacters and
 * ReserveImage hand out runs of quads from that pool, wire them into a submesh's triangles and
 * return the first quad index as a handle. The Build and Clear methods rewrite the handle's
 * vertices and UVs in local pixel units. StepUpdate animates the record icon and scanner fade,
 * then uploads vertices and UVs to the mesh, while LateUpdate keeps the mesh one unit in front of
 * the main camera at one unit per pixel.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
public class FastHud : MonoBehaviour {
	/// <summary>
	/// Awake sets this to the first instance.
	/// </summary>
	public static   FastHud @_;
	
	/// <summary>
	/// Must equal the length of subMeshCapacity and the number of materials on the renderer, since
	/// submesh i is drawn with materials[i].
	/// </summary>
	private const   int     SUBMESHES_COUNT         = 19;
	
	/// <summary>
	/// Submesh slot indices; each also indexes the renderer material used by SetColour, SetAlpha
	/// and SetTexture.
	/// </summary>
	private const   int     SCANNER_SLOT_BG         = 14;
	private const   int     SCANNER_SLOT_FIELD_LINES= 9;
	private const   int     SCANNER_SLOT_DOTS       = 10;
	private const   int     RECORD_ICON_SLOT        = 11;
	private const   int     FPS_DISPLAY             = 13;
	
	public          Font    font;
	public          Font    localisedFont;

	public          Mesh    mesh;	// I am reluctant to use 'sharedMesh' as all kinds of weird stuff can happen when an object
									// is being instantiated and has a sharedMesh already set.
	
	public  Vector3 offscreen   = new Vector3(-10000f, -10000f, 0f);    // vert position can be set to this to get it to fit into
                                                                        // the bucket but not get drawn, don't try to calculate
                                                                        // the size of a string draw in this way 
	
	[Space(5f)]
	public  Color   scannerBGColor              = Color.green;
	[Range(0f,1f)]
	public  float   scannerBGDefaultAlpha       = 0.55f;
	[Range(0f,1f)]
	public  float   scannerBGMaxAlpha           = 0.85f;
	[Range(0f,0.5f)]
	public  float   scannerFadeDuration         = 0.2f;
	
	[Space(10f)]
	public  Vector2 recordIconPosition;
	public  float   recordIconSize              = 0f;
	
	[Space(10f)]
	public  bool    scannerHidden               = false; 
	
	[Space(5f)]
	public  Vector2 scannerPosition;
	public  float   scannerSize                 = 0f;
	
	[Space(10f)]
	public  float   scannerDotSize              = 0f;
	/// <summary>
	/// Start fills this with 25 handles in slot SCANNER_SLOT_DOTS, whose capacity of 30 leaves room
	/// for 31 quads.
	/// </summary>
	public  int[]   scannerDotHandles           = new int[25];

	/// <summary>
	/// Derived from recordIconStartTime, so -1 means hidden and any game time of zero or more means
	/// showing.
	/// </summary>
	private bool    showingRecordIcon           { get { return recordIconStartTime >= 0f; } }
	
	
	private MeshRenderer    meshRenderer;
	private Vector3[]       vertices;                           // positions of the character buckets
	
	public  int[][]         triangles;  // integer index reference to the other three vertices of the rectangular character bucket
	
	[Space(10f)]
	public  bool[]          dirty = new bool[SUBMESHES_COUNT];              // sections that require rebuilding
    /// <summary>
    /// Per-slot quad limits. Each triangles[slot] array is sized for capacity + 1 quads, so a slot
    /// with capacity 30 holds 31 quads before its array write throws IndexOutOfRangeException.
    /// </summary>
    private  int[]           subMeshCapacity = new int[] {
        32,  32,  16,   1,  1,  1,  1,  1,  64, 1,  30,  1,  1024,  32,  1,  64,  32,  64,  64
    },                      subMeshSize     = new int[SUBMESHES_COUNT];
	
	private Vector2[]       uvs;            // uv position of character in ASCII texture map
	/// <summary>
	/// Index of the next free quad in the shared pool; each quad owns vertices index*4 to
	/// index*4+3.
	/// </summary>
	private int             reservedCharacters  = 0;
	
	/// <summary>
	/// Assigned once from a Vector2 in Start, so z is zero; later resolution changes are not picked
	/// up.
	/// </summary>
	private Vector3         screenPixels;

	/// <summary>
	/// Scanner width over height, so the scanner is drawn taller than wide.
	/// </summary>
	private float           scannerAR           = 19f / 29f;
	private int             scannerBackground   = -1;
	private int             scannerFieldLines   = -1;
	// NB this is only for the Scanner Background
	private float           scannerTargetAlpha  = -1f;
	/// <summary>
	/// A value of -1 means no fade is running.
	/// </summary>
	private float           scannerFadeElapsed  = -1f;
	
	/// <summary>
	/// Width over height of the record icon, so its height is 0.375 of its width.
	/// </summary>
	private float           recordIconAR        = 4f / 1.5f;
	private int             recordIcon          = -1;
	private float           recordIconStartTime = -1f;

	/// <summary>
	/// Sizes the vertex and UV arrays to 2001 quads; no reservation checks against it.
	/// </summary>
	private static int      maxCharacters       = 2000;


	////////////////////////////
	private struct TextInfo {
		public  int     length;
		public  int     slot;
	}

	/// <summary>
	/// Keyed by handle. It records how many quads the handle owns and which slot they sit in; Build
	/// and Clear methods throw KeyNotFoundException for any index that is not a handle.
	/// </summary>
	private Dictionary<int, TextInfo> info = new Dictionary<int, TextInfo>();

	/// <summary>
	/// Destroys a second instance's object and throws, so only the first instance stays assigned.
	/// </summary>
	private void Awake () {
		if (_ != null) {
			Destroy(gameObject);
			throw new System.Exception("Only one allowed");
		}
		
		_ = this;
	}

	/// <summary>
	/// Order matters: MakeMeshFramework must allocate the arrays before any reservation, and the
	/// mesh must exist before triangles are submitted.
	/// </summary>
	protected void Start () {
		screenPixels        = new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight);
		meshRenderer        = GetComponent<MeshRenderer>();
		MakeMeshFramework();

		// First reservation, so the FPS text gets handle 0 and quads 0 to 31.
		fpsDisplayHandle = ReserveCharacters(32, FPS_DISPLAY);
		
		mesh            = new Mesh();
		mesh.name       = "HUD-GeneratedMesh";
		GetComponent<MeshFilter>().mesh = mesh;
		
		mesh.subMeshCount = SUBMESHES_COUNT;
		
		mesh.vertices = vertices;
		
		for (int i = 0; i < SUBMESHES_COUNT; i++) {
			mesh.SetTriangles(triangles[i], i);
		}
		mesh.uv = uvs;
		
		// Preloaded sections. This way I set them up here once and don't need to worry about it later 
		scannerBackground   = ReserveImage(SCANNER_SLOT_BG);
		// SetColour comes first because SetAlpha reads the material colour back and changes only
		// its alpha.
		SetColour(scannerBGColor, SCANNER_SLOT_BG);
		SetAlpha(0.65f, SCANNER_SLOT_BG);
		scannerFieldLines   = ReserveImage(SCANNER_SLOT_FIELD_LINES);

		// Reads scannerHidden, so a ShowScanner(false) made before Start is honoured.
		if (!scannerHidden) DrawScanner();

		for (int i = 0; i < scannerDotHandles.Length; i++) scannerDotHandles[i] = ReserveImage(SCANNER_SLOT_DOTS);
		
		recordIcon  = ReserveImage(RECORD_ICON_SLOT);
		
		// Triangles are resubmitted here because the reservations above came after the first
		// submission; StepUpdate uploads only vertices and UVs.
		for (int i = 0; i < SUBMESHES_COUNT; i++) {
			mesh.SetTriangles(triangles[i], i);
		}
	}

	private void MakeMeshFramework () {
		// One extra quad beyond maxCharacters; the layout loop below leaves it at the origin.
		vertices = new Vector3[(maxCharacters + 1) * 4];
		
		//char width = some fraction of 960 (full virtual screen width)
		
		triangles = new int[SUBMESHES_COUNT][];
		for (int i = 0; i < SUBMESHES_COUNT; i++) {
			triangles[i] = new int[(subMeshCapacity[i] + 1) * 6];
		}
		
		uvs = new Vector2[(maxCharacters + 1) * 4];
		
		int     gridCorner      = -960 / 2,
		        gridMaxHeight   = -136,
		        gridVertOffset  = 16,
		        gridScaling     = 24;
		
		// Lays quads out as 16 by 16 pixel cells on a 24 pixel grid, 16 per row from x = -480. For
		// example, quad 17 is column 1, row 1, with its top-left at (-456, -96).
		for (int i = 0; i < maxCharacters; i++) {		// nothing to do with the uvs 
			
			// Corner order is top-left, top-right, bottom-right, bottom-left, which the triangle
			// pairs (0,1,2) and (0,2,3) rely on.
			vertices[i * 4] = new Vector3(    
				gridCorner + (i % 16) * gridScaling,    
				gridMaxHeight + gridVertOffset + (i / 16) * gridScaling,
				0f
			);
			vertices[i * 4 + 1] = new Vector3(    
				gridCorner + (i % 16) * gridScaling + gridVertOffset,    
				gridMaxHeight + gridVertOffset + (i / 16) * gridScaling,
				0f
			);
			vertices[i * 4 + 2] = new Vector3(    
				gridCorner + (i % 16) * gridScaling + gridVertOffset,    
				gridMaxHeight + (i / 16) * gridScaling,
				0f
			);
			vertices[i * 4 + 3] = new Vector3(    
				gridCorner + (i % 16) * gridScaling,    
				gridMaxHeight + (i / 16) * gridScaling,
				0f
			);
		}
		
		for (int i = 0; i < dirty.Length; i++) {
			dirty[i] = false;
		}
	}

	public int ReserveCharacters (int n, int slot) {		// reserve n square character sized regions in this slot (submesh)
		int     prevReserved    = reservedCharacters;       // store old value to enable correct triangle vertex referencing
		reservedCharacters     += n;
		
		int     previous        = subMeshSize[slot];
		subMeshSize[slot]      += n;
		
		// i walks the slot's triangle entries while j walks the new quads. For example, with 5
		// quads already reserved and an empty slot, reserving 3 writes entries 0 to 17 pointing at
		// vertices 20 to 31 and returns 5.
		for (int i = previous, j = 0; i < n + previous; i++, j++) {
			triangles[slot][i * 6 + 0] = (prevReserved + j) * 4 + 0;
			triangles[slot][i * 6 + 1] = (prevReserved + j) * 4 + 1;
			triangles[slot][i * 6 + 2] = (prevReserved + j) * 4 + 2;
			             
			triangles[slot][i * 6 + 3] = (prevReserved + j) * 4 + 0;
			triangles[slot][i * 6 + 4] = (prevReserved + j) * 4 + 2;
			triangles[slot][i * 6 + 5] = (prevReserved + j) * 4 + 3;
		}
        // Nothing stops a reservation from running past quad 2000; such quads point beyond the
        // vertex array.
        info[prevReserved] = new TextInfo() { length = n, slot = slot };
		return prevReserved;
	}
	
	/// <summary>
	/// Same as ReserveCharacters with n = 1.
	/// </summary>
	public  int ReserveImage (int slot) {
		int prevReserved = reservedCharacters;
		reservedCharacters++;
		
		int prev = subMeshSize[slot];
		subMeshSize[slot]++;
		
		triangles[slot][prev * 6 + 0] = prevReserved * 4 + 0;
		triangles[slot][prev * 6 + 1] = prevReserved * 4 + 1;
		triangles[slot][prev * 6 + 2] = prevReserved * 4 + 2;
		             
		triangles[slot][prev * 6 + 3] = prevReserved * 4 + 0;
		triangles[slot][prev * 6 + 4] = prevReserved * 4 + 2;
		triangles[slot][prev * 6 + 5] = prevReserved * 4 + 3;
        info[prevReserved] = new TextInfo() { length = 1, slot = slot };
        return prevReserved;
	}

	/// <summary>
	/// pos is in half-screen units with (0,0) at the view centre and ±1 at the edges. size is in
	/// pixels, and q rotates the corners about pos.
	/// </summary>
	public void BuildImage (int index, Vector2 pos, Vector2 size, Quaternion q, Sprite spr = null) {
		// For example, on a 1920 by 1080 screen pos (0.2, 0.9) becomes (192, 486) pixels.
		pos = Vector2.Scale(pos, screenPixels * 0.5f);
		
		vertices[index * 4] = (Vector3)pos + q * new Vector3(-size.x * 0.5f, size.y * 0.5f);
		
		vertices[index * 4 + 1] = (Vector3)pos + q * new Vector3(size.x * 0.5f, size.y * 0.5f);
		
		vertices[index * 4 + 2] = (Vector3)pos + q * new Vector3(size.x * 0.5f, -size.y * 0.5f);
		
		vertices[index * 4 + 3] = (Vector3)pos + q * new Vector3(-size.x * 0.5f, -size.y * 0.5f);
		
		// Without a sprite the quad shows the slot's whole texture.
		if (spr == null) {
			uvs[index * 4] = new Vector2(0f, 1f);
		
			uvs[index * 4 + 1] = new Vector2(1f, 1f);
		
			uvs[index * 4 + 2] = new Vector2(1f, 0f);
		
			uvs[index * 4 + 3] = new Vector2(0f, 0f);
		} else {
			// Turns the sprite's pixel rect into 0 to 1 UVs. For example, rect (64, 0, 64, 32) on
			// a 256 by 128 texture gives u 0.25 to 0.5 and v 0 to 0.25.
			Rect r = spr.rect;
			
			uvs[index * 4] = new Vector2(r.x / spr.texture.width,                 (r.y + r.height) / spr.texture.height);
		
			uvs[index * 4 + 1] = new Vector2((r.x + r.width) / spr.texture.width,     (r.y + r.height) / spr.texture.height);
		
			uvs[index * 4 + 2] = new Vector2((r.x + r.width) / spr.texture.width,     r.y / spr.texture.height);
		
			uvs[index * 4 + 3] = new Vector2(r.x / spr.texture.width,                 r.y / spr.texture.height);
		}
		
		dirty[info[index].slot] = true;
	}
	
	/// <summary>
	/// pos runs -1 to 1 across the scanner background. The x and y scales below are the
	/// background's half width and half height in normalised units, so ±1 lands on its edges.
	/// </summary>
	public  void BuildScannerDot (int index, int cell, Vector2 pos, float scaleAdj = 1f) {
		pos = Vector2.Scale(pos, new Vector2(scannerSize, scannerSize / scannerAR * (screenPixels.x/screenPixels.y)));		// keep dots within scanner background
		pos += scannerPosition;
		pos = Vector2.Scale(pos, screenPixels / 2);
		
		// Half-extent, so a dot's side is 1.5 × scannerDotSize × scaleAdj pixels.
		float sz = scannerDotSize * scaleAdj * 0.75f;
		
		vertices[index * 4] = (Vector3)pos + new Vector3(-sz, sz, 0f);
		
		vertices[index * 4 + 1] = (Vector3)pos + new Vector3(sz, sz, 0f);
		
		vertices[index * 4 + 2] = (Vector3)pos + new Vector3(sz, -sz, 0f);
		
		vertices[index * 4 + 3] = (Vector3)pos + new Vector3(-sz, -sz, 0f);
		

		const int colsdotgrid = 4;
		const int rowsdotgrid = 4;		
		// cell picks a tile in a 4 by 4 atlas, read left to right from the top row. For example,
		// cell 6 gives bx 0.5 and by 0.5, so the tile spans u and v from 0.5 to 0.75; cells above
		// 15 give a negative by.
		float bx = cell % colsdotgrid / (float)(colsdotgrid);
		float by = (rowsdotgrid - cell / colsdotgrid - 1) / (float)(rowsdotgrid);
		
		uvs[index * 4] = new Vector2(bx, by + 1f / rowsdotgrid);
		uvs[index * 4 + 1] = new Vector2(bx + 1f / colsdotgrid, by + 1f / rowsdotgrid);
		uvs[index * 4 + 2] = new Vector2(bx + 1f / colsdotgrid, by);
		uvs[index * 4 + 3] = new Vector2(bx, by);
		
		dirty[info[index].slot] = true;
		return;
	}

	/// <summary>
	/// just is 0 for left, 1 for centre or 2 for right of pos. vAlign 0 leaves y as is, while 1 and
	/// 2 shift y down by half or all of h. Only size.x is used, as a maximum width in pixels. text
	/// must not be longer than the handle's reservation, or it overwrites the quads that follow.
	/// </summary>
	public void BuildString (int index, Vector2 pos, string text, int just, int vAlign, Vector2 size, bool localised) {
		pos = Vector2.Scale(pos, screenPixels * 0.5f);
		
		
		// div scales glyph metrics and starts at 1.333. dy drops every glyph by 3 pixels.
		float w = 0, h = 0, div = 1.333f;
		float dy = -3f;

		Font f = (localised && localisedFont != null ? localisedFont : font);
		
		// Lays the string out, then retries with div 0.1 smaller while it is wider than size.x.
		// For example, a width of 130 against a limit of 100 retries at 1.233, 1.133 and 1.033,
		// and fits at about 0.933. A size.x of 1 or less stops after one pass.
		while(true) {
			Vector2 center = pos;
			int propLength = 0;
			
			for (int i = 0; i < text.Length; i++) {
				CharacterInfo charInfo;
				f.GetCharacterInfo(text[i], out charInfo);

				// Glyph bounds are rounded up to whole pixels at the current scale.
				int wf = Mathf.CeilToInt(charInfo.minX * div), wt = Mathf.CeilToInt(charInfo.maxX * div);
				int hf = Mathf.CeilToInt(charInfo.minY * div), ht = Mathf.CeilToInt(charInfo.maxY * div);
				
				vertices[(i + index) * 4] = (Vector3)center + new Vector3(wf, ht + dy);
	
				vertices[(i + index) * 4 + 1] = (Vector3)center + new Vector3(wt, ht + dy);
	
				vertices[(i + index) * 4 + 2] = (Vector3)center + new Vector3(wt, hf + dy);
	
				vertices[(i + index) * 4 + 3] = (Vector3)center + new Vector3(wf, hf + dy);
				
				int charWidth = Mathf.CeilToInt(charInfo.advance * div);
				
				center.x += charWidth;
				propLength += charWidth;
				
				// w is the summed scaled advance. h is the tallest glyph's maxY − minY in unscaled
				// font units.
				w = propLength;
				h = Mathf.Max(h, charInfo.maxY - charInfo.minY);
			
				uvs[(i + index) * 4]        = charInfo.uvTopLeft;
			
				uvs[(i + index) * 4 + 1]    = charInfo.uvTopRight;
			
				uvs[(i + index) * 4 + 2]    = charInfo.uvBottomRight;
			
				uvs[(i + index) * 4 + 3]    = charInfo.uvBottomLeft;
			}
			
			div -= 0.1f;
			
			// div is lowered before this test, so the break also ends the loop once div has fallen
			// to zero or below.
			if (size.x <= 1f || w <= size.x || div <= 0f) break;
		}
		

		// Parks the quads of a shorter string than the last one off screen so old glyphs vanish.
		for (int i = text.Length; i < info[index].length; i++) {			// for shrinking strings. jam unused bits off screen
			vertices[(i + index) * 4] = offscreen;
			vertices[(i + index) * 4 + 1] = offscreen;
			vertices[(i + index) * 4 + 2] = offscreen;
			vertices[(i + index) * 4 + 3] = offscreen;
		}

		// For example, with just = 1 and w = 120 every glyph moves 60 pixels left, centring the
		// string on pos.
		if (just == 1) {
			for (int i = 0; i < text.Length; i++) {
				vertices[(i + index) * 4].x -= w / 2f;
				vertices[(i + index) * 4 + 1].x -= w / 2f;
				vertices[(i + index) * 4 + 2].x -= w / 2f;
				vertices[(i + index) * 4 + 3].x -= w / 2f;
			}
		}
		else if (just == 2) {
			for (int i = 0; i < text.Length; i++) {
				vertices[(i + index) * 4].x -= w;
				vertices[(i + index) * 4 + 1].x -= w;
				vertices[(i + index) * 4 + 2].x -= w;
				vertices[(i + index) * 4 + 3].x -= w;
			}
		}
		if (vAlign == 1) {
			for (int i = 0; i < text.Length; i++) {
				vertices[(i + index) * 4].y -= h / 2f;
				vertices[(i + index) * 4 + 1].y -= h / 2f;
				vertices[(i + index) * 4 + 2].y -= h / 2f;
				vertices[(i + index) * 4 + 3].y -= h / 2f;
			}
		}
		else if (vAlign == 2) {
			for (int i = 0; i < text.Length; i++) {
				vertices[(i + index) * 4].y -= h;
				vertices[(i + index) * 4 + 1].y -= h;
				vertices[(i + index) * 4 + 2].y -= h;
				vertices[(i + index) * 4 + 3].y -= h;
			}
		}
		dirty[info[index].slot] = true;
		
		return;
	}

	/// <summary>
	/// Hides every quad the handle owns without freeing it; a later Build call can reuse it.
	/// </summary>
	public void ClearElement (int index) {
		for (int i = 0; i < info[index].length; i++) {		// clears the text/element
			vertices[(i + index) * 4]     = offscreen;
			vertices[(i + index) * 4 + 1] = offscreen;
			vertices[(i + index) * 4 + 2] = offscreen;
			vertices[(i + index) * 4 + 3] = offscreen;
		}
		dirty[info[index].slot] = true;
	}

	void LateUpdate () {
		if (Camera.main != null) {
			Vector3 offset = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 1f)),
			        offset2 = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 1f));
			
			// World width of the view at distance 1 divided by pixel width, so each local unit of
			// the mesh is one screen pixel.
			float s = Vector3.Distance(offset, offset2) / screenPixels.x;
			
			transform.localScale    = new Vector3(s, s, 1f);
			transform.rotation      = Camera.main.transform.rotation;
			transform.position      = Camera.main.transform.position + Camera.main.transform.forward;
		}
	}


	private int     fpsDisplayHandle    = -1;

	/// <summary>
	/// Uses the 32-quad handle from Start, so s must be at most 32 characters. It is centred at
	/// 0.2, 0.9 of the half-screen with no width limit.
	/// </summary>
	public void FPSDisplay (string s) {
		BuildString(
            fpsDisplayHandle,
            new Vector2(.2f,.9f),
            s,
            1, 0, Vector2.zero, false
        );
	}

	/// <summary>
	/// The scanner fade advances by Platform.fixedDeltaTime per call, so its timing assumes one
	/// call per such interval.
	/// </summary>
	public void StepUpdate()
	{
		// While the renderer is off, Build calls still change the arrays, and the next call after
		// re-enabling uploads them.
		if (meshRenderer == null || !meshRenderer.enabled) return;

		if (showingRecordIcon) RecordIcon();
		if (!scannerHidden) CheckScannerOutOfField();
		
		mesh.vertices	= vertices;
		mesh.uv		 	= uvs;
	}
    #region SET VARIABLES
    public  void SetTexture (Texture2D texture, int slot) {
		meshRenderer.materials[slot].mainTexture = texture;
	}

	/// <summary>
	/// Accesses meshRenderer.materials, so slot must be below the material count.
	/// </summary>
	public  Color GetColour (int slot) {
		return meshRenderer.materials[slot].color;
	}
	
	public  void SetColour (Color col, int slot) {
		meshRenderer.materials[slot].color = col;
	}

	/// <summary>
	/// The alpha is clamped to 0 to 1 and the slot's RGB stays unchanged.
	/// </summary>
	public  void SetAlpha (float alpha, int slot) {
		alpha = Mathf.Clamp01(alpha);
		
		Color col = GetColour(slot);
		col.a = alpha;
		SetColour(col, slot);
	}
	
	public  void ShowScanner (bool show) {
		// Does nothing if the state already matches.
		if (scannerHidden == !show) return;
		
		scannerHidden = !show;

		// Before Start the handles are -1, so only the flag is stored.
		if (scannerBackground == -1 || scannerFieldLines == -1) return;
		
		// Hiding clears the dots too, but showing redraws only the background and lines; the dots
		// return on their next BuildScannerDot.
		if (scannerHidden) {
			ClearElement(scannerBackground);
			ClearElement(scannerFieldLines);
			for (int i = 0; i < scannerDotHandles.Length; i++) ClearElement(scannerDotHandles[i]);
		} else {
			DrawScanner();
		}
	}
	
	
	public  void ShowRecordIcon (bool status) {
		if (status == showingRecordIcon) return;
		
		// Platform.gameTime is stored as the start of the flash cycle; -1 marks the icon as
		// hidden.
		recordIconStartTime = status ? Platform.gameTime : -1f;

		if (recordIcon == -1) return;
		
		if (!status) {
			ClearElement(recordIcon);
		} else {
			// Width is screenPixels.x × recordIconSize and height is 0.375 of that. For example,
			// 1920 × 0.05 gives 96 by 36 pixels.
			BuildImage(
				recordIcon,
				recordIconPosition,
				new Vector2(screenPixels.x * recordIconSize, screenPixels.x * recordIconSize / recordIconAR),
				Quaternion.identity);
		}
	}

	/// <summary>
	/// The texture holds two frames stacked vertically, and this shows the top or bottom half.
	/// </summary>
	private void RecordIcon () {
        const float DEFAULT_FLASH_WAIT = 0.3f;

        // Counts whole 0.3 second periods since the icon was shown. For example, 0.7 seconds gives
        // 2, which is even, so the top half at v 0.5 to 1 is shown.
        int elapsed     = (int)((Platform.gameTime - recordIconStartTime) / DEFAULT_FLASH_WAIT);
		
		bool top        = elapsed % 2 == 0;
		
		float offset    = top ? 1f : 0.5f;
		
		uvs[recordIcon * 4].y  		= offset;
		uvs[recordIcon * 4 + 1].y 	= offset;
		uvs[recordIcon * 4 + 2].y 	= offset - 0.5f;
		uvs[recordIcon * 4 + 3].y 	= offset - 0.5f;
		
		dirty[info[recordIcon].slot] = true;
	}
	
	/// <summary>
	/// Hiding also pauses StepUpdate's uploads and animations.
	/// </summary>
	public  void SetVisibility (bool status) {
		if (meshRenderer == null || meshRenderer.enabled == status)
            return;
		
		meshRenderer.enabled = status;
	}
	#endregion

    private void DrawScanner()
    {
        // Width is screenPixels.x × scannerSize and height is width × 29 / 19. For example, 1920 ×
        // 0.1 gives 192 by about 293 pixels.
        Vector2 size1 = new Vector2(screenPixels.x * scannerSize, screenPixels.x * scannerSize / scannerAR);
        BuildImage(scannerBackground, scannerPosition, size1, Quaternion.identity);
        BuildImage(scannerFieldLines, scannerPosition, size1, Quaternion.identity);
    }

    /// <summary>
    /// Fades the scanner background between its default and max alpha depending on where the main
    /// camera is.
    /// </summary>
    private void CheckScannerOutOfField () {
		if (Camera.main == null) return;	// could still be in loading section
		
		bool onLeft, onRight;
		// Thresholds are 48 percent of Tunables.pitchWidth on x and 40 percent of
		// Tunables.pitchLength on z.
		onLeft = Camera.main.transform.position.x < -(Tunables.pitchWidth * 0.48f);
		onRight = Camera.main.transform.position.z > Tunables.pitchLength * 0.4f;
		
		// A fade restarts from zero elapsed time only when the target changes.
		if (onLeft || onRight) {
			if (scannerTargetAlpha != scannerBGMaxAlpha) {
				scannerTargetAlpha = scannerBGMaxAlpha;					//release alpha capture of scanner - we're on the sidelines
				scannerFadeElapsed = 0f;
			}
		}
		else if (scannerTargetAlpha != scannerBGDefaultAlpha) {
			scannerTargetAlpha = scannerBGDefaultAlpha;
			scannerFadeElapsed = 0f;
		}
		
		// Once the background alpha is within 0.01 of the target, the fade is cancelled and both
		// values are reset to -1.
		if (Mathf.Abs(scannerTargetAlpha - GetColour(SCANNER_SLOT_BG).a) < 0.01f) {
			scannerFadeElapsed = -1f;
			scannerTargetAlpha = -1f;
		}
		
		// Returns here when no fade is running.
		if (scannerFadeElapsed < 0f) return;
		
		//http://en.wikipedia.org/wiki/Smoothstep	// simple polynomial spline interpolation
		
		float x         = scannerFadeElapsed,
		      p         = scannerFadeDuration,
		      start     = scannerTargetAlpha != scannerBGDefaultAlpha ? scannerBGDefaultAlpha : scannerBGMaxAlpha,
		      target    = scannerTargetAlpha - start;
	
		// x is the fraction of scannerFadeDuration elapsed.
		x /= p;
		float x2 = x * x, x3 = x2 * x;
	
		// Smoothstep between the two alphas. For example, with 0.55 and 0.85 and half the duration
		// gone, x = 0.5 gives 3x² − 2x³ = 0.5 and an alpha of 0.70.
		float a = start + target * (-2f * x3 + 3f * x2);
		
		SetAlpha(Mathf.Clamp(a, scannerBGDefaultAlpha, scannerBGMaxAlpha), SCANNER_SLOT_BG);
		
		// The new time takes effect on the next call, so the alpha set in the final call is for an
		// x below 1.
		scannerFadeElapsed += Platform.fixedDeltaTime;
		
		if (scannerFadeElapsed >= scannerFadeDuration) {
			scannerFadeElapsed = -1f;
			scannerTargetAlpha = -1f;
		}
		
		return;
	}
	
	
	/// <summary>
	/// Stores the font from LocalizationManager._.GetHUDFont() for BuildString. The slot's material
	/// switches to that font's atlas only if it still uses the default font's atlas, so a repeat
	/// call leaves a switched slot unchanged.
	/// </summary>
	public void ChangeSlotLocalisation (int slot) {
		if (slot < 0 || slot >= SUBMESHES_COUNT) return;
        if (LocalizationManager._ == null) return;
		localisedFont = LocalizationManager._.GetHUDFont();
		if (localisedFont == null) return;
		
		Material mat = meshRenderer.materials[slot];
		if (IsTextMaterial(mat))
			mat.mainTexture = localisedFont.material.mainTexture;
	}
	
	/// <summary>
	/// A material counts as text only if its texture is the same object as the default font's
	/// atlas.
	/// </summary>
	private bool IsTextMaterial (Material mat) {
		return font != null && mat.mainTexture == font.material.mainTexture;
	}
}
