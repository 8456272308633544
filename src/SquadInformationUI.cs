/*
 * Shows the selection panel in one of two layouts. The single layout shows one squad with its
 * soldier count, officer, flagman and fleitman markers, and an endurance bar. The multiple layout
 * shows several squad types side by side with summed soldier counts. For the multiple layout,
 * callers clear the per-type lists, add each selected SquadInfo, call ShowMultipleSquadsInfo, and
 * later refresh one type through UpdateMultipleSquadsInfoOfType. Icon sprites are looked up by
 * enum value in multipleIconsInfo, which is sorted in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SquadInformationUI : MonoBehaviour
{
    private static SquadInformationUI instance;

    [SerializeField] private Color normalEnduranceBarColor = new Color(0.92156863f, 1f, 0.69803922f, 1f);
    [SerializeField] private Color lowEnduranceBarColor = Color.red;

    [SerializeField] private GameObject singleSquadInfo;

    [Space, SerializeField] private Vector2 fullSoldiersSize = new Vector2(250f, 98f);

    [SerializeField] private Vector2 shortSize = new Vector2(170f, 98f);

    [SerializeField] private GameObject multipleSquadsInfo;
    
    
    [Space, SerializeField] private Text soldiersCount;
    
    [SerializeField] private Image squadIcon;

    [SerializeField] private Image officerIcon;
    [SerializeField] private Image flagmanIcon;
    [SerializeField] private Image fleitmanIcon;
    
    [Space, SerializeField] private Color enabledColor = new Color(1f,1f,1f, 1f);
    [SerializeField] private Color fadedColor = new Color(1f,1f,1f, 0.33f);
    
    [Space, SerializeField] private RectTransform enduranceBar;
    private Vector2 enduranceBarMaxSize;
    private Image enduranceBarImage;
    private bool enduranceIsLow;

    [Space, SerializeField] private float multipleHeight = 112f;
    [SerializeField] private float leftPadding = 52f;
    [SerializeField] private float rightPadding = 52f;
    [SerializeField] private float distanceBetween = 60f;
    [SerializeField] private MultipleSquadIconInfo[] multipleIcons;
    
    [Space, SerializeField] private IconInfo[] multipleIconsInfo;

    public static SquadInformationUI Instance => instance;
    
    /// <summary>
    /// Holds one list per squad type, indexed by the type's integer value, so AddSquadInfo needs
    /// every type value to fall between 0 and 6.
    /// </summary>
    private List<SquadInfo>[] allSelectedSquads = new[]
    {
        new List<SquadInfo>(16),
        new List<SquadInfo>(16),
        new List<SquadInfo>(16),
        new List<SquadInfo>(16),
        new List<SquadInfo>(16),
        new List<SquadInfo>(16),
        new List<SquadInfo>(16)
    };

    private GameObject thisGameObject;

    private RectTransform thisRectTransform;
    
    private void Awake()
    {
        instance = this;
        thisGameObject = gameObject;
        thisRectTransform = GetComponent<RectTransform>();
        enduranceBarImage = enduranceBar.GetComponent<Image>();
        enduranceBarMaxSize = enduranceBar.sizeDelta;
        
        // After sorting by type, multipleIconsInfo is indexed by (int) icon type. That lookup
        // matches types correctly only if the array has one entry per type value, starting at
        // zero.
        Array.Sort(multipleIconsInfo);

        ResizeMultipleItems();
    }

    public void Set(SquadInfo info)
    {
        // A null squad, or one with no soldiers and none of the three special members, hides the
        // whole panel.
        if (info == null || info.soldiersCount == 0 && !info.hasOfficer && !info.hasFlagMan && !info.hasFleitMan)
        {
            thisGameObject.SetActive(false);
        }
        else
        {
            singleSquadInfo.SetActive(true);
            multipleSquadsInfo.SetActive(false);
            thisGameObject.SetActive(true);
            
            var squadType = info.squadType;
            
            squadIcon.sprite = multipleIconsInfo[(int) info.squadIconType].Sprite;


            soldiersCount.text = CachedStrings.IntToString(info.soldiersCount);

            bool showExtraInfo;
            
            // Types from ForCBigCannon upward use the narrow layout, which has no member markers
            // and no endurance bar.
            if (squadType >= SquadInfo.SquadType.ForCBigCannon)
            {
                thisRectTransform.sizeDelta = shortSize;
                showExtraInfo = false;
            }
            else
            {
                thisRectTransform.sizeDelta = fullSoldiersSize;
                showExtraInfo = true;
            }

            officerIcon.gameObject.SetActive(showExtraInfo);
            flagmanIcon.gameObject.SetActive(showExtraInfo);
            fleitmanIcon.gameObject.SetActive(showExtraInfo);
            enduranceBarImage.gameObject.SetActive(showExtraInfo);
            if (showExtraInfo)
            {
                officerIcon.color = info.hasOfficer ? enabledColor : fadedColor;
                flagmanIcon.color = info.hasFlagMan ? enabledColor : fadedColor;
                fleitmanIcon.color = info.hasFleitMan ? enabledColor : fadedColor;
                
                SetEndurance(info.enduranceNormalized, info.enduranceIsLow);
            }
        }
    }

    public void ClearMultileSquadsInfo()
    {
        foreach (var squadsType in allSelectedSquads)
        {
            squadsType.Clear();
        }
    }
    
    public void AddSquadInfo(SquadInfo squadInfo)
    {
        var squadType = (int) squadInfo.squadType;
        allSelectedSquads[squadType].Add(squadInfo);
    }

    public void ShowMultipleSquadsInfo()
    {
        int countOfNotEmptyTypes  = 0;
        int existedMultipleIconId = 0;

        // Slots are filled from left to right in type order and empty types are skipped, so slot i
        // does not necessarily belong to type i.
        for (int i = 0; i < allSelectedSquads.Length; i++)
        {
            var selectedSquads = allSelectedSquads[i];
            var count = selectedSquads.Count;
            if(count == 0)
                continue;

            countOfNotEmptyTypes++;
            
            // Only the first squad's icon type is used for the whole group of that type.
            var squadInfo = selectedSquads[0];
            var type = squadInfo.squadType;
            var solidersToTalk = GetSquadsSoldierCount(type);

            var item       = multipleIcons[existedMultipleIconId];
            var iconSprite = multipleIconsInfo[(int) squadInfo.squadIconType].Sprite;

            var solidersToTextRepresent = CachedStrings.IntToString(solidersToTalk);
            item.SetText(solidersToTextRepresent);
            
            item.SetIconAndType(iconSprite, type);
            item.SetActive(true);
            
            existedMultipleIconId++;
        }
        
        // The panel grows by distanceBetween for each extra type. With the defaults and three
        // types, the width is 52 + 52 + 2 × 60 = 224.
        var newWidth          = leftPadding + rightPadding + (countOfNotEmptyTypes - 1) * distanceBetween;
        
        // Slots left over from an earlier, larger selection are hidden.
        for (int i = existedMultipleIconId; i < multipleIcons.Length; i++)
        {
            multipleIcons[i].SetActive(false);
        }
        
        thisRectTransform.sizeDelta = new Vector2(newWidth, multipleHeight);
        
        singleSquadInfo.SetActive(false);
        multipleSquadsInfo.SetActive(true);
        thisGameObject.SetActive(true);
    }

    public void UpdateMultipleSquadsInfoOfType(SquadInfo.SquadType squadType)
    {
        var count = GetSquadsSoldierCount(squadType);

        // If a type drops to zero soldiers or has no visible slot, the whole layout is rebuilt so
        // the remaining slots shift. Otherwise only that type's number is rewritten.
        if (count == 0)
        {
            ShowMultipleSquadsInfo();
            return;
        }

        var iconToUpdateInfo = GetIconByType(squadType);
        
        if (iconToUpdateInfo == null)
        {
            ShowMultipleSquadsInfo();
            return;
        }

        var countToRepre = CachedStrings.IntToString(count);
        iconToUpdateInfo.SetText(countToRepre);
    }

    private int GetSquadsSoldierCount(SquadInfo.SquadType squadType)
    {
        var count = 0;
        var squadTypeInSelected = allSelectedSquads[(int) squadType];
        var selectedTypeCount = squadTypeInSelected.Count;
        
        for (int i = 0; i < selectedTypeCount; i++)
        {
            count += squadTypeInSelected[i].soldiersCount;
        }

        return count;
    }

    private MultipleSquadIconInfo GetIconByType(SquadInfo.SquadType squadType)
    {
        foreach (var multipleIcon in multipleIcons)
        {
            // Hidden slots keep their last type, so the active check stops a hidden slot from
            // matching.
            if (multipleIcon.CurrentType == squadType && multipleIcon.IsActive)
            {
                return multipleIcon;
            }
        }

        return null;
    }

    public void UpdateSoldiersCount(SquadInfo squadInfo)
    {
        var count       = squadInfo.soldiersCount;
        var hasOfficer  = squadInfo.hasOfficer;
        var hasFlagman  = squadInfo.hasFlagMan;
        var hasFluitman = squadInfo.hasFleitMan;
        
        if (count == 0 &&!hasOfficer && !hasFlagman && !hasFluitman)
        {
            thisGameObject.SetActive(false);
        }
        else
        {
            soldiersCount.text = CachedStrings.IntToString(count);;

            // The member markers are recolored only when they are visible, which means the last
            // Set used the full layout.
            if (officerIcon.gameObject.activeSelf)
            {
                officerIcon.color = hasOfficer ? enabledColor : fadedColor;
                flagmanIcon.color = hasFlagman ? enabledColor : fadedColor;
                fleitmanIcon.color = hasFluitman ? enabledColor : fadedColor;
            }
        }
    }

    /// <summary>
    /// The bar color changes only when the low flag flips. The width is always the full width times
    /// the normalized amount; for example, 0.25 of 200 gives 50. Because enduranceIsLow starts as
    /// false, a first call with false keeps the bar's existing color.
    /// </summary>
    public void SetEndurance(float currentAmountNormalized, bool lowEndurance)
    {
        if (enduranceIsLow != lowEndurance)
        {
            enduranceIsLow = lowEndurance;
            var newColor = lowEndurance ? lowEnduranceBarColor : normalEnduranceBarColor;
            enduranceBarImage.color = newColor;
        }

        var changeSize = enduranceBarMaxSize;
        changeSize.x *= currentAmountNormalized;

        enduranceBar.sizeDelta = changeSize;
    }

    private void ResizeMultipleItems()
    {
        for (int i = 0; i < multipleIcons.Length; i++)
        {
            // Slot i sits at leftPadding + i × distanceBetween, which gives 52, 112, 172 and so on
            // with the defaults, matching the width formula in ShowMultipleSquadsInfo.
            var newPositionX = leftPadding + distanceBetween * i;
            multipleIcons[i].SetPositionX(newPositionX);
        }
    }

    /// <summary>
    /// An editor-set entry that links a squad type to its sprite; ordering compares only the type.
    /// </summary>
    [Serializable]
    private class IconInfo : IComparable<IconInfo>
    {
        [SerializeField] private SquadInfo.SquadType type;
        [SerializeField] private Sprite sprite;
        [SerializeField] private Vector2 size;

        public SquadInfo.SquadType SquadType => type;
        public Sprite Sprite => sprite;
        public Vector2 Size => size;
        public int CompareTo(IconInfo other)
        {
            return type.CompareTo(other.SquadType);
        }
    }

    /// <summary>
    /// One slot of the multiple layout. It moves and toggles an icon and a count label together,
    /// and it remembers the type it was last given.
    /// </summary>
    [Serializable]
    private class MultipleSquadIconInfo
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text countText;
        private SquadInfo.SquadType currentType;

        public SquadInfo.SquadType CurrentType => currentType;
        public bool IsActive =>icon.gameObject.activeSelf;

        public void SetActive(bool value)
        {
            icon.gameObject.SetActive(value);
            countText.gameObject.SetActive(value);
        }
        
        public void SetText(string text)
        {
            countText.text = text;
        }

        public void SetIconAndType(Sprite newIcon, SquadInfo.SquadType squadType)
        {
            icon.sprite = newIcon;
            currentType = squadType;
        }

        public void SetPositionX(float positionX)
        {
            var positionOfIcon = icon.rectTransform.anchoredPosition;
            positionOfIcon.x = positionX;
            icon.rectTransform.anchoredPosition = positionOfIcon;
            
            var positionOfCountText = countText.rectTransform.anchoredPosition;
            positionOfCountText.x = positionX;
            countText.rectTransform.anchoredPosition = positionOfCountText;
        }
    }
}
