/*
 * Drives the avatar picker. On enable it rebuilds a grid with one button per sprite in
 * AvatarNameMapping.iconMapping, shows the current global avatar in the large preview, and
 * requests score data. Each frame, Update fits the column count and square cell size to the grid's
 * width, recomputes the scroll content height, and applies any pending snap. When a child
 * auto-scroll component exists, LateUpdate drives it for two frames instead. Presses arrive
 * through the static ButtonPressed, which uses the last-awakened instance, and OnAvatarChanged
 * applies and saves the avatar. GotFromServer takes the avatar from a parameter or fetches it over
 * HTTP.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Networking;
using BestHTTP;
using System;

public class ChooseAvatar : MonoBehaviour, ISelectHandler
{
    /// <summary>
    /// Set in Awake and read by the static handlers, so the most recently awakened picker is the
    /// one they update.
    /// </summary>
    static ChooseAvatar instance = null;

    public Image bigAvatarImage;
    public GridLayoutGroup gridLayout;
    public GameObject itemPrefab;
    public ScrollRect scrollRect;
    public Selectable nextButton;
    public TextMeshProUGUI userName;
    RectTransform scrollContent;
    UnityEngine.UI.Extensions.UIScrollToSelectionXY autoScroll;
    /// <summary>
    /// Number of LateUpdate frames left in which the preview's avatar is pushed to autoScroll as
    /// the selection; InitializeList sets it to 2.
    /// </summary>
    int autoScrollTriggered = 0;
    public RectTransform scrollWindow;
    public SelectableHandler selectableHandler;

    public bool snapToSelectedAvatar = true;
    /// <summary>
    /// Item index to snap to on the next Update, or -1 for none; it is only set when there is no
    /// auto-scroll component.
    /// </summary>
    int snapToIndex = -1;
    List<GameObject> list = new List<GameObject>();
    /// <summary>
    /// Target column width in pixels; Update divides the grid width by it to get a starting column
    /// count.
    /// </summary>
    public int avatarCellWidth = 220;

    void Awake()
    {
        instance = this;
        scrollContent = scrollRect.content;
        // The prefab is a hidden template; InitializeNewItem activates each clone.
        itemPrefab.SetActive(false);
        autoScroll = gameObject.GetComponentInChildren<UnityEngine.UI.Extensions.UIScrollToSelectionXY>();
    }

    void ClearOldElement()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and indexing by i reaches each child.
        for (int i = 0; i < gridLayout.transform.childCount; ++i)
        {
            Destroy(gridLayout.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Clones the template under the grid, keeping its local layout values because
    /// worldPositionStays is false, and puts the sprite on the clone's avatarButton image (found
    /// even if inactive). Returns null when there is no template.
    /// </summary>
    GameObject InitializeNewItem(string gameObjectName, Sprite avatarSprite)
    {
        if (itemPrefab != null)
        {
            GameObject item = GameObject.Instantiate(itemPrefab);
            item.name = gameObjectName;
            item.transform.SetParent(gridLayout.transform, false);
            item.transform.localScale = Vector3.one;
            
            avatarButton avatarButtonMono = item.GetComponentInChildren<avatarButton>(true);
            avatarButtonMono.avatarImage.sprite = avatarSprite;
            item.SetActive(true);

            return item;
        }

        return null;
    }

    /// <summary>
    /// Items are created in iconMapping order, so list[i] matches iconMapping[i]. SnapTo and
    /// PerformAutoScroll depend on this index alignment.
    /// </summary>
    void InitializeList()
    {
        int indexToScrollTo = 0;
        ClearOldElement();
        list.Clear();
        for (int i = 0; i < AvatarNameMapping.Instance.iconMapping.Count; i++)
        {
            GameObject item = InitializeNewItem("Item " + (i + 1), AvatarNameMapping.Instance.iconMapping[i]);
            list.Add(item);
        }

        // With no global avatar, uses the first icon's name. FindSpriteFromName also turns an
        // unknown name into the first icon.
        string lastName;
        if (GeneralData.AvatarSprite_global)
        {
            lastName = GeneralData.AvatarSprite_global.name;
        }
        else
        {
            lastName = AvatarNameMapping.Instance.ReturnFirstSpriteName();
        }
        Sprite sprite = AvatarNameMapping.Instance.FindSpriteFromName(lastName);
        if (sprite != null)
        {
            int avatarIndex = -1;
            // The preview and global avatar change only when the resolved sprite's name is found
            // in iconMapping; a sprite reached only through a remap entry is not in the grid
            // otherwise.
            if ( AvatarNameMapping.Instance.FindSpriteInIconMapping( sprite.name, ref avatarIndex ) )
            {
                bigAvatarImage.sprite = sprite;
                GeneralData.AvatarSprite_global = sprite;

                indexToScrollTo = avatarIndex;
            }
        }

        SetContentHeight();

        // With an auto-scroll component, the selection is set over the next two LateUpdates;
        // otherwise Update snaps the content directly.
        if (autoScroll)
        {
            autoScrollTriggered = 2;
            snapToIndex = -1;
        }
        else
        {
            snapToIndex = indexToScrollTo;
        }

        // Forces a canvas layout pass so the new grid children have positions before any scrolling
        // reads them.
        Canvas.ForceUpdateCanvases();
    }

    void LateUpdate()
    {
        PerformAutoScroll();
    }

    void PerformAutoScroll()
    {
        // Runs while the counter is positive, using up one count per frame. Each pass selects the
        // list item at the index of the preview sprite in iconMapping.
        if (autoScrollTriggered>0)
        {
            autoScrollTriggered--;
            if (autoScroll)
            {
                int avatarIndex = -1;
                if (AvatarNameMapping.Instance.FindSpriteInIconMapping(bigAvatarImage.sprite.name, ref avatarIndex))
                {
                    var GOFromIndex = list[avatarIndex];

                    autoScroll.SetSelectedObject(GOFromIndex);
                }
            }
        }
    }

    /// <summary>
    /// Sets the content's local y to the item's local y negated, and then clamps the normalized
    /// scroll position to 0..1. For example, an item at y -440 puts the content at 440.
    /// </summary>
    public void SnapTo(int scrollToIndex)
    {
        Vector3 refPosition = scrollContent.localPosition;
        refPosition.y = -list[scrollToIndex].transform.localPosition.y;
        scrollContent.localPosition = refPosition;
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0, 1);
    }

    /// <summary>
    /// Sets the content's anchored position to the offset from the item to the content in
    /// scroll-rect space, which brings the item's position to the scroll rect's origin. The canvas
    /// is updated first so both positions are current.
    /// </summary>
    public void ScrollToObject2(GameObject go)
    {
        RectTransform rt = go.transform.rectTransform();

        Canvas.ForceUpdateCanvases();

        scrollContent.anchoredPosition =
            (Vector2)scrollRect.transform.InverseTransformPoint(scrollContent.position)
            - (Vector2)scrollRect.transform.InverseTransformPoint(rt.position);
    }

    public void ScrollToObject(GameObject go)
    {
    }

    /// <summary>
    /// Rows times cell height, plus the gaps between rows, minus the viewport height. For example,
    /// 14 icons in 4 columns with 200-pixel cells, 20 spacing and a 600-pixel viewport give 4 rows
    /// and 4*200+3*20-600 = 260.
    /// </summary>
    public void SetContentHeight()
    {
        Debug.Assert(gridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount);
        float height;
        float numRows = Mathf.Ceil((float)AvatarNameMapping.Instance.iconMapping.Count / (float)gridLayout.constraintCount);
        height = (numRows) * gridLayout.cellSize.y + (numRows - 1) * gridLayout.spacing.y ;
        height -= scrollRect.viewport.rect.height;
        // Only assigns when the height differs, so the rect is not rewritten every frame.
        if ( scrollContent.sizeDelta.y != height )
        {
            scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, height);
        } 
    }

    void Update()
    {
        RectTransform TRect = gridLayout.gameObject.transform.rectTransform();
        Rect r = TRect.rect;
        Vector2 csize = gridLayout.cellSize;
        
        // The width is truncated to int before the integer division. For example, a 1000-pixel
        // grid with 220-pixel cells gives 4 columns; the next line keeps at least 1.
        int columnCount = (int)r.width / avatarCellWidth;
        if (columnCount<1) { columnCount = 1; }

        int numAvatar = AvatarNameMapping.Instance.iconMapping.Count;
        // With more than 4 columns, tries columnCount-1, then columnCount+1, then columnCount-2, so
        // that the last row can come out full. Example: 12 avatars and 5 columns become 4.
        if ( ( numAvatar % columnCount ) != 0 && columnCount > 4 )
        {
            if ( ( numAvatar % (columnCount-1) ) == 0 )
            {
                columnCount--;
            }
            else if( ( numAvatar % (columnCount+1) ) == 0 )
            {
                columnCount++;
            }
            else if( ( numAvatar % (columnCount-2) ) == 0 )
            {
                columnCount-=2;
            }
        }

        if (columnCount < 1)  { columnCount = 1 ; }

        // A Flexible grid keeps its own column handling, and below its cell width becomes the full
        // width minus one gap.
        if (gridLayout.constraint != GridLayoutGroup.Constraint.Flexible)
        {
            gridLayout.constraintCount = columnCount;
        }

        float w = r.width;
        if (gridLayout.constraint != GridLayoutGroup.Constraint.Flexible)
        { w = w / gridLayout.constraintCount; }
        // Cells are square, each as wide as one column share minus one horizontal gap. For
        // example, 1000 wide, 4 columns and 20 spacing give 230 by 230.
        w = w - gridLayout.spacing.x;
        if ( csize.x != w )
        {
            csize.x = w;
            csize.y = w;
            gridLayout.cellSize = csize;
        }

        // Content height is recomputed after the cell size so it uses this frame's size. A pending
        // snap is applied once and then cleared.
        SetContentHeight();
        if (snapToIndex != -1)
        {
            SnapTo(snapToIndex);
            snapToIndex = -1;
        }
    }


    /// <summary>
    /// Each enable rebuilds the grid and reselects the current avatar, so avatar changes made
    /// elsewhere show up here.
    /// </summary>
    private void OnEnable()
    {
        InitializeList();
        if(userName)
        {
            userName.text = GeneralData.UserName;
        }
        GeneralData.GetScoreData();
    }
    
    private void OnDisable()
    {

    }

    /// <summary>
    /// Records a player session only when the chosen sprite's name differs from the current global
    /// avatar and the game is not in first-time mode. The avatar is applied and stored either way.
    /// </summary>
    public static void ButtonPressed(Image image, string name) // name may no longer be needed
    {
        if ( image.sprite.name != GeneralData.AvatarSprite_global.name && GeneralData.GetGameStateMode() != GeneralData.GameStateMode.FirstTime )
        {
            // Avatar Changed
            ServerDataSender.AddPlayerSession();
        }
        OnAvatarChanged(image.sprite);
        StudentPreferences.PutAvatar();
        // Finds the sprite's index in iconMapping by name and snaps the picker referenced by
        // GeneralData.Instance.chooseAvatar.
        if ( instance.snapToSelectedAvatar )
        {
            for (int i = 0; i < AvatarNameMapping.Instance.iconMapping.Count; ++i)
            {
                if (AvatarNameMapping.Instance.iconMapping[i].name == image.sprite.name)
                {
                    GeneralData.Instance.chooseAvatar.SnapTo(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Pushes a new avatar out to the preview (when a picker exists), the global sprite, the
    /// leaderboards, the saved data, and every image listed on GeneralData.Instance.
    /// </summary>
    public static void OnAvatarChanged(Sprite sprite)
    {
        if (instance && instance.bigAvatarImage)
        {
            instance.bigAvatarImage.sprite = sprite;
        }
        GeneralData.AvatarSprite_global = sprite;

        // When you change the avatar, it should be updated anywhere possible.
        Leaderboards.AvatarChanged();

        GeneralData.SaveAvatarData();
        if ( GeneralData.Instance )
        {
            foreach( Image im in GeneralData.Instance.avatarImages)
            {
                im.sprite = sprite;
            }
        }
    }
    /// <summary>
    /// Only sends the avatar data to the server.
    /// </summary>
    public void NextButton()
    {
        ServerDataSender.AddAvatarData();
        return;
    }

    public void OnSelect(BaseEventData eventData)
    {
    }
    public void OnDeselect()
    {
    }

    /// <summary>
    /// A non-empty avatar parameter is applied at once. Otherwise the avatar is fetched from
    /// AvatarURL plus Public_id, except when internet access is off, offline simulation or sales
    /// login is on, or the servers are unreachable, which also sets the error flag.
    /// </summary>
    public void GotFromServer()
    {
        if (GeneralData.AvatarParameter != null && GeneralData.AvatarParameter != string.Empty)
        {
            GeneralData.savedData.avatarSprite = GeneralData.AvatarParameter;
            GeneralData.AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite);
            OnAvatarChanged(GeneralData.AvatarSprite_global);
        }
        else
        {
            if (GeneralData.DontAccessInternet())
            {
                return;
            }
            if (GeneralData.debugInfo.offlineSimulateHS || GeneralData.SalesVersion_Login)
            {
                return;
            }
            if (PingAPI.CannotReachE3Servers() == true)
            {
                GeneralData.GetServerData_Error = true;
                return;
            }

            GeneralData.GetServerData_Error = false;
            // Without a public id, no request is sent and the error flag stays false.
            if (GeneralData.Public_id != null)
            {
                BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new Uri(GeneralData.AvatarURL + "/" + GeneralData.Public_id), HTTPMethods.Get, OnDataRecieved);
                // DisableCache makes each fetch go to the server instead of BestHTTP's local
                // cache.
                request.DisableCache = true;
                request.Send();
            }
        }
    }

    private void ErrorMessage(string error)
    {
        Debug.LogError(error);
    }

    /// <summary>
    /// Target of the JSON reply. FromJsonOverwrite leaves absent fields untouched, so a reply
    /// without avatar_name keeps "invalid", which FindSpriteFromName resolves like any other name.
    /// </summary>
    public class ServerDetails
    {
        public string avatar_name = "invalid";
    }

    /// <summary>
    /// BestHTTP callback. It records the status code and message whenever there is a response, and
    /// the error flag ends false only for a finished request with status 200 or 304.
    /// </summary>
    void OnDataRecieved(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response)
    {
        if (response == null)
        {
            GeneralData.GetServerData_Error = true;
            Debug.Log("Response is null, request.State=" + request.State.ToString());
        }
        else
        {
            GeneralData.GetServerData_ErrorCode = response.StatusCode;
            GeneralData.GetServerData_ErrorMessage = response.Message;
        }

        switch (request.State)
        {
            // The request finished without any problem.
            case BestHTTP.HTTPRequestStates.Finished:
                // The request is treated as failed until the status check below passes.
                GeneralData.GetServerData_Error = true;
                if (response.StatusCode == 200 || response.StatusCode == 304)
                {
                    GeneralData.GetServerData_Error = false;
                    ChooseAvatar.ServerDetails serverDetails = new ServerDetails();
                    JsonUtility.FromJsonOverwrite(response.DataAsText, serverDetails);
                    if (serverDetails == null)
                    {
                        Debug.LogError("Server returned response of null " + response.StatusCode + " request " + request.Uri);
                    }
                    else
                    {
                        // An empty name keeps the current avatar. Otherwise the name is saved,
                        // resolved to a sprite, and applied everywhere through OnAvatarChanged.
                        if (serverDetails.avatar_name != null && serverDetails.avatar_name != string.Empty)
                        {
                            GeneralData.savedData.avatarSprite = serverDetails.avatar_name;
                            GeneralData.AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite);
                            OnAvatarChanged( GeneralData.AvatarSprite_global );
                        }

                    }
                }
                else
                {
                    Debug.LogError("Server returned error " + response.StatusCode + " request " + request.Uri);
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case BestHTTP.HTTPRequestStates.Error:
                // Error, Aborted and both timeout states all set the error flag and log the
                // exception when there is one. Any other state only leaves the response fields
                // recorded above.
                GeneralData.GetServerData_Error = true;
                Debug.LogError("OnDataRecieved 2 Request Finished with Error! " + request.State.ToString() + " " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case BestHTTP.HTTPRequestStates.Aborted:
                GeneralData.GetServerData_Error = true;
                Debug.LogError("OnDataRecieved 2 Request Finished with Error! " + request.State.ToString() + " " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // Connecting to the server timed out.
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                GeneralData.GetServerData_Error = true;
                Debug.LogError("OnDataRecieved 2 Request Finished with Error! " + request.State.ToString() + " " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request didn't finished in the given time.
            case BestHTTP.HTTPRequestStates.TimedOut:
                GeneralData.GetServerData_Error = true;
                Debug.LogError("OnDataRecieved 2 Request Finished with Error! " + request.State.ToString() + " " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
        }

        return;

    }
}
