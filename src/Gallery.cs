using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class Gallery : MonoBehaviour
{
    public static Gallery inst;
    public string fileToOpen = string.Empty;
    public bool isEnvMode = false;    // If false - gallery of saved files, otherwise environment images
    public GameObject buttonPrefab;   // Gallery unit button prefab
    public Sprite noPicSprite;        // Placeholder image until actual image loads
    public Sprite loadingSprite;      // No longer in use
    public string galleryFolder;
    public string envFolder;
    public List<ButtonWithText> buttons;  // All spawned buttons

    private void Awake()
    {
        inst = this;
        galleryFolder = Directory.GetParent(Application.dataPath).FullName + "/Gallery";
        envFolder = Directory.GetParent(Application.dataPath).FullName + "/Environments";
        // These later assignments replace the two above, so both folders resolve one level above
        // the application's parent folder.
        galleryFolder = Directory.GetParent(Application.dataPath).FullName + "/../Gallery";
        envFolder = Directory.GetParent(Application.dataPath).FullName + "/../Environments";
        buttons = new List<ButtonWithText>();
    }

    public bool isOpen()
    {
        return UI.inst.galRootObject.activeSelf;
    }

    public void OpenGallery(bool envMode)
    {
        isEnvMode = envMode;
        StartCoroutine(crShowGallery());
    }

    /// <summary>
    /// Timing is chained with waits: 0.5s for the background and scroll bar to slide in, then 0.25s
    /// for the loading text to appear, and only then are the files read and buttons spawned.
    /// </summary>
    IEnumerator crShowGallery()
    {
        UI.inst.galRootObject.SetActive(true);
        UI.inst.galBackground.color = Color.clear;

        // Close "Articles" if it's open ("Produce" panel overlaps with gallery window)
        if(Global.inst.isArticles)
        {
            Global.inst.ToggleArticles();
            UI.inst.bArticles.SetOn(false);
        }

        DOTween.To(() => {return UI.inst.galBackground.color;    },    x => {UI.inst.galBackground.color = x;    },    Color.black,                  0.5f).SetEase(Ease.OutCubic);
        UI.inst.galLoadingText.color = new Color(1,1,1,0);
        // Starts the scroll bar 30 units to the right so the tween below slides it into place at x
        // = 0; closing slides it back to 30.
        UI.inst.galScrollBar.anchoredPosition = new Vector2(30, UI.inst.galScrollBar.anchoredPosition.y);
        DOTween.To(() => {return UI.inst.galScrollBar.anchoredPosition;    },    x => {UI.inst.galScrollBar.anchoredPosition = x;    },    new Vector2(0, UI.inst.galScrollBar.anchoredPosition.y), 0.5f).SetEase(Ease.OutCubic);

        // Draft mode and gallery form open/close anim don't get together, so cancel out
        if(Global.inst.IsDraftMode)
        {
            UI.inst.bDraftMode.SetOn(false);
            Global.inst.ToggleDraft();
        }
        yield return new WaitForSeconds(0.5f);

        DOTween.To(() => {return UI.inst.galLoadingText.color;    },    x => {UI.inst.galLoadingText.color = x;    },    Color.white,   0.25f).SetEase(Ease.OutCubic);

        yield return new WaitForSeconds(0.25f);
        // Throws if the folder does not exist, which would stop the coroutine before any button is
        // spawned.
        string[] files = Directory.GetFiles(isEnvMode ? envFolder : galleryFolder);
        // Go through all gallery files
        for(int i = 0; i < files.Length; ++i)
        {
            string ext = Path.GetExtension(files[i]);
            // Extension matching is case-sensitive, so ".JPG" or ".PNG" files are skipped.
            if(isEnvMode ? (ext != ".jpg" && ext != ".png") : ext != ".evocad") continue;
            GameObject go = Instantiate(buttonPrefab);  // Spawn a button
            ButtonWithText button = go.GetComponent<ButtonWithText>();
            button.image.sprite = noPicSprite;  // Set placeholder image
            button.imageDesat.sprite = noPicSprite;
            string name = Path.GetFileNameWithoutExtension(files[i]);
            button.text.text = name;        // Set button title
            button.openFilePath = files[i]; // Save file path for button
            button.GetComponent<RectTransform>().parent = UI.inst.galContent;   // Move button to gallery content
            button.GetComponent<RectTransform>().localScale = Vector3.one;
            button.GetComponent<RectTransform>().localPosition = Vector3.zero;
            button.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            button.customStartColor = true;
            // Buttons stay non-interactable until every file is processed and the fade-in below
            // starts.
            button.isInteractable = false;
            buttons.Add(button);    // Save button reference

            // Try to load the image
            string imgFile = files[i].Remove(files[i].Length - 7) + ".png";
            if(isEnvMode) imgFile = files[i];
            if(File.Exists(imgFile))
            {
                // The 2x2 size is only a starting value; LoadImage resizes the texture to the
                // decoded image.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
                tex.wrapMode = TextureWrapMode.Clamp;
                tex.LoadImage(File.ReadAllBytes(imgFile));

                // The full texture is kept on the button so the environment can be applied when it
                // is opened.
                if(isEnvMode) button.envTex = tex;

                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                button.image.sprite = sprite;
                button.imageDesat.sprite = sprite;
            }
        }

        DOTween.To(() => {return UI.inst.galLoadingText.color;    },    x => {UI.inst.galLoadingText.color = x;    },    new Color(1,1,1,0),   0.25f).SetEase(Ease.OutCubic);

        // Newly spawned buttons need the curved effect added in VR, or they would render flat.
        if(VRControl.inst.isVR) UI.inst.GetComponent<CurvedUI.CurvedUISettings>().AddEffectToChildren();

        // Set all spawned buttons to the fade anim
        //    as well as to interactable
        foreach(ButtonWithText button in buttons)
        {
            button.Fade(0.5f, false);
            button.isInteractable = true;
        }
    }

    // Not in use at the moment
    public IEnumerator crLoadTexture(string path, ButtonWithText button, float delay)
    {
        yield return new WaitForSeconds(delay);
        WWW www = new WWW("file://" + path);
        yield return www;
        Texture2D tex = www.texture;
        if (tex == null) yield break;
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        button.image.sprite = sprite;
        button.imageDesat.sprite = sprite;
    }

    /// <summary>
    /// Closing also clears every button, so the path or texture is used before CloseGallery runs.
    /// </summary>
    public void OpenGalleryFile(ButtonWithText button)
    {
        if(!isEnvMode)
            Save.inst.LoadFromFile(button.openFilePath);
        else
            Global.inst.LoadEnv(button.envTex);
        CloseGallery();
    }

    public void CloseGallery()
    {
        StartCoroutine(crCloseGallery());
        // Runs right away, not after the close animation finishes.
        if(isEnvMode && !Global.inst.isEnvLoaded)
            Global.inst.ToggleEnv();
    }

    IEnumerator crCloseGallery()
    {
        // Make all buttons in gallery non-interactable and fade them out
        foreach(ButtonWithText button in buttons)
        {
            button.isInteractable = false;
            button.Fade(0.25f, true);
        }

        // Matches the 0.25s fade, so buttons are destroyed only after they have faded out.
        yield return new WaitForSeconds(0.25f);

        foreach(ButtonWithText button in buttons)
        {
            // Loaded thumbnails go too, all but the environment shown
            if(button.image.sprite != noPicSprite)
            {
                Destroy(button.image.sprite);
                if(button.image.sprite.texture != Global.inst.envBackdrop.material.mainTexture) Destroy(button.image.sprite.texture);
            }
            Destroy(button.gameObject);
        }
        buttons.Clear();

        // After buttons have faded away, do close anim (scroll bar slides back to right, background faded)
        DOTween.To(() => {return UI.inst.galBackground.color;    },    x => {UI.inst.galBackground.color = x;    },    Color.clear,          0.5f).SetEase(Ease.OutCubic);
        DOTween.To(() => {return UI.inst.galScrollBar.anchoredPosition;    },    x => {UI.inst.galScrollBar.anchoredPosition = x;    },    new Vector2(30, UI.inst.galScrollBar.anchoredPosition.y), 0.5f).SetEase(Ease.OutCubic);

        yield return new WaitForSeconds(0.5f);
        UI.inst.galRootObject.SetActive(false);   // Disable object after close
    }
}
