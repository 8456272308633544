using System;
using MainMenu;
using Skins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>the general's skin chosen per team in the skin tent, saved to PlayerPrefs and read back.</summary>
public class SkinTests : World
{
    static T UI<T>(string name, Transform parent = null) where T : Component
    {
        // Image is listed once: when T is Image, the second slot takes RectTransform instead of a
        // duplicate.
        GameObject go = Make(name, typeof(Image), typeof(T) == typeof(Image) ? typeof(RectTransform) : typeof(T));
        go.transform.SetParent(parent);
        return go.GetComponent<T>();
    }

    readonly Color red = Color.red, blue = new Color(0, 0, 1);
    SkinPartGroup french, russian;
    SpriteAnimator[] parts;
    Button redButton, blueButton;
    GameObject colors;
    SkinGroupSelector selector;
    SkinPartSelector partSelector;

    /// <summary>The skin tent with the armies' shipped skin parts: the general's two-layer preview, the slot and colour pickers; slot 1 has a plain part and a red/blue one and can be taken off.</summary>
    void Build()
    {
        GameObject cam = Make("Camera", typeof(Camera));
        cam.tag = "MainCamera";

        french = LevelData.Instance.GetSkinPartGroup(true);
        russian = LevelData.Instance.GetSkinPartGroup(false);

        GameObject general = Make("General", typeof(GeneralSkin));
        parts = new SpriteAnimator[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject layer = Make("Layer" + i, typeof(SpriteRenderer), typeof(SpriteAnimator));
            layer.transform.SetParent(general.transform);
            layer.SetActive(true);
            parts[i] = layer.GetComponent<SpriteAnimator>();
        }
        Set(general.GetComponent<GeneralSkin>(), "parts", parts);

        colors = Make("Colors", typeof(SkinColorSelector));
        redButton = UI<Button>("Red", colors.transform);
        blueButton = UI<Button>("Blue", colors.transform);
        Set(colors.GetComponent<SkinColorSelector>(), "colorButtons", new[] { redButton, blueButton });

        // PartInfo is a private nested type, so its two slot entries are built through reflection.
        Type partInfoType = typeof(SkinPartSelector).GetNestedType("PartInfo", System.Reflection.BindingFlags.NonPublic);
        Array partsInfo = Array.CreateInstance(partInfoType, 2);
        for (int i = 0; i < 2; i++)
        {
            object info = Activator.CreateInstance(partInfoType);
            Set(info, "toHalfVisible", new SpriteRenderer[0]);
            partInfoType.GetField("defaultName").SetValue(info, "Slot" + i);
            partInfoType.GetField("localizationKey").SetValue(info, "");
            partsInfo.SetValue(info, i);
        }

        GameObject selectorGo = Make("Selector", typeof(SkinGroupSelector));
        GameObject partSelectorGo = Make("PartSelector", typeof(SkinPartSelector));
        selector = selectorGo.GetComponent<SkinGroupSelector>();
        partSelector = partSelectorGo.GetComponent<SkinPartSelector>();
        Set(partSelector, "skinGroupSelector", selector);
        Set(partSelector, "skinColorSelector", colors.GetComponent<SkinColorSelector>());
        Set(partSelector, "colorSelector", new GameObject("ColorPanel"));
        Set(partSelector, "colorImage", UI<Image>("Swatch"));
        Set(partSelector, "partName", UI<Text>("Name"));
        Set(partSelector, "takeOffButton", UI<Button>("TakeOff"));
        Set(partSelector, "toPreviousPart", UI<Text>("Prev"));
        Set(partSelector, "toNextPart", UI<Text>("Next"));
        Set(partSelector, "changeItem", new Button[0]);
        Set(partSelector, "partsInfo", partsInfo);
        Set(selector, "frenchSkins", french);
        Set(selector, "russianSkins", russian);
        Set(selector, "skinPreview", general.GetComponent<GeneralSkin>());
        Set(selector, "skinPartSelector", partSelector);
        Set(selector, "colorSelector", colors.GetComponent<SkinColorSelector>());
        foreach (string field in new[] { "itemSelectorGroup", "skinGroupSelector", "countryButtons", "frenchOutline", "russianOutline" })
            Set(selector, field, new GameObject(field));

        GameObject boot = Make("Boot", typeof(ChangeLevel));
        GameObject dialog = Make("Dialog", typeof(DialogSystem));
        Set(boot.GetComponent<ChangeLevel>(), "dialogSystem", dialog.GetComponent<DialogSystem>());
        Set(boot.GetComponent<ChangeLevel>(), "fadeImage", UI<Image>("Fade"));

        // Objects are activated only after every field is set, so Awake and OnEnable see the full
        // wiring; the frame after lets Start run.
        foreach (GameObject go in new[] { cam, general, colors, selectorGo, partSelectorGo, boot })
            go.SetActive(true);
        Frames(1);
    }

