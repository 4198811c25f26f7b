/*
 * Lets the player paint the main texture of the object this component sits on, shows the result on
 * the model and uploads it. Update casts a ray from the mouse to a collider tagged "Subject",
 * turns the hit's texture coordinate into a pixel and acts on the mode string: brush dab, flood
 * fill, fill all, colour sample, camera move or zoom, or the one-shot undo, close and save
 * actions, which then return to pOldMode. OnGUI draws the tool window, whose buttons and sliders
 * set the mode, brush, size, strength, rotation and colour, and Update rebuilds the working brush
 * from those values. Edits go straight into the material's texture, backed by five full-size undo
 * snapshots and a revert copy taken when a session starts. A separate photo feature frames a
 * target on screen, stamps an overlay on a screenshot and hands it to the host page as a PNG data
 * URL. Start must run first, because it sets up the textures, undo slots, body mesh and server
 * helper that later calls rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Paint3D : MonoBehaviour
{
    GameObject pSubject;
    /// <summary>
    /// pTexture is the material's own texture and is edited in place. pRevertTexture holds the
    /// image as it was when a painting session began, and close restores it. pPaintTexture is the
    /// colour source for the "texture" mode.
    /// </summary>
    Texture2D pTexture, pSavedTexture, pPaintTexture, pRevertTexture;
    /// <summary>
    /// Undo snapshots, with slot 0 the newest. SaveUndo and UndoPic address slots 0 to 4 by index,
    /// so the array must hold at least five.
    /// </summary>
    Texture2D[] pUndoTextures;
    int pMaxUndos = 5;
    int pUndos;
    /// <summary>
    /// Set by the first dab of a stroke once it has saved an undo step, and cleared on mouse
    /// release, so a held stroke saves only one snapshot.
    /// </summary>
    bool pUndoAction;
    public Texture2D pColorPickerTex, pBlank, pPalette;
    /// <summary>
    /// pDoItOnce goes false after a fill and back to true on mouse release, so holding the button
    /// fills only once.
    /// </summary>
    bool pIsFullPalette = false, pDoItOnce = true;

    /// <summary>
    /// Indices match pIcons in ToolsWindow, so pIcons may have at most as many entries as this
    /// array.
    /// </summary>
    private string[] pModes = new string[]{"paint", "fill", "fillall", "pipette", "move", "zoom"};
    /// <summary>
    /// One-shot actions handled in Update's non-raycast branch. Each runs for one frame and then
    /// restores pOldMode.
    /// </summary>
    private string[] pModesAdmin = new string[]{"save", "close", "undo"};
    /// <summary>
    /// pOldMode is the last lasting tool, which the one-shot actions hand control back to.
    /// </summary>
    string pMode = "paint", pOldMode = "paint";

    public Texture pTexSize, pTexStrength, pTexRotation;
    public Texture2D[] pIcons, pIconsAdmin;
    public Texture2D[] pBrushes;
    public Texture2D[] pPaintTextures;
    /// <summary>
    /// pBrushChosen is the picked brush at its original size and angle. pBrush is the working copy
    /// derived from it by scaling and rotation.
    /// </summary>
    Texture2D pBrush, pBrushChosen, pOldBrush;

    Texture2D pPreview;

    /// <summary>
    /// Multiplies the brush alpha in every blend. The slider keeps it between 0.1 and 1.
    /// </summary>
    float pBrushStrength = 1f;
    /// <summary>
    /// Pixel coordinate used by the flood-fill queue. Fields are short, so the int constructor
    /// keeps values only up to 32767.
    /// </summary>
    public struct Point
    {
        public short x;
        public short y;

        public Point(short aX, short aY)
        {
            x = aX;
            y = aY;
        }

        public Point(int aX, int aY)
            : this((short)aX, (short)aY)
        {
        }
    }


    Color pColorPicked = Color.red;

    /// <summary>
    /// pOldBrushSize and pOldBrushRot hold the size and angle the current pBrush was built for.
    /// Setting pOldBrushSize to -1 forces a rebuild.
    /// </summary>
    private float pBrushSize, pOldBrushSize;
    /// <summary>
    /// Static, so other scripts reach the most recently started instance, and one flag switches
    /// painting for every instance at once.
    /// </summary>
    public static Paint3D gThis;
    public static bool gPainting = false;

    float pBrushRot, pOldBrushRot;
    /// <summary>
    /// RGB slider values, copied from pColorPicked whenever a colour is taken from the palette or
    /// the pipette, so the sliders show that colour.
    /// </summary>
    float pR, pG, pB;

    Color[] pBrushColors;
    Color[] pBrushTextures;

    Vector3 pRot;
    /// <summary>
    /// The tool window's rectangle. It is also used to ignore clicks and camera drags that land
    /// over the window.
    /// </summary>
    Rect pToolsRect;
    PHPScript PHP;

    /// <summary>
    /// Copied from HUDFPS.format only while not painting, and sent along with each save.
    /// </summary>
    string pFPS = string.Empty;
    /// <summary>
    /// Seconds since the last keep request.
    /// </summary>
    float pKeepTimer;

    Vector2 scrollPosition = Vector2.zero;

    void Start()
    {
        // Set here so static callers can reach this instance.
        gThis = this;

        // A scene object named "GameScripts" carrying PHPScript must exist, because every server
        // call goes through it.
        PHP = GameObject.Find("GameScripts").GetComponent<PHPScript>();
        // The window is 300 by 550 pixels, 10 pixels from the top right corner of the screen.
        pToolsRect = new Rect(Screen.width - 310, 10, 300, 550);

        pSubject = gameObject;
        pRot = pSubject.transform.localRotation.eulerAngles;
        // The texture is taken by reference, so pixel edits show on the model after Apply.
        // GetPixels needs the texture to be readable.
        pTexture = (Texture2D)renderer.material.GetTexture("_MainTex");
        pTexture.Apply();
       
        // Same size as the image. It is filled when the body mesh is first shown in a painting
        // session.
        pRevertTexture = new Texture2D(pTexture.width, pTexture.height, TextureFormat.ARGB32, false);

        GameScript.gThis.pMyTexture = (Texture2D)renderer.material.GetTexture("_MainTex");

        pPreview = (Texture2D)pSubject.renderer.material.GetTexture("_Preview");
        // The first brush in pBrushes is the starting brush, so the array must not be empty.
        pBrush = pBrushChosen = pBrushes[0];
       
        pBrushSize = 0.3f;
        // The start brush is 30 percent of the chosen brush, for example 64 by 64 pixels becomes
        // 19 by 19, since 64 × 0.3 = 19.2 is truncated.
        pBrush = ScaleTexture(pBrushChosen, (int)(pBrushChosen.width * pBrushSize), (int)(pBrushChosen.height * pBrushSize));
        pBrushRot = 0;
        pBrush = RotateTexture(pBrush, pBrushRot);

        // Recording the built size and angle keeps Update from rebuilding the same brush on its
        // first frame.
        pOldBrushSize = pBrushSize;
        pOldBrushRot = pBrushRot;

        pPaintTexture = pPaintTextures[0];

        // Every undo slot starts as a copy of the current image, so undoing before any edit gives
        // back the starting picture.
        Color[] vColors = pTexture.GetPixels();

        pUndoTextures = new Texture2D[pMaxUndos];
        for (int w = 0; w < pUndoTextures.Length; w++)
        {
            pUndoTextures[w] = new Texture2D(pTexture.width, pTexture.height, TextureFormat.ARGB32, false);
            pUndoTextures[w].SetPixels(vColors);
            pUndoTextures[w].Apply();
        }

        pR = pColorPicked.r;
        pG = pColorPicked.g;
        pB = pColorPicked.b;

        // With no finished texture in GameScript, the player's stored image is downloaded, but
        // only when the "ButterflyName" preference exists. Otherwise the finished texture is
        // copied in and uploaded at once.
        if (GameScript.gThis.pMyFinaltexture == null)
        {
            if (PlayerPrefs.HasKey("ButterflyName"))
            {
                GetImage();
            }
        }
        else
        {
            pTexture.SetPixels(GameScript.gThis.pMyFinaltexture.GetPixels());
            pTexture.Apply();

            SaveImage();
        }

        pSavedTexture = pTexture;

        // SetPalette(0) treats 0 as 1, and the easing then gives a size of 0, which ScaleTexture
        // turns into a 1 by 1 palette.
        SetPalette(0);

        // Update switches this child on and off, so a child named "bodymesh" must exist.
        pMeshBody = transform.Find("bodymesh");

        GetInfo();
    }

    /// <summary>
    /// Builds the colour palette at a size set by nRange. Below 127 it is a point-filtered
    /// downscale of pColorPickerTex, so few colours appear as large blocks; from 127 up it is the
    /// full 128 by 128 picker and the RGB sliders are shown.
    /// </summary>
    public void SetPalette(int nRange)
    {
        if (nRange == 0) nRange = 1;

        if (nRange < 127)
        {
            // Cosine easing keeps small ranges tiny. nRange 100 gives 1 − cos(0.787 × 0.3π) ≈
            // 0.263, times 127 is 33 pixels, and 126 tops out at 51 pixels before the jump to 128.
            float vEased = (1 - Mathf.Cos((nRange / 127f) * Mathf.PI * 0.3f));
            nRange = (int)(vEased * 127f);

            pPalette = ScaleTexture(pColorPickerTex, nRange, nRange);
            pPalette.filterMode = FilterMode.Point;

            pPalette.Apply();
            pIsFullPalette = false;
        }
        else
        {
            pPalette = new Texture2D(128, 128, TextureFormat.ARGB32, false);
            // SetPixels takes the whole source array, so pColorPickerTex must be exactly 128 by
            // 128.
            pPalette.SetPixels(pColorPickerTex.GetPixels());

            pPalette.filterMode = FilterMode.Bilinear;
            pPalette.Apply();

            pIsFullPalette = true;
        }
    }

    Transform pMeshBody;

    void Update()
    {
        if (gPainting)
        {
            // On the first frame of a session the body mesh is shown and the current image is
            // copied for close to restore.
            if (!pMeshBody.gameObject.activeSelf)
            {
                pMeshBody.gameObject.SetActive(true);

                pRevertTexture.SetPixels(pTexture.GetPixels());
                pRevertTexture.Apply();
            }

            // Holding the right button turns the brush 5 degrees per frame in paint and fill
            // modes, and the rotation check below rebuilds it each such frame.
            if (Input.GetKey(KeyCode.Mouse1))
            {
                if (pMode == "paint" || pMode == "fill")
                    pBrushRot += 5;
            }

            // A size or rotation change rebuilds the brush once, always from the unscaled,
            // unrotated pBrushChosen, so repeated rotations do not compound resampling blur.
            if (pBrushSize != pOldBrushSize || pOldBrushRot != pBrushRot)
            {
                // The replaced brush is released, unless it is the picked brush itself.
                if (pBrush != pBrushChosen) Destroy(pBrush);
                Texture2D vScaled = ScaleTexture(pBrushChosen, (int)(pBrushChosen.width * pBrushSize), (int)(pBrushChosen.height * pBrushSize));
                pBrush = RotateTexture(vScaled, pBrushRot);
                // Only the rotated result is kept, so the scaled intermediate is released here.
                Destroy(vScaled);
                pOldBrushSize = pBrushSize;
                pOldBrushRot = pBrushRot;
            }

            // These modes act on a point of the model, so they need the raycast.
            if (pMode == "paint" || pMode == "texture" || pMode == "fill" || pMode == "pipette")
            {

                Ray vRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit vHit;

                // The hit must be within 1000 units on a "Subject" collider, with the left button
                // held and pDoItOnce true. The mouse position is flipped to GUI coordinates, whose
                // y counts from the top, to test it against the tool window.
                if (Physics.Raycast(vRay, out vHit, 1000) && vHit.collider.tag == "Subject" && Input.GetKey(KeyCode.Mouse0) && !pToolsRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) && pDoItOnce)
                {
                    switch (pMode)
                    {
                        case "paint":

                            // Texture coordinates run from 0 to 1 and are scaled to pixels, so u =
                            // 0.5 on a 512-pixel-wide texture gives column 256. Paint and pipette
                            // round to the nearest pixel.
                            Paint(Mathf.RoundToInt(vHit.textureCoord.x * pTexture.width), Mathf.RoundToInt(vHit.textureCoord.y * pTexture.height));

                            break;
                        case "texture":
                            PaintTexture((int)(vHit.textureCoord.x * pTexture.width), (int)(vHit.textureCoord.y * pTexture.height));

                            break;
                        case "fill":
                            // Fill saves undo just before it fills, because it fires only once per
                            // press. Paint strokes save theirs at their first dab.
                            SaveUndo();
                            // Fill floors instead of rounding, so any u below 1 gives an index
                            // inside the row.
                            FloodFill(pTexture, Mathf.FloorToInt(vHit.textureCoord.x * pTexture.width), Mathf.FloorToInt(vHit.textureCoord.y * pTexture.height), pColorPicked);
                            pDoItOnce = false;
                            break;
                        case "pipette":
                            Sample(Mathf.RoundToInt(vHit.textureCoord.x * pTexture.width), Mathf.RoundToInt(vHit.textureCoord.y * pTexture.height));
                            break;                            
                    }
                }

            }
            else
            {
                // These modes need no hit. The one-shot ones act once and restore pOldMode in the
                // same frame.
                switch (pMode)
                {
                    case "fillall":

                        // The snapshot is taken before FillAll so undo can bring the old image
                        // back.
                        SaveUndo();
                        FillAll();
                        pMode = pOldMode;

                        break;
                    case "move":
                        if (Input.GetKey(KeyCode.Mouse0))
                            ObjectExplore(false);
                        break;
                    case "zoom":
                        if (Input.GetKey(KeyCode.Mouse0))
                            ObjectExplore(true);
                        break;
                    case "undo":

                        UndoPic();
                        pMode = pOldMode;

                        break;
                    // Close drops the session's edits by copying the revert image back, then plays
                    // fireworks and resets the butterfly's nectar.
                    case "close":

                        gPainting = false;
                        pMode = pOldMode;

                        pTexture.SetPixels(pRevertTexture.GetPixels());
                        pTexture.Apply();

                        Instantiate(GameScript.gFireworkPrefab, this.transform.position, Quaternion.identity);
                        transform.GetComponent<ButterflyScript>().pNectar = 0;

                        break;
                    // Save uploads the current image and ends the session like close but keeps the
                    // edits, adding a feedback line and, in multiplayer, a chat line.
                    case "save":

                        SaveImage();

                        gPainting = false;
                        pMode = pOldMode;

                        Instantiate(GameScript.gFireworkPrefab, this.transform.position, Quaternion.identity);
                        transform.GetComponent<ButterflyScript>().pNectar = 0;

                        GoodyScript.Feedback(GameScript.GetName() + " paints Butterfly", Color.white, -1);

                        if (GameScript.gMultiplayer)
                        {
                            MUSScript.SubmitTalk(GameScript.GetName() + " paints Butterfly", Color.white);
                        }

                        

                        break;
                }
            }
        }
        else
        {
            // Outside a session the body mesh is hidden, so the next session's first frame shows
            // it again and retakes the revert copy.
            if (pMeshBody.gameObject.activeSelf)
            {
                pMeshBody.gameObject.SetActive(false);
            }

            // Refreshed only here, so a save sends the value from just before the session.
            pFPS = HUDFPS.format;
        }

        pKeepTimer += Time.deltaTime;
        // A keep request goes out every 540 seconds, whether or not the player is painting.
        if (pKeepTimer > 540)
        {
            KeepImage();
            pKeepTimer = 0;
        }
    }

    /// <summary>
    /// Unity calls this when a mouse button is released after being pressed over this object's
    /// collider.
    /// </summary>
    void OnMouseUp()
    {
        if (gPainting)
        {
            if (pMode == "paint" || pMode == "texture")
            {
                // The first dab of a stroke saves the undo step and sets pUndoAction. Clearing it
                // here records a whole stroke as one undo step rather than one step per frame.
                pUndoAction = false;
            }

            // Re-arms fill for the next press.
            pDoItOnce = true;
        }
    }

    /// <summary>
    /// True only when the brush block centred on (x, y) lies strictly inside the texture. For a
    /// 512-pixel texture and a 19-pixel brush, xMin = x − 9 &gt; 0 and xMax = x + 10 &lt; 512, so x
    /// may run from 10 to 501.
    /// </summary>
    bool Intersect(int x, int y)
    {
        Rect brushRectangle = new Rect(x - pBrush.width / 2, y - pBrush.height / 2, pBrush.width, pBrush.height);
        Rect bodyRectangle = new Rect(0, 0, pTexture.width, pTexture.height);

        bool result1 = brushRectangle.xMin > bodyRectangle.xMin;
        bool result2 = brushRectangle.xMax < bodyRectangle.xMax;
        bool result3 = brushRectangle.yMin > bodyRectangle.yMin;
        bool result4 = brushRectangle.yMax < bodyRectangle.yMax;

        return (result1 && result2 && result3 && result4);
    }

    /// <summary>
    /// Blends the picked colour into the texture under the brush. Each pixel becomes a mix of
    /// colour and old pixel weighted by brush alpha times strength; alpha 1 with strength 0.5 gives
    /// half of each. Whole Color values are multiplied, so alpha channels blend too.
    /// </summary>
    void Paint(int x, int y)
    {
        if (Intersect(x, y))
        {
            pBrushColors = new Color[pBrush.width * pBrush.height];
            int r = 0;
            for (int l = 0; l < pBrush.height; l++)
            {
                for (int c = 0; c < pBrush.width; c++)
                {
                    pBrushColors[r] = pColorPicked * pBrush.GetPixel(c, l).a * pBrushStrength + pTexture.GetPixel(x - pBrush.width / 2 + c, y - pBrush.height / 2 + l) * (1 - pBrush.GetPixel(c, l).a * pBrushStrength);
                    r++;
                }
            }

            // The snapshot is taken before SetPixels so it holds the image from before this
            // stroke.
            if (!pUndoAction) SaveUndo();
            pTexture.SetPixels(x - pBrush.width / 2, y - pBrush.height / 2, pBrush.width, pBrush.height, pBrushColors);
            pTexture.Apply();

            pUndoAction = true;
        }
    }

    /// <summary>
    /// Like Paint, but each brush pixel takes its colour from pPaintTexture at the same texture
    /// position instead of the picked colour.
    /// </summary>
    void PaintTexture(int x, int y)
    {
        pBrushColors = new Color[pBrush.width * pBrush.height];
        int r = 0;
        for (int l = 0; l < pBrush.height; l++)
        {
            for (int c = 0; c < pBrush.width; c++)
            {
                pBrushColors[r] = pPaintTexture.GetPixel(x - pBrush.width / 2 + c, y - pBrush.height / 2 + l) * pBrush.GetPixel(c, l).a * pBrushStrength + pTexture.GetPixel(x - pBrush.width / 2 + c, y - pBrush.height / 2 + l) * (1 - pBrush.GetPixel(c, l).a * pBrushStrength);
                r++;
            }
        }

        // The write needs the block to fit with its edges allowed to touch the border, a looser
        // test than Intersect.
        if (x + pBrush.width / 2 <= pTexture.width && y + pBrush.height / 2 <= pTexture.height && x - pBrush.width / 2 >= 0 && y - pBrush.height / 2 >= 0)
        {
            if (!pUndoAction) SaveUndo();
            pTexture.SetPixels(x - pBrush.width / 2, y - pBrush.height / 2, pBrush.width, pBrush.height, pBrushColors);
            pTexture.Apply();
            pUndoAction = true;
        }
    }

    /// <summary>
    /// Blends a fixed blue-green tint through the brush shape into the preview texture, starting
    /// from pBlank.
    /// </summary>
    void PreviewBrush(int x, int y)
    {
        int r = 0;
        Color[] pBrushColors = new Color[pBrush.width * pBrush.height];

        pPreview = pBlank;

        for (int l = 0; l < pBrush.height; l++)
        {
            for (int c = 0; c < pBrush.width; c++)
            {
                pBrushColors[r] = new Color(0, 0.7f, 0.9f, 1) * pBrush.GetPixel(c, l).a * pBrushStrength + pPreview.GetPixel(x - pBrush.width / 2 + c, y - pBrush.height / 2 + l) * (1 - pBrush.GetPixel(c, l).a * pBrushStrength);
                r++;
            }
        }

        Debug.Log(Time.time);

        pPreview.SetPixels(x - pBrush.width / 2, y - pBrush.height / 2, pBrush.width, pBrush.height, pBrushColors);
        pPreview.Apply();
    }


    /// <summary>
    /// GPU version of Paint: it copies the image into a temporary render texture, draws the brush
    /// tinted with pColorPicked using this object's material, and reads the result back into
    /// pTexture.
    /// </summary>
    void PaintGPU(int x, int y)
    {
        if (!pUndoAction) SaveUndo();

        RenderTexture vTemp = RenderTexture.GetTemporary(pTexture.width, pTexture.height, 1, RenderTextureFormat.ARGB32);

        Graphics.Blit(pTexture, vTemp);
        GL.PushMatrix();
        GL.LoadPixelMatrix(0, pTexture.height, 0, pTexture.width);

        // ReadPixels reads from the active render texture, so vTemp stays active from here until
        // after the read, then is cleared.
        RenderTexture.active = vTemp;

        Graphics.DrawTexture(new Rect(x - pBrush.width / 2f, y - pBrush.width / 2f, pBrush.width, pBrush.height), pBrush, new Rect(0, 0, pTexture.width, pTexture.height), 0, 0, 0, 0, pColorPicked, transform.renderer.material);

        GL.PopMatrix();

        pTexture.ReadPixels(new Rect(0, 0, pTexture.width, pTexture.height), 0, 0, false);
        pTexture.Apply();

        RenderTexture.active = null;

        vTemp.Release();
        pUndoAction = true;
    }

    /// <summary>
    /// Draws the brush onto a blank copy on the GPU and reads it into pPreview, only when the brush
    /// fits inside the image.
    /// </summary>
    void PreviewBrushGPU(int x, int y)
    {

        if (Intersect(x, y))
        {
            RenderTexture vTemp = RenderTexture.GetTemporary(pPreview.width, pPreview.height, 1, RenderTextureFormat.ARGB32);
            Graphics.Blit(pBlank, vTemp);
            GL.PushMatrix();
            GL.LoadPixelMatrix(0, pPreview.height, 0, pPreview.width);

            RenderTexture.active = vTemp;
            Graphics.DrawTexture(new Rect(x - pBrush.width / 2f, y - pBrush.width / 2f, pBrush.width, pBrush.height), pBrush);

            GL.PopMatrix();

            pPreview.ReadPixels(new Rect(0, 0, pPreview.width, pPreview.height), 0, 0, false);
            pPreview.Apply();



            RenderTexture.active = null;
            vTemp.Release();
        }
    }

    /// <summary>
    /// Takes the colour at (x, y), alpha included, and updates the sliders to match.
    /// </summary>
    void Sample(int x, int y)
    {
        pColorPicked = pTexture.GetPixel(x, y);
        pR = pColorPicked.r;
        pG = pColorPicked.g;
        pB = pColorPicked.b;
    }

    /// <summary>
    /// Resamples source to a new texture with bilinear filtering; the caller owns the result. A
    /// width of 0 or less forces a 1 by 1 result. Only the width is checked, because callers derive
    /// width and height from the same scale.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        if (targetWidth <= 0) targetHeight = targetWidth = 1;

        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            // Pixel index px maps to column px % targetWidth and row px / targetWidth, both scaled
            // to 0..1. With width 19, px = 20 samples at u = v = 1/19.
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
            incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
       
        return result;
    }

    /// <summary>
    /// Rotates by angle degrees about the centre into a new texture of the same size. For each
    /// destination pixel it steps through source coordinates: x0, Y0 is the source position for
    /// destination (0, 0), dx is the step per column and dy the step per row. At angle 0 this gives
    /// steps (1, 0) and (0, 1), a plain copy.
    /// </summary>
    Texture2D RotateTexture(Texture2D tex, float angle)
    {
        Texture2D rotImage = new Texture2D(tex.width, tex.height);
        int x, y;
        float x1, y1, x2, y2;

        int w = tex.width;
        int h = tex.height;
        float x0 = rot_x(angle, -w / 2.0f, -h / 2.0f) + w / 2.0f;
        float Y0 = rot_y(angle, -w / 2.0f, -h / 2.0f) + h / 2.0f;

        float dx_x = rot_x(angle, 1.0f, 0.0f);
        float dx_y = rot_y(angle, 1.0f, 0.0f);
        float dy_x = rot_x(angle, 0.0f, 1.0f);
        float dy_y = rot_y(angle, 0.0f, 1.0f);

        x1 = x0;
        y1 = Y0;

        for (x = 0; x < tex.width; x++)
        {
            x2 = x1;
            y2 = y1;
            for (y = 0; y < tex.height; y++)
            {

                // Source positions that fall off the texture come back clear, so rotated corners
                // become transparent.
                rotImage.SetPixel(Mathf.FloorToInt(x), Mathf.FloorToInt(y), GetPixelInt(tex, x2, y2));
                x2 += dy_x;
                y2 += dy_y;
            }
            x1 += dx_x;
            y1 += dx_y;
        }

        rotImage.Apply();
        return rotImage;
    }

    /// <summary>
    /// Nearest-pixel fetch that floors the coordinates and returns clear for negative or too-large
    /// positions.
    /// </summary>
    private Color GetPixelInt(Texture2D tex, float x, float y)
    {
        Color pixel;

        int i = Mathf.FloorToInt(x);
        int j = Mathf.FloorToInt(y);

        if (i > tex.width || i < 0 || j > tex.height || j < 0)
        {
            pixel = Color.clear;
        }
        else
        {
            pixel = tex.GetPixel(i, j);
        }

        return pixel;
    }

    /// <summary>
    /// rot_x and rot_y apply the standard 2D rotation [cos −sin; sin cos] after turning degrees
    /// into radians. At 90 degrees, (1, 0) maps to (0, 1).
    /// </summary>
    float rot_x(float angle, float x, float y)
    {
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * cos + y * (-sin));
    }
    float rot_y(float angle, float x, float y)
    {
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * sin + y * cos);
    }


    /// <summary>
    /// Fills the region of pixels that match the start pixel's colour and are connected through
    /// horizontal and vertical steps. It works on one pixel array and writes it back once. If the
    /// start pixel already has aFillColor, every loop stops at once and nothing changes.
    /// </summary>
    private void FloodFill(Texture2D aTex, int aX, int aY, Color aFillColor)
    {
        int w = aTex.width;
        int h = aTex.height;
        var colors = aTex.GetPixels(); // speedup since getpixel from texture directly doesn't work

        // Pixels are stored row by row, so (x, y) is at x + y × w and adding w moves one row up.
        var refCol = colors[aX + aY * w]; // The reference color that we are looking for
        var nodes = new Queue<Point>(); // This is what we should check
        // start at the initial point
        nodes.Enqueue(new Point(aX, aY));
        while (nodes.Count > 0)
        {
            // A pixel can be queued more than once, but a repeat stops at once because its pixel
            // already has aFillColor. Its left-hand scan still covers any part of the row that is
            // not yet filled.
            var current = nodes.Dequeue();
            //FILL THE LINE
            for (var x = current.x; x < w; x++)
            {
                // exit loop if this doesn't match our reference color
                // or we already have the wanted color there.
                var C = colors[x + current.y * w];
                if (C != refCol || C == aFillColor)
                    break;
                // Set Color
                colors[x + current.y * w] = aFillColor;
                // check top and bottom
                if (current.y + 1 < h)
                {
                    C = colors[x + current.y * w + w];
                    if (C == refCol && C != aFillColor)
                        nodes.Enqueue(new Point(x, current.y + 1));
                }

                if (current.y - 1 >= 0)
                {
                    C = colors[x + current.y * w - w];
                    if (C == refCol && C != aFillColor)
                        nodes.Enqueue(new Point(x, current.y - 1));
                }
            }
            // Also fill on the left of the initial x position
            for (var x = current.x - 1; x >= 0; x--)
            {
                // exit loop if this doesn't match our reference color
                // or we already have the wanted color there.
                var C = colors[x + current.y * w];
                if (C != refCol || C == aFillColor)
                    break;
                // Set Color
                colors[x + current.y * w] = aFillColor;
                // check top and bottom
                if (current.y + 1 < h)
                {
                    C = colors[x + current.y * w + w];
                    if (C == refCol && C != aFillColor)
                        nodes.Enqueue(new Point(x, current.y + 1));
                }

                if (current.y - 1 >= 0)
                {
                    C = colors[x + current.y * w - w];
                    if (C == refCol && C != aFillColor)
                        nodes.Enqueue(new Point(x, current.y - 1));
                }
            }
        }
        aTex.SetPixels(colors);
        aTex.Apply();
    }

    /// <summary>
    /// Sets every pixel, alpha included, to the picked colour.
    /// </summary>
    void FillAll()
    {
        Color[] vColors = new Color[pTexture.width * pTexture.height];
        for (int v = 0; v < vColors.Length; v++)
        {
            vColors[v] = pColorPicked;
        }

        pTexture.SetPixels(vColors);
        pTexture.Apply();
    }

    /// <summary>
    /// Moves the main camera by the mouse movement times 0.5 unless the cursor is over the tool
    /// window. Zoom moves along the view direction with vertical motion. Move shifts opposite to
    /// the drag, so the model appears to follow the mouse.
    /// </summary>
    void ObjectExplore(bool nZoom)
    {
        if (!pToolsRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
        {
            if (nZoom)
                Camera.main.transform.position += Camera.main.transform.forward * 0.5f * Input.GetAxis("Mouse Y");
            else
            {
                Camera.main.transform.position -= Camera.main.transform.right * 0.5f * Input.GetAxis("Mouse X");
                Camera.main.transform.position -= Camera.main.transform.up * 0.5f * Input.GetAxis("Mouse Y");
            }
        }
    }

    /// <summary>
    /// Moves each snapshot one slot older, dropping slot 4's content, then copies the current image
    /// into slot 0. The oldest pair is copied first so no slot is overwritten before it has been
    /// read.
    /// </summary>
    void SaveUndo()
    {
        SetTextures(pUndoTextures[4], pUndoTextures[3]);
        SetTextures(pUndoTextures[3], pUndoTextures[2]);
        SetTextures(pUndoTextures[2], pUndoTextures[1]);
        SetTextures(pUndoTextures[1], pUndoTextures[0]);
        SetTextures(pUndoTextures[0], pTexture);
    }

    void UndoPic()
    {
        // Undo restores the image from slot 0, saved just before the last edit, then pulls the
        // older snapshots forward.
        // Slot 4 keeps its content, so repeated undos stop at the oldest snapshot.
        SetTextures(pTexture, pUndoTextures[0]);
        SetTextures(pUndoTextures[0], pUndoTextures[1]);
        SetTextures(pUndoTextures[1], pUndoTextures[2]);
        SetTextures(pUndoTextures[2], pUndoTextures[3]);
        SetTextures(pUndoTextures[3], pUndoTextures[4]);
    }

    /// <summary>
    /// Copies nTex2's pixels into nTex1, destination first. Both must be the same size, because the
    /// whole array is set.
    /// </summary>
    void SetTextures(Texture2D nTex1, Texture2D nTex2)
    {
        nTex1.SetPixels(nTex2.GetPixels());
        nTex1.Apply();
    }

    void OnApplicationQuit()
    {
        // pBlank must match pTexture's size. No Apply follows, so only the pixel copy held in
        // memory changes.
        pTexture.SetPixels(pBlank.GetPixels());
    }

    void OnGUI()
    {
        // Nothing is drawn unless GameScript.gModus is "butterfly".
        GUI.skin = GameScript.gGUISkin;

        if (GameScript.gModus == "butterfly")
        {
            if (gPainting)
            {
                // GUI.Window returns the dragged rectangle, and storing it keeps the window's
                // position and the click-blocking test in Update up to date.
                pToolsRect = GUI.Window(0, pToolsRect, ToolsWindow, "FLOWER NECTAR=MORE COLOUR");
            }
            else
            {
                // The paint button is shown only while the butterfly is not flying, at 10 percent
                // of the screen height in the top right corner.
                if (!GoodyScript.gButterfly.pFlying && GUI.Button(new Rect(Screen.width - Screen.height * 0.11f, 10, Screen.height * 0.1f, Screen.height * 0.1f), pIcons[0]))
                {
                    gPainting = true;
                }

                Rect photoButtonRect = new Rect(Screen.width - Screen.height * 0.11f, Screen.height - 10 - Screen.height * 0.1f, Screen.height * 0.1f, Screen.height * 0.1f);

                if (GUI.Button(photoButtonRect, pPhotoButton))
                {
                    // pHideTarget stops the frame from being drawn, so the screenshot taken at the
                    // end of this frame does not contain it.
                    pHideTarget = true;
                    StartCoroutine(TakePhoto());
                }
                else if (photoButtonRect.Contains(Event.current.mousePosition))
                {
                    // While the cursor is over the photo button, the frame is recomputed and drawn
                    // as a preview.
                    MakePhotoPreview();

                    if (!pHideTarget)
                        GUI.DrawTexture(pPhotoRect, pPhotoRectTexture);
                }
            }
        }
    }

    #region Photo Stuff

    public AudioClip pPhotoAudio;
    public Texture2D pStampPhotoTexture;
    public Texture2D pPhotoRectTexture;
    public Texture2D pPhotoButton;
    private Rect pPhotoRect;

    /// <summary>
    /// Sets pPhotoRect to the GUI-space screen box around GoodyScript.gTrans's renderer bounds. It
    /// projects the eight box corners, takes their minimum and maximum and pads the result. If the
    /// centre is behind the camera it returns early, and pPhotoRect keeps its old value.
    /// </summary>
    void MakePhotoPreview()
    {
        Bounds vColliderBox = GoodyScript.gTrans.renderer.bounds;

        // Get the main camera 
        Camera vMainCamera = Camera.main;
        // Make sure the target object is facing the camera
        if (vMainCamera.WorldToScreenPoint(vColliderBox.center).z < 0)
        {
            return;
        }
        // Convert each corner of that cube into screen coordinates. 
        Vector3[] vPoints = new Vector3[8];

        // The padding is based on screen height. At 600 pixels it is 120, which gives 180 pixels
        // on each side and 120 above and below.
        float vMargin = Screen.height * 0.2f;

        vPoints[0] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x + vColliderBox.extents.x, vColliderBox.center.y + vColliderBox.extents.y, vColliderBox.center.z + vColliderBox.extents.z));

        vPoints[1] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x + vColliderBox.extents.x, vColliderBox.center.y + vColliderBox.extents.y, vColliderBox.center.z - vColliderBox.extents.z));

        vPoints[2] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x + vColliderBox.extents.x, vColliderBox.center.y - vColliderBox.extents.y, vColliderBox.center.z + vColliderBox.extents.z));

        vPoints[3] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x + vColliderBox.extents.x, vColliderBox.center.y - vColliderBox.extents.y, vColliderBox.center.z - vColliderBox.extents.z));

        vPoints[4] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x - vColliderBox.extents.x, vColliderBox.center.y + vColliderBox.extents.y, vColliderBox.center.z + vColliderBox.extents.z));

        vPoints[5] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x - vColliderBox.extents.x, vColliderBox.center.y + vColliderBox.extents.y, vColliderBox.center.z - vColliderBox.extents.z));

        vPoints[6] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x - vColliderBox.extents.x, vColliderBox.center.y - vColliderBox.extents.y, vColliderBox.center.z + vColliderBox.extents.z));

        vPoints[7] = vMainCamera.WorldToScreenPoint(new Vector3(vColliderBox.center.x - vColliderBox.extents.x, vColliderBox.center.y - vColliderBox.extents.y, vColliderBox.center.z - vColliderBox.extents.z));

        // Of those 8 points, find the one with the lowest x value and y value  

        for (int i = 0; i < vPoints.Length; i++)
        {
            // Flips y from screen space, which counts from the bottom, to GUI space, which counts
            // from the top.
            vPoints[i].y = Screen.height - vPoints[i].y;
        }

        Vector3 vMin = vPoints[0];
        Vector3 vMax = vPoints[0];
        for (int i = 1; i < vPoints.Length; i++)
        {
            vMin = Vector3.Min(vMin, vPoints[i]);
            vMax = Vector3.Max(vMax, vPoints[i]);
        }

        pPhotoRect = Rect.MinMaxRect(vMin.x, vMin.y, vMax.x, vMax.y);
        pPhotoRect.xMin -= vMargin * 1.5f;
        pPhotoRect.xMax += vMargin * 1.5f;

        pPhotoRect.yMin -= vMargin;
        pPhotoRect.yMax += vMargin;
    }

    private bool pHideTarget = false;

    /// <summary>
    /// Returns a new texture that is aBaseTexture with pStampPhotoTexture laid over its bottom left
    /// corner. The stamp is pasted onto a fully clear layer first, so the pixels outside it stay
    /// transparent. The stamp must not be larger than the base.
    /// </summary>
    private Texture2D StampPhoto(Texture2D aBaseTexture)
    {
        int Width = aBaseTexture.width;
        int Height = aBaseTexture.height;

        Texture2D vNewTexture = new Texture2D(Width, Height, TextureFormat.RGBA32, false);
        Texture2D vTempTexture = new Texture2D(Width, Height, TextureFormat.RGBA32, false);

        Color[] vPix = new Color[Width * Height];
        for (int i = 0; i < vPix.Length; i++)
        {
            vPix[i] = Color.clear;
        }

        vTempTexture.SetPixels(vPix);
        vTempTexture.Apply();

        vTempTexture.SetPixels(0, 0, pStampPhotoTexture.width, pStampPhotoTexture.height, pStampPhotoTexture.GetPixels());
        vTempTexture.Apply();

        Color[] AP1 = aBaseTexture.GetPixels();
        Color[] AP2 = vTempTexture.GetPixels();

        Color[] AP = new Color[AP1.Length];

        for (int i = 0, AL1 = AP1.Length; i < AL1; i++)
        {
            // Stamp alpha 0 keeps the photo pixel and alpha 1 takes the stamp pixel.
            AP[i] = Color.Lerp(AP1[i], AP2[i], AP2[i].a);
        }

        vNewTexture.SetPixels(AP);

        vNewTexture.Apply(false);
        Destroy(vTempTexture);

        return vNewTexture;
    }

    /// <summary>
    /// Plays the shutter sound, waits until the frame is fully rendered so the screen can be read,
    /// then captures the framed region. The capture is stamped, encoded as PNG and passed to the
    /// host web page as a data URL to open.
    /// </summary>
    IEnumerator TakePhoto()
    {

        GameScript.PlaySoundSimple(pPhotoAudio, transform, false);
        yield return new WaitForEndOfFrame();
        MakePhotoPreview();

        // The frame is in GUI coordinates (y from the top); ReadPixels counts y from the bottom and
        // reads only inside the screen, so the frame is flipped and cut to the screen.
        Rect vRead = Rect.MinMaxRect(Mathf.Clamp(pPhotoRect.xMin, 0, Screen.width), Mathf.Clamp(Screen.height - pPhotoRect.yMax, 0, Screen.height), Mathf.Clamp(pPhotoRect.xMax, 0, Screen.width), Mathf.Clamp(Screen.height - pPhotoRect.yMin, 0, Screen.height));
        // Create a texture the size of the photo frame, RGB24 format
        Texture2D tex = new Texture2D((int)vRead.width, (int)vRead.height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect((int)vRead.xMin, (int)vRead.yMin, (int)vRead.width, (int)vRead.height), 0, 0);
        // The original screen read is replaced by the stamped copy and released below, since
        // StampPhoto returns a new texture.
        tex.Apply();

        Texture2D vShot = tex;
        tex = StampPhoto(tex);
        Destroy(vShot);

        // Encode texture into PNG
        byte[] screenshot = tex.EncodeToPNG();
        Destroy(tex);

        string _data = System.Convert.ToBase64String(screenshot);
        // The single quotes make the data URL a JavaScript string literal inside the evaluated
        // code.
        string url = "'data:image/png;base64," + _data + "'";
        Application.ExternalEval("var url = " + url + ";");
        Application.ExternalEval("window.open(url);");

        // Lets the preview frame be drawn again.
        pHideTarget = false;
    }

    #endregion

    /// <summary>
    /// Draws the tool window's contents, in coordinates relative to the window.
    /// </summary>
    void ToolsWindow(int windowID)
    {
        // Only the top 20 pixels act as the drag handle.
        GUI.DragWindow(new Rect(0, 0, pToolsRect.width, 20));

        float vMargin = 5;
        // Splits 280 pixels among the icons, leaving a margin per icon. Six icons give (280 − 30)
        // / 6 ≈ 41.7 pixels each.
        float vTextureSize = (280 - vMargin * pIcons.Length) / pIcons.Length;
        // Tools.....

        List<string> vMerge = new List<string> { "paint", "texture", "fill", "pipette", "move", "zoom" };

        for (int i = 0; i < pIcons.Length; i++)
        {
            // The current mode is drawn as a plain image instead of a button, so it cannot be
            // clicked again.
            if (pModes[i] == pMode)
            {
                GUI.DrawTexture(new Rect(10 + (vTextureSize + vMargin) * i, 20, vTextureSize, vTextureSize), pIcons[i]);
            }
            else
            {

                if (GUI.Button(new Rect(10 + (vTextureSize + vMargin) * i, 20, vTextureSize, vTextureSize), pIcons[i]))
                {
                    pMode = pModes[i];
                    // Only modes in vMerge become pOldMode. Modes outside it, such as "fillall"
                    // and the admin actions, run once in Update and then return to the last
                    // lasting tool.
                    if (vMerge.Contains(pMode))
                        pOldMode = pMode;
                }
            }
        }

        for (int i = 0; i < pIconsAdmin.Length; i++)
        {
            if (pModesAdmin[i] == pMode)
            {
                // Admin icons are laid out from the window's right edge toward the left, at y =
                // 500.
                GUI.DrawTexture(new Rect(pToolsRect.width - vTextureSize - 10 - (vTextureSize + vMargin) * i, 500, vTextureSize, vTextureSize), pIconsAdmin[i]);
            }
            else
            {

                if (GUI.Button(new Rect(pToolsRect.width - vTextureSize - 10 - (vTextureSize + vMargin) * i, 500, vTextureSize, vTextureSize), pIconsAdmin[i]))
                {
                    pMode = pModesAdmin[i];
                    if (vMerge.Contains(pMode))
                        pOldMode = pMode;
                }
            }
        }

        // .....Tools....


        // Texture brushes ....

        scrollPosition = GUI.BeginScrollView(new Rect(10, 60, pToolsRect.width - 20, 80), scrollPosition, new Rect(0, 170, pBrushes.Length * (50 + vMargin), 50), true, false);

        // The brush strip scrolls sideways, and its horizontal scrollbar is always shown.
        for (int i = 0; i < pBrushes.Length; i++)
        {

            if (GUI.Button(new Rect((50 + vMargin) * i, 180, 50, 50), pBrushes[i]))
            {
                // pBrush is set to the raw brush, and pOldBrushSize = −1 makes Update rebuild it
                // at the current size and angle on the next frame. The rebuild does not destroy
                // it, because it equals pBrushChosen.
                pBrush = pBrushChosen = pBrushes[i];
                pOldBrushSize = -1;
                pMode = "paint";
            }
        }


        GUI.EndScrollView();

        // .... Texture brushes

        GUI.Box(new Rect(10, 150, pToolsRect.width - 20, pToolsRect.width - 100), string.Empty);

        // The brush preview is tinted with the picked colour, with opacity equal to the strength.
        GUI.color = new Color(pColorPicked.r, pColorPicked.g, pColorPicked.b, pBrushStrength);

        GUI.DrawTexture(new Rect(10 + pToolsRect.width / 2 - pBrush.width / 2, 250 - pBrush.height / 2, pBrush.width, pBrush.height), pBrush);

        GUI.color = Color.white;

        // THE COLOR PICKER

        int vExtra = 40;
        // A repeat button returns true on every frame it is held, so dragging over the palette
        // keeps picking. The x offset inside the 128-pixel square is scaled to palette pixels, so
        // 64 pixels into a 33-pixel palette gives column 16.
        if (StretchButton(new Rect(10, pToolsRect.height - 228 + vExtra, 128, 128), pPalette))
        {
            Vector2 vPos = new Vector2((Event.current.mousePosition.x - 10) / 128, -(Event.current.mousePosition.y - (pToolsRect.height - 228 + vExtra)) / 128);
            pColorPicked = pPalette.GetPixel((int)(vPos.x * pPalette.width), (int)(vPos.y * pPalette.height));
            pR = pColorPicked.r;
            pG = pColorPicked.g;
            pB = pColorPicked.b;
        }

        int vSize = 80;

        // Size runs from 0.1 to 2 times the chosen brush and angle from 0 to 359. Update notices a
        // change and rebuilds pBrush.
        pBrushSize = GUI.HorizontalSlider(new Rect(150, pToolsRect.height - 220 + vExtra, pToolsRect.width - 210, 30), pBrushSize, 0.1f, 2.0f);
        GUI.DrawTexture(new Rect(250, pToolsRect.height - 220 + 50 - 10, vSize, vSize), pTexSize);

        pBrushStrength = GUI.HorizontalSlider(new Rect(150, pToolsRect.height - 170 + vExtra, pToolsRect.width - 210, 30), pBrushStrength, 0.1f, 1f);
        GUI.DrawTexture(new Rect(250, pToolsRect.height - 170 + 50 - 10, vSize, vSize), pTexStrength);

        pBrushRot = GUI.HorizontalSlider(new Rect(150, pToolsRect.height - 120 + vExtra, pToolsRect.width - 210, 30), pBrushRot, 0, 359);
        GUI.DrawTexture(new Rect(250, pToolsRect.height - 120 + 50 - 10, vSize, vSize), pTexRotation);

        // With the full palette, the colour is rebuilt from the sliders on every GUI event, and
        // its alpha follows the brush strength.
        if (pIsFullPalette)
        {
            GUI.color = Color.red;
            pR = GUI.HorizontalSlider(new Rect(10, pToolsRect.height - 60, 128, 10), pR, 0, 1);
            GUI.color = Color.green;
            pG = GUI.HorizontalSlider(new Rect(10, pToolsRect.height - 40, 128, 10), pG, 0, 1);
            GUI.color = Color.blue;
            pB = GUI.HorizontalSlider(new Rect(10, pToolsRect.height - 20, 128, 10), pB, 0, 1);
            GUI.color = Color.white;
            pColorPicked = new Color(pR, pG, pB, pBrushStrength);
        }

        // .. THE COLOR PICKER
    }

    /// <summary>
    /// Draws the texture and lays an invisible repeat button over it, which returns true on every
    /// frame it is held.
    /// </summary>
    bool StretchButton(Rect nRect, Texture2D nTex)
    {
        GUI.DrawTexture(nRect, nTex);
        return GUI.RepeatButton(nRect, string.Empty, "Tab");
    }

    #region SendData

    /// <summary>
    /// Encodes the image as PNG and logs each byte's decimal value, written with no separator.
    /// Nothing is stored.
    /// </summary>
    public void SaveImageToPrefs()
    {
        byte[] vSaveImg = pTexture.EncodeToPNG();

        string vImgSave = string.Empty;
        for (int i = 0; i < vSaveImg.Length; i++)
        {
            vImgSave += vSaveImg[i];

        }

        Debug.Log(vImgSave);
    }


    /// <summary>
    /// Splits the string on commas and decodes each non-empty piece into the pixel at the same
    /// index. Pixels with no piece keep the default all-zero colour. The string must hold at most
    /// width × height pieces.
    /// </summary>
    public Color[] GetImageFromPrefs(string vDatum)
    {
        string[] vSave = vDatum.Split(',');
        Color[] vColor = new Color[pTexture.width * pTexture.height];


        for (int i = 0; i < vSave.Length; i++)
        {
            if (vSave[i] != string.Empty)
                vColor[i] = AlphabetToColor(vSave[i]);
        }

        return vColor;
    }

    public static Color StringToColor(string nStr)
    {
        // A fixed en-US culture makes "." the decimal separator whatever the device's locale.
        // "0.50;0.25;1.00;1" parses to (0.5, 0.25, 1, 1).
        CultureInfo vCulture = new CultureInfo("en-US");

        string[] vSplit = nStr.Split(';');
        return new Color(float.Parse(vSplit[0], vCulture), float.Parse(vSplit[1], vCulture), float.Parse(vSplit[2], vCulture), float.Parse(vSplit[3], vCulture));
    }

    public static string ColorToString(Color nCol)
    {
        CultureInfo vCulture = new CultureInfo("en-US");

        // Writes two decimals per channel and always 1 as alpha, so red becomes
        // "1.00;0.00;0.00;1".
        return string.Empty + nCol.r.ToString("F2", vCulture) + ";" + nCol.g.ToString("F2", vCulture) + ";" + nCol.b.ToString("F2", vCulture) + ";1";
    }

    /// <summary>
    /// Maps each channel to one letter, with the index equal to channel × 255 / 10, truncated. 1.0
    /// gives 25.5, so 'Z', and 0.5 gives 12.75, so 'M'. Alpha is dropped.
    /// </summary>
    string ColorToAlphabet(Color color)
    {
        char[] c = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
        return c[(int)(color.r * 255 / 10)] + string.Empty + c[(int)(color.g * 255 / 10)] + string.Empty + c[(int)(color.b * 255 / 10)];
    }

    /// <summary>
    /// Decodes letters back into channels in order: 'M' gives 12 × 10 / 255 ≈ 0.47, so encoding and
    /// decoding lose up to about 0.04 per channel. A fourth letter sets alpha, and each character
    /// is logged.
    /// </summary>
    Color AlphabetToColor(string nColorStr)
    {
        string vString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        Debug.Log(nColorStr + ">");
        Color vCol = Color.white;
        for (int j = 0; j < nColorStr.Length; j++)
        {
            Debug.Log(nColorStr[j] + ":");
            for (int i = 0; i < vString.Length; i++)
            {
                if (nColorStr[j] == vString[i])
                {
                    // The letter's index times 10, out of 255, is written into channel j, in order
                    // r, g, b, a. Characters that match no letter leave that channel white.
                    vCol[j] = i * 10 / 255f;
                }
            }
        }

        return vCol;
    }

    void UnityColorTo255(Color color)
    {
    }

    /// <summary>
    /// Writes each byte channel as two uppercase hex digits and drops alpha, so (255, 128, 0)
    /// becomes "FF8000". A Color argument converts to Color32 on the way in.
    /// </summary>
    string ColorToHex(Color32 color)
    {
        string hex =
        color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        Debug.Log(hex);
        return hex;
    }

    /// <summary>
    /// Needs six hex digits with no leading '#', and alpha is always 255. "FF8000" gives about (1,
    /// 0.502, 0, 1).
    /// </summary>
    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    #endregion

    #region PHP Stuff

    /// <summary>
    /// Asks the server for the player's info by name. The reply is only logged.
    /// </summary>
    void GetInfo()
    {
        WWWForm vForm = new WWWForm();

        vForm.AddField("action", "get");
        vForm.AddField("name", GameScript.gName);

        PHP.Request(vForm, GetInfoReply);
    }

    public void GetInfoReply(WWW nW)
    {
        Debug.Log(nW.text);
    }

    /// <summary>
    /// Downloads the player's stored PNG by name. A random number from 0 to 9999 is added to the
    /// query so a cached copy is not reused.
    /// </summary>
    void GetImage()
    {
        WWWForm vForm = new WWWForm();

        PHP.RequestTexture("http://www.butterfly-game.example/butterfly/upload/" + GameScript.gName + ".png?t=" + Random.Range(0, 10000), ImageGetReply);
    }

    public void ImageGetReply(WWW nW)
    {

        // A null error means the download succeeded. The image must match pTexture's size, since
        // its whole pixel array is copied in.
        if (nW.error == null)
        {
            if (nW.texture != null)
            {
                pTexture.SetPixels(nW.texture.GetPixels());
                pTexture.Apply();
                Debug.Log("image loaded :)");
            }
        }
        else
        {
            Debug.Log("image load failed");
        }
    }

    /// <summary>
    /// Instead of copying pixels, puts the downloaded texture on a cloned material and on each
    /// child's first material, then points pTexture at it. The undo slots and the revert copy keep
    /// the sizes set in Start.
    /// </summary>
    public void ImageGetReplyNew(WWW nW)
    {

        if (nW.error == null)
        {
            if (nW.texture != null)
            {

                renderer.material = Instantiate(renderer.material) as Material;
                renderer.material.SetTexture("_MainTex", nW.texture);

                foreach (Transform vChild in transform)
                {
                    if (vChild.renderer != null)
                        vChild.renderer.materials[0].SetTexture("_MainTex", nW.texture);
                }

                pTexture = (Texture2D)renderer.material.GetTexture("_MainTex");

                pTexture.Apply();
                Debug.Log("image loaded :)");
            }
        }
        else
        {
            Debug.Log("image load failed");
        }
    }

    /// <summary>
    /// Sends a "keep" request with the player's name; Update calls it every 540 seconds.
    /// </summary>
    void KeepImage()
    {
        WWWForm vForm = new WWWForm();
        vForm.AddField("action", "keep");
        vForm.AddField("name", GameScript.gName);

        PHP.Request(vForm, KeepImageReply);
    }

    public void KeepImageReply(WWW nW)
    {
        Debug.Log("Image keep updated");
    }
    /// <summary>
    /// Uploads the image as a multipart form: the PNG is the "file" part, named after the player,
    /// with the FPS text and the name as fields.
    /// </summary>
    void SaveImage()
    {
        byte[] vSave = pTexture.EncodeToPNG();

        WWWForm vForm = new WWWForm();

        vForm.AddField("action", "save");
        vForm.AddField("fps", pFPS);
        vForm.AddBinaryData("file", vSave, GameScript.gName + ".png", "image/png");
        vForm.AddField("name", GameScript.gName);

        PHP.Request(vForm, ImageSavedReply);
    }

    /// <summary>
    /// Once the upload replies, an empty state is submitted through MUSScript and the server text
    /// is logged.
    /// </summary>
    public void ImageSavedReply(WWW nW)
    {
        MUSScript.SubmitState(string.Empty);
        Debug.Log("Image Saved tha noo: " + nW.text);
    }


    #endregion
}
