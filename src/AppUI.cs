/*
 * Runs a page-colouring screen. It scales a background image, a page area and strips of palette,
 * colour and command buttons from fixed background-pixel coordinates, turns clicks or taps on the
 * page into flood-fill requests, and carries out page, erase, print, about and quit commands.
 * Update rebuilds every layout rectangle when the screen size changes, then handles fill input and
 * passes events to the zoom controller. OnGUI draws the screen and resolves button presses from
 * the rectangles Update built. Start must run first, since it caches the sibling components and
 * button images and loads the first page.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AppUI : MonoBehaviour
{

    /// <summary>
    /// Its pixel size defines the coordinate space of every hard-coded layout number below; each is
    /// divided by this width or height and multiplied by appRect's size.
    /// </summary>
    public Texture backgroundTexture;
    public Texture2D pageAntiAliasedTexture;

    Texture2D fillTexture;

    /// <summary>
    /// Loaded once in Start and handed to the plane-fill component by doErase.
    /// </summary>
    Texture2D emptyTexture;

    TextureFloodFill floodFillComp;
    PopupUI popupUIComp;
    CursorController cursorControllerComp;
    PageZoomController pageZoomController;
    PlaneFillComponent planeFillComponent;
    GameObject backgroundObj;
    BackgroundComponent bgComponent;
    SoundsController soundsContr;

    /// <summary>
    /// Reached through MeshRenderer.material, so it is this renderer's own material instance. Its
    /// mainTexture is the current page image: setPageNumber swaps it, and processFloodFillEvent
    /// reads it for the page size and fill rules.
    /// </summary>
    Material pageAntiAliasedMaterial;

    /// <summary>
    /// The four palette and colour arrays and their position arrays are parallel: index i in each
    /// refers to the same button.
    /// </summary>
    Texture2D[] paletteButtons;
    Texture2D[] paletteSelButtons;
    /// <summary>
    /// Starts on the second palette, and Start builds the colour buttons from it. pressedPalette is
    /// -1 while no palette press is pending.
    /// </summary>
    int selectedPalette = 1;
    int pressedPalette = -1;
    Rect[] paletteButtonsPosition;

    /// <summary>
    /// The indexes are shared with uiSelButtons and uiButtonsPosition: 0 previous page, 1 next
    /// page, 2 quit, 3 clear, 4 print, 5 about. OnGUI dispatches on these numbers.
    /// </summary>
    Texture2D[] uiButtons;
    Texture2D[] uiSelButtons;
    Rect[] uiButtonsPosition;

    /// <summary>
    /// These fields make a press-then-release click. selectedUIButton is the armed button or -1,
    /// and selectedUIButtonMouseOver says whether the pointer is still over it.
    /// skipUIButtonSelection blocks arming for a press that began off every button.
    /// </summary>
    private bool selectedUIButtonMouseOver = true;
    private bool skipUIButtonSelection = false;
    private int selectedUIButton = -1;

    Texture2D[] zoomInButtons;
    Texture2D[] zoomOutButtons;

    /// <summary>
    /// Pages run from minPageNumber to maxPageNumber and wrap at both ends.
    /// </summary>
    int currentPageNumber;
    int minPageNumber;
    int maxPageNumber;

    Texture2D pageNumberTexture;
    Rect pageNumberPosition;

    /// <summary>
    /// Colours of the filled version of the current page, read once per page load and passed to
    /// every flood fill.
    /// </summary>
    Texture2D filledTexture;
    Color[] filledTextureColors;

    /// <summary>
    /// Copied from the main camera at each resize, before any zoom changes the camera; other
    /// components read it through the getter.
    /// </summary>
    float cameraMaxOrthographicSize;

    /// <summary>
    /// Zero never equals a real screen size, so the first Update always computes the layout.
    /// </summary>
    int screenWidthPrev = 0;
    int screenHeightPrev = 0;
    /// <summary>
    /// All three rectangles use GUI coordinates, with the origin at the top left. appRect is the
    /// drawn background, pageRect the tappable page area, and visPageRect the area captured for
    /// printing.
    /// </summary>
    Rect appRect;
    Rect pageRect;
    Rect visPageRect;

    /// <summary>
    /// Stays set after a popup closes until every finger is lifted, so the tap that closed the
    /// popup doesn't also fill the page.
    /// </summary>
    bool popupWasVisible = false;

    /// <summary>
    /// Holds the last fill start point in GUI coordinates (y flipped); it is public so other
    /// components can read it.
    /// </summary>
    public Vector2 ffTargetPoint;
    /// <summary>
    /// (-1, -1) means no pending touch. On devices a fill starts from here only after the finger
    /// lifts.
    /// </summary>
    Vector2 ffTouchPos = new Vector2(-1, -1);

    Texture2D[] colorButtons;
    Texture2D[] colorSelButtons;
    /// <summary>
    /// Holds the 28 colours of the current palette. selectedColorObj is the entry at selectedColor,
    /// and flood fills paint with it.
    /// </summary>
    Color[] colorObjects;
    int selectedColor = 0;
    Rect[] colorButtonsPosition;
    int pressedColor = -1;
    Color selectedColorObj = Color.black;

    [DllImport("UnityLib32")]
    private static extern void doPrintImage(int pageNum, System.IntPtr imageColors, int imageBytesCount, int imageWidth, int imageHeight);

    void Start()
    {
        // Settings is initialised first because the platform checks below and the layout in Update
        // depend on it.
        Settings.init();

        floodFillComp = GetComponent<TextureFloodFill>();
        popupUIComp = GetComponent<PopupUI>();
        cursorControllerComp = GetComponent<CursorController>();
        // The cursor controller must be ready before updateColorButtons runs, since that ends in
        // selectColor, which sets the brush cursor colour.
        cursorControllerComp.init();
        pageZoomController = GetComponent<PageZoomController>();

        GameObject fillPlane = GameObject.Find("PlaneFill");
        planeFillComponent = fillPlane.GetComponent<PlaneFillComponent>();

        backgroundObj = GameObject.Find("PlaneBackground");
        bgComponent = backgroundObj.GetComponent<BackgroundComponent>();

        GameObject soundsObject = GameObject.Find("cbook_sound");
        soundsContr = soundsObject.GetComponent<SoundsController>();

        GameObject pageAntiAliasedPlane = GameObject.Find("PlanePageAntialiased");
        MeshRenderer mr = pageAntiAliasedPlane.GetComponent<MeshRenderer>();
        pageAntiAliasedMaterial = mr.material;

        // Palette images follow a fixed naming: p1…p8, with a _sel variant drawn for the selected
        // or pressed palette.
        emptyTexture = Resources.Load<Texture2D>("Pages/empty");

        paletteButtons = new Texture2D[8];
       
        paletteButtons[0] = Resources.Load<Texture2D>("ColoringPalettes/p1");
        paletteButtons[1] = Resources.Load<Texture2D>("ColoringPalettes/p2");
        paletteButtons[2] = Resources.Load<Texture2D>("ColoringPalettes/p3");
        paletteButtons[3] = Resources.Load<Texture2D>("ColoringPalettes/p4");
        paletteButtons[4] = Resources.Load<Texture2D>("ColoringPalettes/p5");
        paletteButtons[5] = Resources.Load<Texture2D>("ColoringPalettes/p6");
        paletteButtons[6] = Resources.Load<Texture2D>("ColoringPalettes/p7");
        paletteButtons[7] = Resources.Load<Texture2D>("ColoringPalettes/p8");

        paletteSelButtons = new Texture2D[8];
        paletteSelButtons[0] = Resources.Load<Texture2D>("ColoringPalettes/p1_sel");
        paletteSelButtons[1] = Resources.Load<Texture2D>("ColoringPalettes/p2_sel");
        paletteSelButtons[2] = Resources.Load<Texture2D>("ColoringPalettes/p3_sel");
        paletteSelButtons[3] = Resources.Load<Texture2D>("ColoringPalettes/p4_sel");
        paletteSelButtons[4] = Resources.Load<Texture2D>("ColoringPalettes/p5_sel");
        paletteSelButtons[5] = Resources.Load<Texture2D>("ColoringPalettes/p6_sel");
        paletteSelButtons[6] = Resources.Load<Texture2D>("ColoringPalettes/p7_sel");
        paletteSelButtons[7] = Resources.Load<Texture2D>("ColoringPalettes/p8_sel");

        // Palette positions are only allocated here; the first Update fills them.
        paletteButtonsPosition = new Rect[8];

        // Builds the colour arrays for selectedPalette (1). selectedColor is 0 at this point, so
        // the first colour becomes the brush colour.
        updateColorButtons();
        selectedColor = 0;
        pressedColor = -1;
        selectedColorObj = colorObjects[0];

        uiButtons = new Texture2D[6];
        uiButtons[0] = Resources.Load<Texture2D>("OtherButtons/prev_up");
        uiButtons[1] = Resources.Load<Texture2D>("OtherButtons/next_up");
        uiButtons[2] = Resources.Load<Texture2D>("OtherButtons/quit_up");
        uiButtons[3] = Resources.Load<Texture2D>("OtherButtons/clear_up");
        // The print image is loaded only on desktop. Elsewhere slot 4 stays null, and OnGUI skips
        // index 4 on devices.
        if (Settings.isDesktopPlatform())
        {
            uiButtons[4] = Resources.Load<Texture2D>("OtherButtons/print_up");
        }
        uiButtons[5] = Resources.Load<Texture2D>("OtherButtons/info_up");

        uiSelButtons = new Texture2D[6];
        uiSelButtons[0] = Resources.Load<Texture2D>("OtherButtons/prev_dn");
        uiSelButtons[1] = Resources.Load<Texture2D>("OtherButtons/next_dn");
        uiSelButtons[2] = Resources.Load<Texture2D>("OtherButtons/quit_dn");
        uiSelButtons[3] = Resources.Load<Texture2D>("OtherButtons/clear_dn");
        if (Settings.isDesktopPlatform())
        {
            uiSelButtons[4] = Resources.Load<Texture2D>("OtherButtons/print_dn");
        }
        uiSelButtons[5] = Resources.Load<Texture2D>("OtherButtons/info_dn");

        uiButtonsPosition = new Rect[6];

        selectedUIButton = -1;
        selectedUIButtonMouseOver = true;

        // This placeholder is unloaded again by setPageNumber, which loads the image for the real
        // page.
        pageNumberTexture = Resources.Load<Texture2D>("PageNumbers/01");
        pageNumberPosition = new Rect();
        currentPageNumber = 1;
        minPageNumber = 1;
        // setPageNumber loads page 1's outline, filled image and number image, and tells the
        // background component which page is shown.
        maxPageNumber = 26;
        setPageNumber(currentPageNumber);
    }

    /// <summary>
    /// Returns the camera size recorded at the last resize, not the current zoomed size.
    /// </summary>
    public float getCameraMaxOrthographicSize()
    {
        return this.cameraMaxOrthographicSize;
    }
    /// <summary>
    /// Returned in GUI coordinates (top-left origin), as last computed by Update.
    /// </summary>
    public Rect getPageRect()
    {
        return this.pageRect;
    }
    public Rect getVisiblePageRect()
    {
        return this.visPageRect;
    }

    /// <summary>
    /// Runs the layout only on a size change, then handles fill input every frame and lets the zoom
    /// controller handle its events after the fill check.
    /// </summary>
    void Update()
    {
        if (screenWidthPrev != Screen.width || screenHeightPrev != Screen.height) // recalculate positions of GUI elements
        {
            cameraMaxOrthographicSize = Camera.main.orthographicSize;

            screenWidthPrev = Screen.width;
            screenHeightPrev = Screen.height;

            this.appRect = new Rect();

            // Letterboxing example: for a 1024×768 background on a 1920×1080 screen, the aspect is
            // 0.75 and the height 1440, which exceeds 1080. Height becomes 1080, width 1440, x 240
            // and y 0.
            if (Settings.aspectRatio)
            {
                // Correct resizing of background to keep aspect ratio
                float backgroundAspect = (float)backgroundTexture.height / (float)backgroundTexture.width;

                appRect.width = Screen.width;
                appRect.height = (int)(appRect.width * backgroundAspect);

                if (appRect.height > Screen.height)
                {
                    appRect.height = Screen.height;
                    appRect.width = (int)(appRect.height / backgroundAspect);
                }

                appRect.x = (int)((Screen.width - appRect.width) / 2);
                appRect.y = (int)((Screen.height - appRect.height) / 2);

            }
            else
            {
                appRect.x = 0;
                appRect.y = 0;
                appRect.width = Screen.width;
                appRect.height = Screen.height;
            }

            // The page frame sits at 88,88, sized 848×591 in background pixels. It is converted to
            // screen pixels the same way as every button.
            this.pageRect = new Rect();
            pageRect.x = 88;
            pageRect.y = 88;
            pageRect.width = 848;
            pageRect.height = 591;
            pageRect.x = appRect.x + pageRect.x / backgroundTexture.width * appRect.width;
            pageRect.y = appRect.y + pageRect.y / backgroundTexture.height * appRect.height;
            pageRect.width = pageRect.width / backgroundTexture.width * appRect.width;
            pageRect.height = pageRect.height / backgroundTexture.height * appRect.height;

            // The print capture area starts two background pixels further in, and its size comes
            // from Settings.
            this.visPageRect = new Rect();
            visPageRect.x = 90;
            visPageRect.y = 90;
            visPageRect.width = Settings.pageWidth;
            visPageRect.height = Settings.pageHeight;
            visPageRect.x = appRect.x + visPageRect.x / backgroundTexture.width * appRect.width;
            visPageRect.y = appRect.y + visPageRect.y / backgroundTexture.height * appRect.height;
            visPageRect.width = visPageRect.width / backgroundTexture.width * appRect.width;
            visPageRect.height = visPageRect.height / backgroundTexture.height * appRect.height;


            GameObject bgFillPlane = GameObject.Find("PlaneFill");
            GameObject pageAntiAliasedPlane = GameObject.Find("PlanePageAntialiased");

            // A Unity plane mesh is 10 units across, so a scale of orthographicSize*2/10 makes the
            // plane fill the camera's height. The steps below shrink it to the fraction of the
            // screen that pageRect covers.
            Vector3 backgroundScale = backgroundObj.transform.localScale;
            // set vertical resizing (based on height)
            backgroundScale.z = (Camera.main.orthographicSize * 2) / 10;
            // set horizontal resizing (based on width)
            backgroundScale.x = ((backgroundScale.z / Screen.height) * Screen.width);
            // set fit on page height
            backgroundScale.z = ((pageRect.height / Screen.height)) * backgroundScale.z;
            // set fit on page width
            backgroundScale.x = (pageRect.width / Screen.width) * backgroundScale.x;

            // All three planes get the same scale so the background, fill and anti-aliased layers
            // line up pixel for pixel.
            backgroundObj.transform.localScale = backgroundScale;
            bgFillPlane.transform.localScale = backgroundScale;
            pageAntiAliasedPlane.transform.localScale = backgroundScale;
            
            // Calculate GUI elements positions (GL coordinates) as in landscape format of images

            paletteButtonsPosition[0] = getButtonPosition(144, 12, "palette");
            // Palettes are in one row at y 12, four on the left and four on the right, 74
            // background pixels apart.
            paletteButtonsPosition[1] = getButtonPosition(218, 12, "palette");
            paletteButtonsPosition[2] = getButtonPosition(292, 12, "palette");
            paletteButtonsPosition[3] = getButtonPosition(366, 12, "palette");
            paletteButtonsPosition[4] = getButtonPosition(597, 12, "palette");
            paletteButtonsPosition[5] = getButtonPosition(671, 12, "palette");
            paletteButtonsPosition[6] = getButtonPosition(745, 12, "palette");
            paletteButtonsPosition[7] = getButtonPosition(819, 12, "palette");

            // Colour buttons are 65 pixels apart. Indexes 0–9 run down the left column, 10–13 and
            // 14–18 run along the bottom on either side of the page controls, and 19–27 run up the
            // right column.
            colorButtonsPosition = new Rect[28];

            colorButtonsPosition[0] = getButtonPosition(13, 109, "color");
            colorButtonsPosition[1] = getButtonPosition(13, 174, "color");
            colorButtonsPosition[2] = getButtonPosition(13, 239, "color");
            colorButtonsPosition[3] = getButtonPosition(13, 304, "color");
            colorButtonsPosition[4] = getButtonPosition(13, 369, "color");
            colorButtonsPosition[5] = getButtonPosition(13, 434, "color");
            colorButtonsPosition[6] = getButtonPosition(13, 499, "color");
            colorButtonsPosition[7] = getButtonPosition(13, 564, "color");
            colorButtonsPosition[8] = getButtonPosition(13, 629, "color");
            colorButtonsPosition[9] = getButtonPosition(13, 694, "color");
            colorButtonsPosition[10] = getButtonPosition(78, 694, "color");
            colorButtonsPosition[11] = getButtonPosition(143, 694, "color");
            colorButtonsPosition[12] = getButtonPosition(208, 694, "color");
            colorButtonsPosition[13] = getButtonPosition(273, 694, "color");
            colorButtonsPosition[14] = getButtonPosition(687, 694, "color");
            colorButtonsPosition[15] = getButtonPosition(752, 694, "color");
            colorButtonsPosition[16] = getButtonPosition(817, 694, "color");
            colorButtonsPosition[17] = getButtonPosition(882, 694, "color");
            colorButtonsPosition[18] = getButtonPosition(947, 694, "color");
            colorButtonsPosition[19] = getButtonPosition(947, 629, "color");
            colorButtonsPosition[20] = getButtonPosition(947, 564, "color");
            colorButtonsPosition[21] = getButtonPosition(947, 499, "color");
            colorButtonsPosition[22] = getButtonPosition(947, 434, "color");
            colorButtonsPosition[23] = getButtonPosition(947, 369, "color");
            colorButtonsPosition[24] = getButtonPosition(947, 304, "color");
            colorButtonsPosition[25] = getButtonPosition(947, 239, "color");
            colorButtonsPosition[26] = getButtonPosition(947, 174, "color");
            colorButtonsPosition[27] = getButtonPosition(947, 109, "color");

            // Slot indexes match uiButtons. Quit and about pass their own 128×64 size; the others
            // take the defaults in getButtonPosition.
            uiButtonsPosition[0] = getButtonPosition(343, 694, "page_button");
            uiButtonsPosition[1] = getButtonPosition(617, 694, "page_button");
            uiButtonsPosition[2] = getButtonPosition(6, 13, "quit", 128, 64);
            uiButtonsPosition[3] = getButtonPosition(513, 15, "erase");
            uiButtonsPosition[4] = getButtonPosition(447, 15, "print_zoom");
            uiButtonsPosition[5] = getButtonPosition(890, 13, "about", 128, 64);

            pageNumberPosition = getButtonPosition(414, 701, "page_number", 196, 48);

            // The zoom, popup and cursor components are told only after every rectangle here has
            // been rebuilt, because they may read them.
            pageZoomController.updateGUIPos();
            popupUIComp.updateGUIPos(appRect);

            cursorControllerComp.onScreenResize();
        }

        // flood fill event handling

        processFloodFillEvent();

        // Handle camera movement

        pageZoomController.handleEvents();

    }

    /// <summary>
    /// Starts at most one flood fill per frame, from a desktop mouse press or a device tap on the
    /// page. The fill runs only when no popup blocks input, no fill is already running, the pixel
    /// is not already the selected colour, and the fill component allows a fill there.
    /// </summary>
    private void processFloodFillEvent()
    {
        // While a popup is up, any touch is ignored and the flag is raised.
        if (popupUIComp.isPopupVisible())
        {
            popupWasVisible = true;
            return;
        }
        if (popupWasVisible)
        {
            // Waits for every finger to lift after a popup closes. Otherwise the release of the
            // closing tap would arrive as a fill tap.
            if (Input.touches.Length > 0)
            {
                return;
            }
            popupWasVisible = false;
        }

        // (-1, -1) means no fill request this frame.
        Vector2 ffPos = new Vector2(-1, -1);

        if (Settings.isDesktopPlatform())
        {
            if (Input.GetMouseButtonDown(0))
            {
                ffPos = Input.mousePosition;

            }
        } else
        {
            // On devices a single finger only records its position. A pinch or pan moves the zoom
            // controller, so no position is recorded while it is working.
            if (Input.touches.Length == 1 && !pageZoomController.isWorking())
            {
                ffTouchPos = Input.touches[0].position;
            }
            // The fill fires on the frame when all fingers are up. It is dropped if the zoom
            // controller became busy in the meantime, and the sentinel is restored either way.
            if (Input.touches.Length == 0)
            {
                if (ffTouchPos.x != -1 && !pageZoomController.isWorking())
                {
                    ffPos.x = ffTouchPos.x;
                    ffPos.y = ffTouchPos.y;
                }
                ffTouchPos.x = -1;
                ffTouchPos.y = -1;
            }
        }

        // screenPos is only used for the page hit-test against the top-left-origin pageRect. The
        // world conversion below uses the unflipped ffPos, whose origin is at the bottom left like
        // the camera's.
        Texture2D tex = (Texture2D)pageAntiAliasedMaterial.mainTexture;
        Vector2 screenPos = ffPos;
        // transform point 0 is in lower left corner
        screenPos.y = Screen.height - screenPos.y;

        // The x check rejects the no-request sentinel; its flipped y would be Screen.height + 1.
        if (tex != null && screenPos.x != -1 && pageRect.Contains(screenPos) && !planeFillComponent.isProcessingFill)
        {
            // In world units, the orthographic camera shows orthographicSize*2 in height, and the
            // width follows from the screen aspect.
            float scaledScreenHeight = Camera.main.orthographicSize * 2;
            float scaledScreenWidth = scaledScreenHeight * ((float)Screen.width / (float)Screen.height);
            Vector2 worldPos = new Vector2();

            // Screen fraction minus 0.5 gives an offset from the camera centre, so a click at
            // mid-screen maps to the camera's own position.
            worldPos.x = (float)(Camera.main.transform.position.x + ((ffPos.x / Screen.width) - 0.5) * scaledScreenWidth);
            worldPos.y = (float)(Camera.main.transform.position.y + ((ffPos.y / Screen.height) - 0.5) * scaledScreenHeight);
            // Dividing by the plane's world size (scale × 10) gives −0.5…0.5 across the page, and
            // +0.5 shifts that to 0…1 before scaling to texels. For example, world x 0 on a
            // 1000-wide texture gives x 500.
            int x = (int)((worldPos.x / (bgComponent.transform.localScale.x * 10) + 0.5) * tex.width);
            int y = (int)((worldPos.y / (bgComponent.transform.localScale.z * 10) + 0.5) * tex.height);

            // The pixel comes from the background component's page data, which holds the colours
            // painted so far.
            Color pixel = bgComponent.getPixel(x, y);

            // if color of filling is selected color - no need to fill
            if (isSelectedColor(pixel))
            {
                return;
            }

            // The fill component decides from the page outline whether this texel may start a
            // fill.
            if (!floodFillComp.isAllowedFill(tex, x, y))
            {
                return;
            }

            // Stored before the fill starts so other components can read where it began.
            ffTargetPoint = screenPos;
            floodFillComp.doFloodFillFromPoint(tex, filledTexture,
                filledTextureColors, x, y, selectedColorObj);
        }
    }

    /// <summary>
    /// Checks up to the first two touches against pageRect, after flipping y to GUI coordinates.
    /// With no touches it returns true.
    /// </summary>
    public bool touchesAreInsideThePage()
    {
        for (int i = 1; i <= 2; i++)
        {
            if (Input.touches.Length >= i)
            {
                Vector2 screenPos = Input.touches[i - 1].position;
                // transform point 0 is in lower left corner
                screenPos.y = Screen.height - screenPos.y;

                if (!pageRect.Contains(screenPos))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Converts a rectangle given in background-texture pixels to screen pixels inside appRect. A
    /// width of 0 picks the default size for the button type.
    /// </summary>
    public Rect getButtonPosition(int x, int y, string buttonType, int width = 0, int height = 0)
    {
        Rect r = new Rect();
        r.x = x;
        r.y = y;
        r.width = width;
        r.height = height;

        // The height is only defaulted together with the width, so a caller that gives a width
        // must also give a height.
        if (r.width == 0)
        {
            if (buttonType == "palette")
            {
                r.width = 60;
                r.height = 65;
            }
            else if (buttonType == "color")
            {
                r.width = 64;
                r.height = 64;
            } else if (buttonType == "page_button" || buttonType == "erase" || buttonType == "print_zoom")
            {
                r.width = 64;
                r.height = 60;
            }
        }

        // Example: with a 1024-wide background drawn 1440 wide from x 240, the palette at x 144
        // lands at 240 + 144/1024·1440 = 442.5.
        r.x = appRect.x + (r.x / backgroundTexture.width) * appRect.width;
        r.y = appRect.y + (r.y / backgroundTexture.height) * appRect.height;
        r.width = (r.width / backgroundTexture.width) * appRect.width;
        r.height = (r.height / backgroundTexture.height) * appRect.height;

        return r;
    }

    /// <summary>
    /// On desktop, a mouse outside the window cancels pending palette and colour presses. On other
    /// platforms it always returns false.
    /// </summary>
    private bool isCursorOutside()
    {
        if (Settings.isDesktopPlatform())
        {
            if (Input.mousePosition.x < 0 || Input.mousePosition.x > Screen.width
                || Input.mousePosition.y < 0 || Input.mousePosition.y > Screen.height)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Compares each channel rounded to three decimals, so 0.0981 and 0.0984 both match "0.098".
    /// Tiny float differences between the stored page colour and the palette colour don't prevent a
    /// match.
    /// </summary>
    private bool isSelectedColor(Color color1)
    {
        if (color1.r.ToString("F3") == selectedColorObj.r.ToString("F3")
            && color1.g.ToString("F3") == selectedColorObj.g.ToString("F3")
            && color1.b.ToString("F3") == selectedColorObj.b.ToString("F3")
            && color1.a.ToString("F3") == selectedColorObj.a.ToString("F3"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Palette and colour buttons ignore input while a popup is open or a fill is running. OnGUI
    /// checks this for every button.
    /// </summary>
    public bool mainButtonsDisabled()
    {
        return popupUIComp.isPopupVisible() || planeFillComponent.isProcessingFill;
    }

    /// <summary>
    /// Draws back to front: background, palettes, colours, command buttons, page number, then zoom,
    /// popup and cursor. Later draws appear on top, so the cursor is never hidden.
    /// </summary>
    void OnGUI()
    {

        // Background
        GUI.DrawTexture(new Rect(appRect.x, appRect.y, appRect.width, appRect.height), backgroundTexture);

        // Get mouse events
        Vector2 pos = UtilsUI.getTouchPos();
        // Each position is flipped to GUI coordinates to test against the layout rectangles. x
        // stays -1 when there is no position, which the checks below rely on.
        pos.y = Screen.height - pos.y;
        Vector2 posDown = UtilsUI.getTouchPos("down");
        posDown.y = Screen.height - posDown.y;
        Vector2 posUp = UtilsUI.getTouchPos("up");
        posUp.y = Screen.height - posUp.y;

        // Palettes
        Texture2D buttonTexture;
        for (int i = 0; i < paletteButtons.Length; i++)
        {
            // The selected palette and the one being pressed both show the highlighted image.
            if (i == selectedPalette || i == pressedPalette)
            {
                buttonTexture = paletteSelButtons[i];
            }
            else
            {
                buttonTexture = paletteButtons[i];
            }

            GUI.DrawTexture(paletteButtonsPosition[i], buttonTexture);

            // Palette and colour buttons use press-then-release. pressedPalette holds the pressed
            // button, and the choice is committed only if the release lands on the same button. A
            // popup or a running fill clears any pending press.
            if (mainButtonsDisabled())
            {
                pressedPalette = -1;
            }
            else if (paletteButtonsPosition[i].Contains(posDown))
            {
                pressedPalette = i;
            }
            else if (paletteButtonsPosition[i].Contains(posUp) && i == pressedPalette)
            {
                selectedPalette = pressedPalette;
                pressedPalette = -1;
                // Rebuilds the colour buttons for the new palette, keeping the same colour index,
                // so the brush takes the colour in that slot of the new palette.
                updateColorButtons();
                soundsContr.onColorButtonSelected();
                
            }
        }
        // Any release, or on desktop a pointer outside the window, ends a press that wasn't
        // completed on the same button.
        if (posUp.x != -1 || isCursorOutside())
        {
            pressedPalette = -1;
        }

        // Colors
        for (int i = 0; i < colorButtons.Length; i++)
        {
            if (i == selectedColor || i == pressedColor)
            {
                buttonTexture = colorSelButtons[i];
            }
            else
            {
                buttonTexture = colorButtons[i];
            }

            GUI.DrawTexture(colorButtonsPosition[i], buttonTexture);

            if (mainButtonsDisabled())
            {
                pressedColor = -1;
            }
            else if (colorButtonsPosition[i].Contains(posDown))
            {
                pressedColor = i;
            }
            else if (colorButtonsPosition[i].Contains(posUp) && i == pressedColor)
            {
                selectedColor = pressedColor;
                pressedColor = -1;
                // selectColor updates selectedColorObj and the brush cursor, so the next fill uses
                // the new colour.
                selectColor(i);
                soundsContr.onColorButtonSelected();
            }
        }
        if (posUp.x != -1 || isCursorOutside())
        {
            pressedColor = -1;
        }

        // Simulate mouse up in the case of keyboard use
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.LeftArrow))
        {
            pos.x = uiButtonsPosition[0].x + 3;
            pos.y = uiButtonsPosition[0].y + 3;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.RightArrow))
        {
            pos.x = uiButtonsPosition[1].x + 3;
            pos.y = uiButtonsPosition[1].y + 3;
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            pos.x = uiButtonsPosition[2].x + 3;
            pos.y = uiButtonsPosition[2].y + 3;
        }
        else if (Input.GetKey(KeyCode.I))
        {
            pos.x = uiButtonsPosition[5].x + 3;
            pos.y = uiButtonsPosition[5].y + 3;
        }
        else if (Input.GetKey(KeyCode.P))
        {
            pos.x = uiButtonsPosition[4].x + 3;
            pos.y = uiButtonsPosition[4].y + 3;
        }
        else if (Input.GetKey(KeyCode.C))
        {
            pos.x = uiButtonsPosition[3].x + 3;
            pos.y = uiButtonsPosition[3].y + 3;
        }

        // A release runs the armed button's action, but only if the pointer was still over it.
        // Moving off the button before releasing cancels the click.
        if (pos.x == -1)
        {
            if (selectedUIButtonMouseOver)
            {
                // process mouse click event

                if (selectedUIButton == 0)
                {
                    previousPage();
                }
                else if (selectedUIButton == 1)
                {
                    nextPage();
                }
                else if (selectedUIButton == 2)
                {
                    // Quit
                    Application.Quit();
                }
                else if (selectedUIButton == 3)
                {
                    // Erase
                    doErase();
                }
                else if (selectedUIButton == 4)
                {
                    // Print
                    doPrintZoom();
                } else if (selectedUIButton == 5)
                {
                    // About
                    popupUIComp.showAboutPopup();
                }
            }

            // Every release disarms all buttons and lifts the drag block.
            selectedUIButton = -1;
            selectedUIButtonMouseOver = false;
            skipUIButtonSelection = false;
        }

        for (int i = 0; i < uiButtonsPosition.Length; i++)
        {
            // Devices skip the print button slot entirely; its images are never loaded there.
            if (Settings.isDevicesPlatform() && i == 4)
            {
                continue;
            }

            Texture2D buttonImg;

            // skipUIButtonSelection is set when a press began outside every UI button. It stops a
            // drag from a fill tap onto a button from arming that button, until the release resets
            // it. A running fill is handled below, where quit stays selectable.
            if (popupUIComp.isPopupVisible() || skipUIButtonSelection)
            {
                // main buttons disabled
                buttonImg = uiButtons[i];
            } else if (selectedUIButton == -1 || selectedUIButton == i)
            {
                // selecting buttons
                if (uiButtonsPosition[i].Contains(pos))
                {

                    // While a fill is running, only quit (index 2) can be armed. Others show their
                    // normal image, and an armed button loses its hover, so its release does
                    // nothing.
                    if (!planeFillComponent.isProcessingFill || i == 2)
                    {
                        buttonImg = uiSelButtons[i];
                        selectedUIButton = i;
                        selectedUIButtonMouseOver = true;
                    } else
                    {
                        buttonImg = uiButtons[i];
                        if (selectedUIButton == i)
                        {
                            selectedUIButtonMouseOver = false;
                        }
                    }
                } else
                {
                    // keep for mouse down event
                    buttonImg = uiButtons[i];
                    // Leaving an armed button clears the hover flag but keeps it armed, so coming
                    // back over it before releasing lights it again.
                    if (selectedUIButton == i)
                    {
                        selectedUIButtonMouseOver = false;
                    }
                }
            } else
            {
                buttonImg = uiButtons[i];
            }

            GUI.DrawTexture(uiButtonsPosition[i], buttonImg);
        }

        // A press that armed no command button blocks arming for the rest of that press.
        if (UtilsUI.getTouchState() == "down" && selectedUIButton == -1)
        {
            skipUIButtonSelection = true;
        }

        GUI.DrawTexture(pageNumberPosition, pageNumberTexture);

        // The zoom controller gets the same position, including any keyboard override, for its own
        // buttons.
        pageZoomController.drawGUI(pos);

        popupUIComp.drawGUI();
        cursorControllerComp.drawGUI();
    }

    /// <summary>
    /// Sets the index, the paint colour and the brush cursor together so they stay in step. i must
    /// be a valid index into colorObjects.
    /// </summary>
    private void selectColor(int i)
    {
        selectedColor = i;
        selectedColorObj = colorObjects[selectedColor];

        cursorControllerComp.setBrushCursorColor(selectedColorObj);
    }

    /// <summary>
    /// This renders the main camera off-screen at screen size and reads back only the visible page
    /// area. The pixels are then pinned and passed to the native print library with the page
    /// number. Nothing is done on devices. Any exception is swallowed, so a missing native library
    /// never crashes the UI; the pinned pixels are freed either way.
    /// </summary>
    private void doPrintZoom()
    {
        // Declared before the try so the finally block can free it even if an exception comes
        // before or after Alloc.
        GCHandle pinnedArray = new GCHandle();
        try
        {
            if (Settings.isDesktopPlatform())
            {

                // The camera renders into a screen-sized target, so the GUI-space page rectangle
                // maps one to one onto its pixels.
                int width = Screen.width;
                int height = Screen.height;

                Camera cam = Camera.main;

                RenderTexture rt = new RenderTexture(width, height, 32);
                cam.targetTexture = rt;

                // Because width equals Screen.width, these ratios reduce to visPageRect's own
                // values, cut to whole pixels.
                int x = (int)((visPageRect.x / Screen.width) * width);
                int y = (int)((visPageRect.y / Screen.height) * height);
                int captureWidth = (int)((visPageRect.width / Screen.width) * width);
                int captureHeight = (int)((visPageRect.height / Screen.height) * height);

                Texture2D tex = new Texture2D(captureWidth, captureHeight, TextureFormat.ARGB32, false);
                // ReadPixels reads from RenderTexture.active, so the camera must render into rt
                // and rt must be active before the read.
                cam.Render();

                RenderTexture.active = rt;
                tex.ReadPixels(new Rect(x, y, captureWidth, captureHeight), 0, 0);

                // The camera goes back to the screen and the active target is cleared before rt is
                // destroyed.
                cam.targetTexture = null;
                RenderTexture.active = null;
                Destroy(rt);

                Color[] colors = tex.GetPixels();
                Destroy(tex);

                // The colour array is pinned so its address stays fixed while the native side
                // reads it.
                pinnedArray = GCHandle.Alloc(colors, GCHandleType.Pinned);

                Debug.Log("Send image to printer");

                Printing printing = new Printing();
                printing.pageNum = currentPageNumber;
                printing.imageColors = pinnedArray.AddrOfPinnedObject();
                // The count is the number of Color entries, one per captured pixel.
                printing.imageBytesCount = colors.Length;
                printing.imageWidth = captureWidth;
                printing.imageHeight = captureHeight;
                printing.doPrint();
            }
        }
        catch (System.Exception)
        {
        }
        finally
        {
            if (pinnedArray.IsAllocated)
            {
                pinnedArray.Free();
            }
        }
    }

    /// <summary>
    /// Steps back one page, wrapping from the first page (1) to the last (26).
    /// </summary>
    private void previousPage()
    {

        Debug.Log("prev page");

        if (currentPageNumber > minPageNumber)
        {
            setPageNumber(currentPageNumber - 1);
        } else
        {
            setPageNumber(maxPageNumber);
        }
    }

    /// <summary>
    /// Steps forward one page, wrapping from the last page (26) back to the first.
    /// </summary>
    private void nextPage()
    {

        Debug.Log("next page");

        if (currentPageNumber < maxPageNumber)
        {
            setPageNumber(currentPageNumber + 1);
        } else
        {
            setPageNumber(minPageNumber);
        }
    }

    /// <summary>
    /// Loads every asset for a page and unloads the previous page's. The page number must fit the
    /// padding below: two digits for the number image and four for the page files.
    /// </summary>
    private void setPageNumber(int pageNumber)
    {
        float startTime = Time.realtimeSinceStartup;
        
        currentPageNumber = pageNumber;

        string pageNumStr = currentPageNumber.ToString();

        // PageNumber
        Resources.UnloadAsset(pageNumberTexture);
        // Zero-pads to two digits by dropping as many leading zeros as the number has digits: page
        // 7 gives "07", page 12 gives "12".
        string pageNumStrFilename = "00";
        pageNumStrFilename = pageNumStrFilename.Substring(0, (pageNumStrFilename.Length - pageNumStr.Length));
        pageNumStrFilename = pageNumStrFilename + pageNumStr;
        pageNumberTexture = Resources.Load<Texture2D>("PageNumbers/" + pageNumStrFilename);

        // Anti aliased page
        string pageFilename = "p0000";
        // Same padding to four digits: page 7 gives "p0007", page 26 gives "p0026". The
        // anti-aliased and filled folders use the same name.
        pageFilename = pageFilename.Substring(0, (pageFilename.Length - pageNumStr.Length));
        pageFilename = pageFilename + pageNumStr;
        // The old outline is unloaded before the new one is assigned, so two page images are not
        // held at once.
        Resources.UnloadAsset(pageAntiAliasedMaterial.mainTexture);
        pageAntiAliasedMaterial.mainTexture = Resources.Load<Texture2D>("Pages/Anti_aliased/" + pageFilename);

        // filledTexture is null only on the first call, from Start.
        if (filledTexture != null)
        {
            Resources.UnloadAsset(filledTexture);
        }
        filledTexture = Resources.Load<Texture2D>("Pages/Filled/" + pageFilename);
        // The filled page's colours are read once here and reused by every flood fill on this
        // page.
        filledTextureColors = filledTexture.GetPixels();

        // Frees assets that nothing references any more, after all three swaps above.
        Resources.UnloadUnusedAssets();

        // The background component is told the page last, after its textures are in place.
        bgComponent.setPageNumber(pageNumber);

        float endTime = Time.realtimeSinceStartup;
        float elapsedTime = endTime - startTime;
        Debug.Log("Read page time: " + elapsedTime);
    }

    /// <summary>
    /// Erasing goes ahead only when the background component reports page data for the current
    /// page.
    /// </summary>
    private void doErase()
    {
        if (bgComponent.pageDataExists())
        {
            planeFillComponent.doErase(emptyTexture);
        }
    }

    /// <summary>
    /// Sets the 28 colours for selectedPalette, reloads both button images for each, and reapplies
    /// the current colour index.
    /// </summary>
    private void updateColorButtons()
    {
        if (selectedPalette == 0)
        {
            // Palettes 0 and 1 allocate a new colour array. Palettes 2–7 write into the existing
            // one, which Start's first call (palette 1) has already sized to 28.
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects = new Color[28];
            colorObjects[0] = new Color(0.098f, 0.098f, 0.098f);
            colorObjects[1] = new Color(0.169f, 0.239f, 0.388f);
            colorObjects[2] = new Color(0.255f, 0.325f, 0.192f);
            colorObjects[3] = new Color(0.757f, 0.153f, 0.114f);
            colorObjects[4] = new Color(0.22f, 0.318f, 0.518f);
            colorObjects[5] = new Color(0.431f, 0.557f, 0.322f);
            colorObjects[6] = new Color(0.855f, 0.663f, 0f);
            colorObjects[7] = new Color(0.533f, 0.376f, 0.651f);
            colorObjects[8] = new Color(0.875f, 0.188f, 0.153f);
            colorObjects[9] = new Color(0.318f, 0.447f, 0.718f);
            colorObjects[10] = new Color(0.482f, 0.627f, 0.357f);
            colorObjects[11] = new Color(1f, 0.8f, 0f);
            colorObjects[12] = new Color(0.608f, 0.478f, 0.706f);
            colorObjects[13] = new Color(0.553f, 0.416f, 0.325f);
            colorObjects[14] = new Color(1f, 0.494f, 0.396f);
            colorObjects[15] = new Color(0.557f, 0.643f, 0.824f);
            colorObjects[16] = new Color(0.584f, 0.706f, 0.478f);
            colorObjects[17] = new Color(0.953f, 0.914f, 0.157f);
            colorObjects[18] = new Color(0.443f, 0.369f, 0.635f);
            colorObjects[19] = new Color(0.706f, 0.569f, 0.478f);
            colorObjects[20] = new Color(1f, 0.729f, 0.667f);
            colorObjects[21] = new Color(0.729f, 0.784f, 0.894f);
            colorObjects[22] = new Color(0.694f, 0.784f, 0.612f);
            colorObjects[23] = new Color(0.98f, 0.945f, 0.549f);
            colorObjects[24] = new Color(0.537f, 0.482f, 0.702f);
            colorObjects[25] = new Color(0.941f, 0.78f, 0.525f);
            colorObjects[26] = new Color(0.549f, 0.557f, 0.549f);
            colorObjects[27] = new Color(0.969f, 0.973f, 0.949f);
        }
        else if (selectedPalette == 1)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects = new Color[28];
            colorObjects[0] = new Color(0.125f, 0.125f, 0.133f);
            colorObjects[1] = new Color(0.004f, 0.208f, 0.514f);
            colorObjects[2] = new Color(0f, 0.408f, 0.153f);
            colorObjects[3] = new Color(0.804f, 0.129f, 0.043f);
            colorObjects[4] = new Color(0.004f, 0.282f, 0.702f);
            colorObjects[5] = new Color(0f, 0.596f, 0.224f);
            colorObjects[6] = new Color(1f, 0.576f, 0.075f);
            colorObjects[7] = new Color(0.565f, 0.149f, 0.627f);
            colorObjects[8] = new Color(0.953f, 0.114f, 0.051f);
            colorObjects[9] = new Color(0.004f, 0.404f, 1f);
            colorObjects[10] = new Color(0f, 0.706f, 0.267f);
            colorObjects[11] = new Color(1f, 0.663f, 0.224f);
            colorObjects[12] = new Color(0.749f, 0.188f, 0.816f);
            colorObjects[13] = new Color(0.639f, 0.416f, 0.216f);
            colorObjects[14] = new Color(0.996f, 0.4f, 0.6f);
            colorObjects[15] = new Color(0.349f, 0.608f, 1f);
            colorObjects[16] = new Color(0f, 0.902f, 0.333f);
            colorObjects[17] = new Color(1f, 0.992f, 0.192f);
            colorObjects[18] = new Color(0.396f, 0.176f, 0.757f);
            colorObjects[19] = new Color(0.8f, 0.6f, 0.4f);
            colorObjects[20] = new Color(1f, 0.671f, 0.78f);
            colorObjects[21] = new Color(0.592f, 0.757f, 1f);
            colorObjects[22] = new Color(0.114f, 1f, 0.447f);
            colorObjects[23] = new Color(1f, 0.992f, 0.498f);
            colorObjects[24] = new Color(0.533f, 0.388f, 0.867f);
            colorObjects[25] = new Color(1f, 0.812f, 0.482f);
            colorObjects[26] = new Color(0.69f, 0.686f, 0.714f);
            colorObjects[27] = new Color(1f, 1f, 1f);
        }
        else if (selectedPalette == 2)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0.796f, 0.78f, 0.769f);
            colorObjects[1] = new Color(0.627f, 0.702f, 0.855f);
            colorObjects[2] = new Color(0.639f, 0.753f, 0.541f);
            colorObjects[3] = new Color(0.992f, 0.71f, 0.71f);
            colorObjects[4] = new Color(0.729f, 0.784f, 0.894f);
            colorObjects[5] = new Color(0.714f, 0.8f, 0.635f);
            colorObjects[6] = new Color(0.996f, 0.847f, 0.675f);
            colorObjects[7] = new Color(0.906f, 0.761f, 0.933f);
            colorObjects[8] = new Color(1f, 0.796f, 0.796f);
            colorObjects[9] = new Color(0.718f, 0.827f, 0.914f);
            colorObjects[10] = new Color(0.62f, 0.894f, 0.769f);
            colorObjects[11] = new Color(1f, 0.902f, 0.788f);
            colorObjects[12] = new Color(0.918f, 0.816f, 0.91f);
            colorObjects[13] = new Color(0.882f, 0.765f, 0.671f);
            colorObjects[14] = new Color(1f, 0.78f, 0.851f);
            colorObjects[15] = new Color(0.765f, 0.859f, 1f);
            colorObjects[16] = new Color(0.612f, 0.957f, 0.741f);
            colorObjects[17] = new Color(1f, 0.996f, 0.576f);
            colorObjects[18] = new Color(0.788f, 0.725f, 0.945f);
            colorObjects[19] = new Color(0.925f, 0.843f, 0.784f);
            colorObjects[20] = new Color(0.984f, 0.812f, 0.871f);
            colorObjects[21] = new Color(0.792f, 0.867f, 0.98f);
            colorObjects[22] = new Color(0.647f, 0.961f, 0.765f);
            colorObjects[23] = new Color(1f, 0.996f, 0.702f);
            colorObjects[24] = new Color(0.875f, 0.843f, 0.969f);
            colorObjects[25] = new Color(1f, 0.906f, 0.757f);
            colorObjects[26] = new Color(0.804f, 0.8f, 0.839f);
            colorObjects[27] = new Color(0.871f, 0.843f, 0.875f);
        }
        else if (selectedPalette == 3)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0f, 0f, 0f);
            colorObjects[1] = new Color(0.318f, 0.318f, 0.318f);
            colorObjects[2] = new Color(0.557f, 0.557f, 0.557f);
            colorObjects[3] = new Color(0.529f, 0.549f, 0.561f);
            colorObjects[4] = new Color(0.545f, 0.565f, 0.525f);
            colorObjects[5] = new Color(0.718f, 0.69f, 0.659f);
            colorObjects[6] = new Color(0.788f, 0.753f, 0.733f);
            colorObjects[7] = new Color(0.271f, 0.22f, 0.22f);
            colorObjects[8] = new Color(0.325f, 0.224f, 0.161f);
            colorObjects[9] = new Color(0.447f, 0.345f, 0.255f);
            colorObjects[10] = new Color(0.51f, 0.369f, 0.329f);
            colorObjects[11] = new Color(0.475f, 0.42f, 0.282f);
            colorObjects[12] = new Color(0.4f, 0f, 0f);
            colorObjects[13] = new Color(0.447f, 0.188f, 0.145f);
            colorObjects[14] = new Color(0.651f, 0.231f, 0.059f);
            colorObjects[15] = new Color(0.749f, 0.482f, 0.329f);
            colorObjects[16] = new Color(0.596f, 0.341f, 0.114f);
            colorObjects[17] = new Color(0.733f, 0.522f, 0.365f);
            colorObjects[18] = new Color(0.733f, 0.553f, 0.016f);
            colorObjects[19] = new Color(0.831f, 0.651f, 0.349f);
            colorObjects[20] = new Color(0.725f, 0.592f, 0.404f);
            colorObjects[21] = new Color(0.78f, 0.655f, 0.424f);
            colorObjects[22] = new Color(0.937f, 0.82f, 0.537f);
            colorObjects[23] = new Color(0.929f, 0.725f, 0.541f);
            colorObjects[24] = new Color(1f, 0.8f, 0.6f);
            colorObjects[25] = new Color(0.922f, 0.659f, 0.553f);
            colorObjects[26] = new Color(0.937f, 0.694f, 0.541f);
            colorObjects[27] = new Color(0.969f, 0.867f, 0.8f);
        }
        else if (selectedPalette == 4)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0.804f, 0.224f, 0.216f);
            colorObjects[1] = new Color(0.867f, 0.004f, 0.247f);
            colorObjects[2] = new Color(0.929f, 0.039f, 0.247f);
            colorObjects[3] = new Color(0.937f, 0.251f, 0.314f);
            colorObjects[4] = new Color(1f, 0f, 0f);
            colorObjects[5] = new Color(0.961f, 0.349f, 0.302f);
            colorObjects[6] = new Color(0.973f, 0.573f, 0.525f);
            colorObjects[7] = new Color(0.565f, 0.267f, 0.275f);
            colorObjects[8] = new Color(0.663f, 0.165f, 0.278f);
            colorObjects[9] = new Color(0.89f, 0.043f, 0.361f);
            colorObjects[10] = new Color(0.843f, 0.02f, 0.541f);
            colorObjects[11] = new Color(1f, 0.004f, 0.706f);
            colorObjects[12] = new Color(0.573f, 0.243f, 0.396f);
            colorObjects[13] = new Color(0.608f, 0.161f, 0.404f);
            colorObjects[14] = new Color(0.906f, 0.569f, 0.675f);
            colorObjects[15] = new Color(0.878f, 0.553f, 0.725f);
            colorObjects[16] = new Color(0.427f, 0.149f, 0.443f);
            colorObjects[17] = new Color(0.635f, 0.224f, 0.663f);
            colorObjects[18] = new Color(0.851f, 0.416f, 0.878f);
            colorObjects[19] = new Color(0.463f, 0.282f, 0.576f);
            colorObjects[20] = new Color(0.792f, 0.604f, 0.792f);
            colorObjects[21] = new Color(0.439f, 0.357f, 0.647f);
            colorObjects[22] = new Color(0.561f, 0.49f, 0.718f);
            colorObjects[23] = new Color(0.647f, 0.51f, 0.792f);
            colorObjects[24] = new Color(0.745f, 0.608f, 0.875f);
            colorObjects[25] = new Color(0.286f, 0.196f, 0.549f);
            colorObjects[26] = new Color(0.4f, 0.427f, 0.671f);
            colorObjects[27] = new Color(0.522f, 0.533f, 0.749f);
        }
        else if (selectedPalette == 5)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0f, 0.2f, 0.4f);
            colorObjects[1] = new Color(0f, 0.196f, 0.533f);
            colorObjects[2] = new Color(0.278f, 0.349f, 0.608f);
            colorObjects[3] = new Color(0.02f, 0.4f, 0.69f);
            colorObjects[4] = new Color(0f, 0.49f, 0.71f);
            colorObjects[5] = new Color(0.294f, 0.447f, 0.82f);
            colorObjects[6] = new Color(0.416f, 0.576f, 0.937f);
            colorObjects[7] = new Color(0f, 0.6f, 1f);
            colorObjects[8] = new Color(0.004f, 0.671f, 0.902f);
            colorObjects[9] = new Color(0.176f, 0.733f, 0.969f);
            colorObjects[10] = new Color(0.62f, 0.812f, 0.937f);
            colorObjects[11] = new Color(0.745f, 0.925f, 1f);
            colorObjects[12] = new Color(0.38f, 0.463f, 0.639f);
            colorObjects[13] = new Color(0.451f, 0.525f, 0.694f);
            colorObjects[14] = new Color(0.545f, 0.616f, 0.773f);
            colorObjects[15] = new Color(0.561f, 0.616f, 0.722f);
            colorObjects[16] = new Color(0.58f, 0.698f, 0.949f);
            colorObjects[17] = new Color(0.016f, 0.478f, 0.424f);
            colorObjects[18] = new Color(0.239f, 0.659f, 0.58f);
            colorObjects[19] = new Color(0.243f, 0.533f, 0.557f);
            colorObjects[20] = new Color(0.286f, 0.616f, 0.643f);
            colorObjects[21] = new Color(0.306f, 0.792f, 0.792f);
            colorObjects[22] = new Color(0.443f, 0.851f, 0.886f);
            colorObjects[23] = new Color(0.349f, 0.643f, 0.624f);
            colorObjects[24] = new Color(0f, 0.616f, 0.769f);
            colorObjects[25] = new Color(0.22f, 0.675f, 0.773f);
            colorObjects[26] = new Color(0.416f, 0.678f, 0.741f);
            colorObjects[27] = new Color(0.6f, 1f, 1f);
        }
        else if (selectedPalette == 6)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0f, 0.337f, 0.125f);
            colorObjects[1] = new Color(0f, 0.4f, 0f);
            colorObjects[2] = new Color(0f, 0.475f, 0.196f);
            colorObjects[3] = new Color(0.267f, 0.549f, 0.239f);
            colorObjects[4] = new Color(0f, 0.459f, 0.369f);
            colorObjects[5] = new Color(0.184f, 0.576f, 0.373f);
            colorObjects[6] = new Color(0.004f, 0.639f, 0.408f);
            colorObjects[7] = new Color(0.373f, 0.655f, 0.467f);
            colorObjects[8] = new Color(0f, 0.8f, 0.6f);
            colorObjects[9] = new Color(0.196f, 0.682f, 0.298f);
            colorObjects[10] = new Color(0.384f, 0.733f, 0.275f);
            colorObjects[11] = new Color(0.451f, 0.753f, 0.267f);
            colorObjects[12] = new Color(0.4f, 0.8f, 0.4f);
            colorObjects[13] = new Color(0.486f, 0.557f, 0.369f);
            colorObjects[14] = new Color(0.6f, 0.663f, 0.482f);
            colorObjects[15] = new Color(0.443f, 0.537f, 0.149f);
            colorObjects[16] = new Color(0.431f, 0.604f, 0.216f);
            colorObjects[17] = new Color(0.49f, 0.643f, 0.212f);
            colorObjects[18] = new Color(0.588f, 0.733f, 0.357f);
            colorObjects[19] = new Color(0.6f, 0.686f, 0.345f);
            colorObjects[20] = new Color(0.725f, 0.796f, 0.251f);
            colorObjects[21] = new Color(0.769f, 0.886f, 0.486f);
            colorObjects[22] = new Color(0.537f, 0.549f, 0.278f);
            colorObjects[23] = new Color(0.6f, 0.6f, 0.2f);
            colorObjects[24] = new Color(0.6f, 1f, 0.2f);
            colorObjects[25] = new Color(0.761f, 1f, 0.161f);
            colorObjects[26] = new Color(0.6f, 1f, 0.6f);
            colorObjects[27] = new Color(0.784f, 0.925f, 0.718f);
        }
        else if (selectedPalette == 7)
        {
            colorButtons  = new Texture2D[28];
            colorSelButtons = new Texture2D[28];
            colorObjects[0] = new Color(0.78f, 0.314f, 0.149f);
            colorObjects[1] = new Color(0.906f, 0.361f, 0.192f);
            colorObjects[2] = new Color(0.914f, 0.455f, 0.318f);
            colorObjects[3] = new Color(0.941f, 0.306f, 0.216f);
            colorObjects[4] = new Color(0.992f, 0.314f, 0.2f);
            colorObjects[5] = new Color(0.988f, 0.416f, 0.11f);
            colorObjects[6] = new Color(0.969f, 0.463f, 0.145f);
            colorObjects[7] = new Color(0.949f, 0.514f, 0.165f);
            colorObjects[8] = new Color(1f, 0.627f, 0.192f);
            colorObjects[9] = new Color(1f, 0.694f, 0.063f);
            colorObjects[10] = new Color(0.996f, 0.749f, 0.22f);
            colorObjects[11] = new Color(0.918f, 0.725f, 0.212f);
            colorObjects[12] = new Color(1f, 0.851f, 0.059f);
            colorObjects[13] = new Color(0.996f, 0.882f, 0.243f);
            colorObjects[14] = new Color(0.992f, 0.914f, 0.463f);
            colorObjects[15] = new Color(1f, 0.945f, 0.58f);
            colorObjects[16] = new Color(0.961f, 0.655f, 0.329f);
            colorObjects[17] = new Color(0.992f, 0.749f, 0.455f);
            colorObjects[18] = new Color(1f, 0.6f, 0.4f);
            colorObjects[19] = new Color(1f, 0.667f, 0.522f);
            colorObjects[20] = new Color(1f, 0.753f, 0.592f);
            colorObjects[21] = new Color(1f, 1f, 0f);
            colorObjects[22] = new Color(1f, 1f, 0.4f);
            colorObjects[23] = new Color(0.91f, 0.922f, 0.125f);
            colorObjects[24] = new Color(0.894f, 0.961f, 0.278f);
            colorObjects[25] = new Color(0.863f, 0.996f, 0.298f);
            colorObjects[26] = new Color(0.937f, 1f, 0.533f);
            colorObjects[27] = new Color(1f, 0.992f, 0.816f);
        } else
        {
            // Any other palette index leaves no colour buttons; the loop below then loads nothing.
            colorButtons = new Texture2D[0];
            colorSelButtons = new Texture2D[0];
            colorObjects = new Color[0];
        }

        for (int i = 0; i < colorButtons.Length; i++)
        {
            // Button files are numbered 100 × (palette + 1) + index behind "cb0". Palette 1,
            // colour 5 gives "cb0205" in folder "ColorButtons/2/"; the selected image adds "_sel".
            string colorFilename = "cb0" + (100 * (selectedPalette + 1) + i).ToString();
            colorButtons[i] = Resources.Load<Texture2D>("ColorButtons/" + (selectedPalette + 1) + "/" + colorFilename);

            colorFilename += "_sel";
            colorSelButtons[i] = Resources.Load<Texture2D>("ColorButtons/" + (selectedPalette + 1) + "/" + colorFilename);
        }

        // Reapplies the same index, so the brush colour and cursor follow the new palette.
        selectColor(selectedColor);
    }

    /// <summary>
    /// Frees every loaded asset that nothing references any more.
    /// </summary>
    private void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }
}
