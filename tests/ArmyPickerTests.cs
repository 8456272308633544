/*
 * Drives the army picker and the map selector through scenes assembled by hand, with private
 * fields wired by name through World's Set and Get. Squad and Group make one-line squad assets and
 * single-row groups. Build puts them into a ContentItems grid with a button prefab, a description
 * panel, a soldier preview and an audio manager, then activates everything and runs two frames.
 * The tests tap buttons, with DoubleClick standing for a quick double tap, and check the
 * description text, the slots-left counter, selection flags, pick-order labels and the UIDs from
 * GetAllSelectedItems. Maps builds a MapSelector whose SceneNameChanged announcements the map
 * tests record.
 */
using System;
using System.Collections.Generic;
using ArmySelector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>the army picker before a battle (units chosen per group within slot limits, the focused unit described) and the map picker.</summary>
public class ArmyPickerTests : World
{
    /// <summary>A squad asset whose description is one plain line of text.</summary>
    static GeneralSquadInfo Squad(string text)
    {
        // A String phrase carries its value as literal text, which the first test reads back from
        // the description panel.
        var phrase = new DescriptionSO.Phrase { type = DescriptionSO.Phrase.Type.String, value = text };
        // Line is a non-public nested type of DescriptionSO, so it is found by reflection, built
        // through its non-public constructor (the true argument) and filled through its phrases
        // field.
        Type lineType = typeof(DescriptionSO).GetNestedType("Line", System.Reflection.BindingFlags.NonPublic);
        object line = Activator.CreateInstance(lineType, true);
        lineType.GetField("phrases").SetValue(line, new[] { phrase });
        // descriptionLines needs an array of that unnamed type, so Array.CreateInstance makes a
        // one-element array of it rather than an object array.
        Array lines = Array.CreateInstance(lineType, 1);
        lines.SetValue(line, 0);
        var description = ScriptableObject.CreateInstance<DescriptionSO>();
        Set(description, "descriptionLines", lines);
        Set(description, "spriteAnimatorController", BattleScene.Clips(1, "Idle"));
        var squad = ScriptableObject.CreateInstance<GeneralSquadInfo>();
        Set(squad, "description", description);
        return squad;
    }

    /// <summary>One row per group; UIDs (group, row, item) as AllPossibleArmyGroup numbers them.</summary>
    static SelectableGroup Group(int index, int maxSelect, params GeneralSquadInfo[] squads)
    {
        // Each UID is (group index, row 0, position in row); Group(1, 1, a, b) gives a (1,0,0) and
        // b (1,0,1), the shape GetAllSelectedItems returns.
        for (int k = 0; k < squads.Length; k++)
            squads[k].UID = new Vector3Int(index, 0, k);
        var row = ScriptableObject.CreateInstance<GeneralSquadInfoGroup>();
        Set(row, "allSquadInfo", squads);
        // maxSelect is the number of slots the description panel counts down for this group.
        return new SelectableGroup(Color.white, new InfoGroupBase[] { row }, maxSelect, 0);
    }

    static T Child<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    class Picker
    {
        public ContentItems Items;
        public Description Description;
        public Text DescriptionText, SlotsLeft;
        public Button Choose;
        /// <summary>
        /// allButtons runs across the groups in order, so with groups of three and two items, index
        /// 3 is the first button of the second group.
        /// </summary>
        public ContentButton Button(int index) => Get<ContentButton[]>(Items, "allButtons")[index];
    }

