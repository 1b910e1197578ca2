/*
 * Plays a frame animation at framesPerSec. The frames come either from a spritesheet texture cut
 * into a columns-by-rows grid, or from a sprite set loaded from Resources by name. Sliced arrays
 * live in a static cache keyed by texture or resource name, so instances sharing a sheet share one
 * array, and later calls for that name reuse the first slicing whatever grid they pass. Start
 * normalizes the grid and slices the sheet. Play slices on demand and runs only with at least two
 * frames and a positive rate. Update advances and wraps frame, and sprite exposes the current
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Texture2DAnimation : MonoBehaviour {
    private static Dictionary<string, Sprite[]> sm_cache = new Dictionary<string, Sprite[]>();

    public Texture2D spritesheet;

    public int columns;
    public int rows;

    public float framesPerSec;

    [Tooltip("Set to -1 to use the entire texture")] public int framesCount = -1;

    protected bool m_playing;
    public bool playing {
        get { return m_playing; }
    }

    public bool playOnEnable;

    protected Sprite[] sprites;
    public Sprite sprite {
        get {
            // Returns null before any slicing, or when frame lies past the array, for example
            // after Play(from) with from beyond the frame count.
            return (sprites == null || sprites.Length <= frame) ? null : sprites[frame];
        }
    }

    protected float elapsed;
    protected int frame;

    protected virtual void Start() {
        frame = 0;

        columns = Mathf.Abs(columns);
        rows = Mathf.Abs(rows);

        if (framesCount < 0) {
            framesCount = (columns * rows);
        }

        SetAnimationSheet(spritesheet, columns, rows, framesPerSec, framesCount);
    }

    protected virtual void OnEnable() {
        if (playOnEnable) {
            Play();
        }
    }

    protected virtual void Update() {
        if (!m_playing) {
            return;
        }

        elapsed += Time.deltaTime;
        // Consumes whole frame intervals from the accumulated time, so a long hitch advances
        // several frames. For example, at 10 fps with elapsed 0.25 the loop runs twice and leaves
        // 0.05.
        while (elapsed > (1 / framesPerSec)) {
            if (++frame >= sprites.Length) {
                frame = 0;
            }
            elapsed -= (1 / framesPerSec);
        }
    }

    public void Play(int from = -1) {
        if (spritesheet == null || m_playing) {
            return;
        }

        if (sprites == null || sprites.Length <= 0) {
            SetAnimationSheet(spritesheet, columns, rows, framesPerSec, framesCount);
        }

        frame = (from < 0) ? 0 : (from);
        // A single-frame sheet or a zero rate still shows frame, but does not animate.
        m_playing = (sprites != null && sprites.Length > 1 && framesPerSec > 0);
    }

    public virtual void Stop() {
        m_playing = false;
    }

    public virtual void SetAnimationSheet(Texture2D sheet, int texCols = -1, int texRows = -1, float speed = -1, int frames = 0) {
        if (sheet == null) {
            return;
        }

        if (texCols > 0) {
            columns = texCols;
        }
        if (texRows > 0) {
            rows = texRows;
        }

        if (frames > 0) {
            framesCount = frames;
        }
        else if (frames <= 0 || (framesCount <= 0)) {
            framesCount = (columns * rows);
        }

        if (speed >= 0) {
            framesPerSec = speed;
        }

        spritesheet = sheet;
        // The cache key is the texture name only, so two different textures with the same name
        // share the first one's sprites.
        if (sm_cache.ContainsKey(spritesheet.name)) {
            sprites = sm_cache[spritesheet.name];
        }
        else {
            int spriteWidth = sheet.width / columns;
            int spriteHeight = sheet.height / rows;
            // Sprite rects are measured from the texture's bottom edge, so rows are flipped and
            // row 0 is the top strip. For example, a 256-high sheet with 4 rows places row 0 at y
            // = 192.
            Rect spriteRect = new Rect(0, sheet.height, spriteWidth, spriteHeight);
            Vector2 spritePivot = new Vector2(0.5f, 0.5f);
            sprites = new Sprite[framesCount];

            int i = 0;
            for (int y = 0; y < rows; ++y) {
                for (int x = 0; x < columns; ++x, ++i) {
                    // break leaves only the inner loop and skips the ++i, so i stays at
                    // framesCount. Each later row then breaks at once, and no slot past
                    // framesCount is written.
                    if (i >= framesCount) {
                        break;
                    }
                    spriteRect.x = x * spriteWidth;
                    spriteRect.y = sheet.height - (y + 1) * spriteHeight;
                    sprites[(y * columns) + x] = Sprite.Create(spritesheet, spriteRect, spritePivot);
                }
            }

            sm_cache.Add(spritesheet.name, sprites);
        }

        frame = 0;
    }

    public virtual void SetAnimationSpriteSheet(string spriteSheetName, int frames, float speed = -1) {
        if (string.IsNullOrEmpty(spriteSheetName) || frames <= 0) {
            return;
        }

        framesCount = frames;
        if (speed >= 0) {
            framesPerSec = speed;
        }

        if (sm_cache.ContainsKey(spriteSheetName)) {
            sprites = sm_cache[spriteSheetName];
        }
        else {
            // The array length is whatever LoadAll finds at that path, which can differ from
            // frames.
            sprites = Resources.LoadAll<Sprite>(spriteSheetName);
            sm_cache.Add(spriteSheetName, sprites);
        }

        frame = 0;
    }
}