    [Fact]
    public void PartAndColourChosenForATeamAreSavedAndWornAgainAfterANewStart()
    {
        // A temporary prefs file keeps this test's saves apart; it is deleted and filePath cleared
        // at the end.
        string prefs = System.IO.Path.GetTempFileName();
        PlayerPrefs.LoadFrom(prefs);
        Build();

        // Slot 1 of the Russian general: the next part, then its blue swatch.
        selector.SetSkinGroup(false);
        // Slot 1 opens on part 0; NextSkin moves it to part 1, the one offering red and blue.
        selector.OpenSkinPartSelector(1);
        partSelector.NextSkin();
        colors.SetActive(true);
        blueButton.onClick.Invoke();
        Assert.Equal(blue, parts[1].GetComponent<SpriteRenderer>().color);
        selector.ReturnToMenu(true);
        Assert.Empty(Errors);

        // A new start: the saved PlayerPrefs are read again and LevelData is loaded afresh. The tent opens on the
        // Russian general in the saved part and colour; the French one, never saved, wears its default.
        PlayerPrefs.Save();
        Restart();
        PlayerPrefs.LoadFrom(prefs);
        Build();
        // The tent reopens on the team last saved, here the Russian one.
        Assert.False(Get<bool>(selector, "isTeam1"));
        // Each slot is saved as (part index, packed colour), so slot 1 holds part 1 in blue.
        Assert.Equal(new Vector2Int(1, blue.ColorToInt()), LevelData.Instance.GetSkinDataOfTeam(false)[1]);
        Assert.Equal(blue, parts[1].GetComponent<SpriteRenderer>().color);
        Assert.True(parts[1].gameObject.activeSelf);
        // A slot never saved reads as part 0 in white.
        Assert.Equal(new Vector2Int(0, Color.white.ColorToInt()), LevelData.Instance.GetSkinDataOfTeam(true)[1]);
        System.IO.File.Delete(prefs);
        PlayerPrefs.filePath = null;
    }

    [Fact]
    public void PartsWrapBothWaysKeepAColourOnlyWhereOfferedAndATakenOffSlotIsSavedEmpty()
    {
        Build();
        selector.OpenSkinPartSelector(1);
        partSelector.PreviousSkin(); // from part 0 back to the last part: white is not offered there
        // The last part does not offer white, so the colour falls to red, the first colour that
        // part offers.
        Assert.Equal(red, parts[1].GetComponent<SpriteRenderer>().color);
        blueButton.onClick.Invoke();
        partSelector.NextSkin(); // past the end to part 0, which has no blue
        // Part 0 does not offer blue, so the colour returns to white.
        Assert.Equal(Color.white, parts[1].GetComponent<SpriteRenderer>().color);

        partSelector.RemoveSkin();
        Assert.False(parts[1].gameObject.activeSelf);
        selector.ReturnToMenu(true);
        // A taken-off slot is saved with part index -1, and its colour stays white.
        Assert.Equal(new Vector2Int(-1, Color.white.ColorToInt()), SkinGroupSelector.LoadSkinData(true, french)[1]);
        Assert.Empty(Errors);
    }
}