    /// <summary>The picker as the army scene holds it: grid, description panel, preview and the button prefab.</summary>
    Picker Build(params SelectableGroup[] groups)
    {
        GameObject cam = Make("Camera", typeof(Camera));
        cam.tag = "MainCamera";
        GameObject root = Make("Picker", typeof(ContentItems));
        var p = new Picker { Items = root.GetComponent<ContentItems>() };

        Transform grid = Child<GridLayoutGroup>("Grid", root.transform).transform;
        // The button prefab is an Image with a ContentButton placed under the grid. Its children 0
        // to 2 are the Icon, Outline and Frame images, and child 3 is a Selected object holding
        // the Index text.
        ContentButton prefab = Make("Item", typeof(Image), typeof(ContentButton)).GetComponent<ContentButton>();
        prefab.transform.SetParent(grid);
        foreach (string part in new[] { "Icon", "Outline", "Frame" })
            Child<Image>(part, prefab.transform);
        Child<Text>("Index", new GameObject("Selected").transform).transform.parent.SetParent(prefab.transform);
        prefab.gameObject.SetActive(true);

        p.Description = Child<Description>("Description", root.transform);
        Set(p.Description, "mainDescription", p.DescriptionText = Child<Text>("Text", p.Description.transform));
        Set(p.Description, "button", p.Choose = Child<Button>("Choose", p.Description.transform));
        Set(p.Description, "buttonText", Child<Text>("Label", p.Choose.transform));
        Set(p.Description, "slotsInfoParent", new GameObject("Slots"));
        Set(p.Description, "slotColor", Child<Image>("SlotColor", p.Description.transform));
        Set(p.Description, "leftCountText", p.SlotsLeft = Child<Text>("Left", p.Description.transform));

        SoldierPreview preview = Child<SoldierPreview>("Preview", root.transform);
        Set(preview, "generalPreview", Child<GeneralSkin>("General", preview.transform));
        SpriteAnimator soldier = Make("Soldier", typeof(SpriteRenderer), typeof(SpriteAnimator)).GetComponent<SpriteAnimator>();
        soldier.transform.SetParent(preview.transform);
        soldier.Controller = BattleScene.Clips(1, "Idle");
        Set(preview, "simpleSoldierPreview", soldier);
        Set(preview, "canonPreview", new GameObject("Canon"));
        Set(preview, "unityAnimatorPreview", Child<Animator>("Animator", preview.transform));
        Set(preview, "justSpritePreview", Child<SpriteRenderer>("Sprite", preview.transform));
        // The preview's visible zone is 400 by 900 inside a 1600 by 900 canvas.
        RectTransform zone = Child<RectTransform>("Zone", root.transform);
        zone.sizeDelta = new Vector2(400, 900);
        Set(preview, "visibleZone", zone);
        Canvas canvas = Make("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, 900);
        Set(preview, "visibleCanvas", canvas);

        Set(p.Items, "allItems", groups);
        Set(p.Items, "previewZone", preview.transform);
        Set(p.Items, "descriptionZone", p.Description.transform);
        Set(p.Items, "buttonPrefab", prefab);
        Set(p.Items, "contentParent", grid);
        Set(p.Items, "gridLayout", grid.GetComponent<GridLayoutGroup>());
        Set(p.Items, "description", p.Description);
        Set(p.Items, "preview", preview);

        GameObject audio = Make("Audio", typeof(AudioSource), typeof(AudioManager));
        audio.GetComponent<AudioManager>().enabled = false;
        AudioManagerSO sounds = ScriptableObject.CreateInstance<AudioManagerSO>();
        sounds.uiMenuClick = AudioClip.Create("click", 100, 1, 44100, false);
        Set(audio.GetComponent<AudioManager>(), "manager", sounds);
        Set(audio.GetComponent<AudioManager>(), "objectForAudioSources", new GameObject("Sources"));
        foreach (string mixer in new[] { "soundsMixer", "musicsMixer" })
            Set(audio.GetComponent<AudioManager>(), mixer, Activator.CreateInstance(typeof(UnityEngine.Audio.AudioMixer), true));

        foreach (GameObject go in new[] { cam, audio, canvas.gameObject, root })
            go.SetActive(true);
        Frames(2);
        return p;
    }

    /// <summary>
    /// With nameIsKey and descriptionIsKey false, the texts are shown as given; each description is
    /// "About " plus the scene name.
    /// </summary>
    static MapInfoSO Map(string scene, Sprite preview = null)
    {
        var info = new MapInfo();
        Set(info, "sceneName", scene);
        Set(info, "name", scene);
        Set(info, "description", "About " + scene);
        Set(info, "nameIsKey", false);
        Set(info, "descriptionIsKey", false);
        Set(info, "previewSprite", preview);
        var map = ScriptableObject.CreateInstance<MapInfoSO>();
        Set(map, "mapInfo", info);
        return map;
    }

    static MapSelector Maps(params MapInfoSO[] maps)
    {
        GameObject go = Make("Maps", typeof(MapSelector));
        MapSelector selector = go.GetComponent<MapSelector>();
        // With initializeOnStart set, one frame runs after activation, so the selector has started
        // before the tests page through its maps.
        Set(selector, "initializeOnStart", true);
        Set(selector, "preview", Child<Image>("Preview", go.transform));
        Set(selector, "mapNames", new[] { Child<Text>("Name", go.transform) });
        Set(selector, "mapDescription", Child<Text>("Description", go.transform));
        Set(selector, "defaultIconPreview", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
        Set(selector, "allMaps", maps);
        go.SetActive(true);
        Frames(1);
        return selector;
    }

    /// <summary>
    /// Two taps one frame apart act as a double tap.
    /// </summary>
    static void DoubleClick(ContentButton button)
    {
        button.Click();
        Frames(1);
        button.Click();
    }

    [Fact]
    public void UnitsArePickedPerGroupWithinSlotsTheFocusedOneIsDescribedAndTheNextMapIsChosen()
    {
        // Group 0 allows two picks from three squads and group 1 allows one from two, so buttons 0
        // to 2 belong to group 0 and buttons 3 and 4 to group 1.
        Picker p = Build(Group(0, 2, Squad("Line infantry"), Squad("Grenadiers"), Squad("Snipers")), Group(1, 1, Squad("Field canon"), Squad("Far canon")));

        // The first item of every group starts chosen.
        Assert.True(p.Button(0).Selected && p.Button(3).Selected);

        // One tap focuses and describes the unit; a double tap picks it.
        p.Button(1).Click();
        Assert.Equal("Grenadiers", p.DescriptionText.text);
        // Group 0 allows two picks and holds only its first item, so 2 − 1 = 1 slot is left.
        Assert.Equal("1", p.SlotsLeft.text);
        // Thirty frames separate the single tap above from the DoubleClick below, so that pair is
        // read as a fresh double tap.
        Frames(30);
        DoubleClick(p.Button(1));
        Assert.True(p.Button(1).Selected);

        // The group is full: picking the snipers through the description button replaces the last pick.
        p.Button(2).Click();
        // Line infantry and grenadiers now fill both slots of group 0: 2 − 2 = 0.
        Assert.Equal("0", p.SlotsLeft.text);
        // The Choose button's first child is the Label text wired as buttonText.
        Assert.Equal("Заменить", p.Choose.transform.GetChild(0).GetComponent<Text>().text);
        // Invoking onClick stands for pressing the Choose button.
        p.Choose.onClick.Invoke();
        Assert.False(p.Button(1).Selected);
        // The snipers (0,0,2) took the grenadiers' (0,0,1) place, so group 0 holds items 0 and 2
        // and group 1 its first item.
        Assert.Equal(new[] { new Vector3Int(0, 0, 0), new Vector3Int(0, 0, 2), new Vector3Int(1, 0, 0) }, p.Items.GetAllSelectedItems(null));

        // The map picker: the next map is shown and its scene announced.
        MapSelector maps = Maps(Map("Village"), Map("Bridge"));
        string scene = null;
        maps.SceneNameChanged += name => scene = name;
        // From Village, the first map, the next map is Bridge, and its scene name reaches the
        // handler.
        maps.SelectNextMap();
        Assert.Equal("Bridge", scene);
        Assert.Equal("Bridge", Get<Text[]>(maps, "mapNames")[0].text);
        Assert.Equal("About Bridge", Get<Text>(maps, "mapDescription").text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void UnpickingClosesTheGapInThePickOrderAndAThirdQuickTapDoesNotToggleAgain()
    {
        Picker p = Build(Group(0, 3, Squad("A"), Squad("B"), Squad("C")));
        DoubleClick(p.Button(2));
        Frames(30);
        DoubleClick(p.Button(1));
        // Child 3 of a button is the Selected object, and its only child is the Index text showing
        // the pick order.
        Text Order(int i) => p.Button(i).transform.GetChild(3).GetChild(0).GetComponent<Text>();
        // A was chosen by default, C picked second and B third, so buttons 0, 1 and 2 show 1, 3
        // and 2.
        Assert.Equal(new[] { "1", "3", "2" }, new[] { Order(0).text, Order(1).text, Order(2).text });

        Frames(1);
        p.Button(1).Click(); // a third quick tap only focuses again
        Assert.True(p.Button(1).Selected);
        Frames(30);
        DoubleClick(p.Button(0));
        Assert.False(p.Button(0).Selected);
        // Unpicking A moves C from 2 to 1 and B from 3 to 2, so no gap is left in the order.
        Assert.Equal(new[] { "2", "1" }, new[] { Order(1).text, Order(2).text });
        // The picks come back in pick order, C (0,0,2) before B (0,0,1), not in item order.
        Assert.Equal(new[] { new Vector3Int(0, 0, 2), new Vector3Int(0, 0, 1) }, p.Items.GetAllSelectedItems(null));
        Assert.Empty(Errors);
    }

    [Fact]
    public void MapsWrapBothWaysAndAMapSetByNameIsNotAnnounced()
    {
        Sprite village = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // Only Village has a preview sprite, so Bridge and Forest fall back to the default icon.
        MapSelector maps = Maps(Map("Village", village), Map("Bridge"), Map("Forest"));
        var announced = new List<string>();
        maps.SceneNameChanged += announced.Add;
        // Going back from the first map wraps to the last one, Forest.
        maps.SelectPreviousMap();
        Assert.Equal("Forest", Get<Text[]>(maps, "mapNames")[0].text);
        Assert.Same(Get<Sprite>(maps, "defaultIconPreview"), Get<Image>(maps, "preview").sprite);
        // Going forward from Forest wraps to Village and shows its own sprite.
        maps.SelectNextMap();
        Assert.Same(village, Get<Image>(maps, "preview").sprite);

        // Setting Bridge by name is not announced, and the unknown name only logs an error, so the
        // next step goes from Bridge to Forest.
        maps.SetMapBySceneName("Bridge");
        maps.SetMapBySceneName("Nowhere");
        maps.SelectNextMap();
        Assert.Equal(new[] { "Forest", "Village", "Forest" }, announced);
        Assert.Equal(new[] { "Cant Find Map With Name: Nowhere" }, Errors);
    }
}
