/*
 * A Toggle that also holds a separate selected state with an order number, shown through an
 * outline and an index label. Awake finds its visuals by fixed child positions: child 0 must be
 * the icon, child 1 the group outline, and child 3 the selected outline, whose first child holds
 * the index text. The background tint depends on both isOn and the selected flag. It is refreshed
 * on every value change and on Select or Deselect. CompareTo orders buttons by their selected
 * index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ContentButton : Toggle, IComparable<ContentButton>
{
    [SerializeField] Image groupOutline;
    [Space]
    [SerializeField] UnityEvent onBecameSelected = new UnityEvent();
    [SerializeField] UnityEvent onBecameDeselected = new UnityEvent();

    [SerializeField] GameObject selectedOutline;
    [SerializeField] Text indexText;
    int selectedIndex = -1;

    [SerializeField] Image iconImage;

    bool selected;
    Vector3Int uid;

    public bool Selected { get { return selected; } }
    public int SelectedIndex { get { return selectedIndex; } }
    public Vector3Int UID { get { return uid; } }

    #region Colors
    static readonly Color pressedColor = CachedColors.RepeatedColor( 0.85f);
    static readonly Color selectedColor = CachedColors.RepeatedColor(0.7f);
    static readonly Color pressedAndSelected = CachedColors.RepeatedColor(0.5f);
    static readonly Color white = CachedColors.white;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        iconImage = transform.GetChild(0).GetComponent<Image>();
        groupOutline = transform.GetChild(1).GetComponent<Image>();
        selectedOutline = transform.GetChild(3).gameObject;
        indexText = selectedOutline.transform.GetChild(0).GetComponent<Text>();

        onValueChanged.AddListener(OnPressed);
        // Applies the tint for the starting isOn value, since the listener only fires on later
        // changes.
        OnPressed(isOn);
    }

    private void OnDestroy()
    {
        onBecameSelected.RemoveAllListeners();
        onBecameDeselected.RemoveAllListeners();
    }

    public void Select(int index, bool showIndex)
    {
        selectedOutline.SetActive(true);
        this.selected = true;
        selectedIndex = index;

        if (showIndex)
        {
            // The label is one-based, so index 0 shows 1.
            indexText.text = CachedStrings.IntToString(index + 1);
            indexText.gameObject.SetActive(true);
        }
        else
        {
            indexText.gameObject.SetActive(false);
        }

        targetGraphic.color = GetCurrentColor();
        iconImage.color = selectedColor;

        onBecameSelected.Invoke();
    }
    public void Deselect()
    {
        this.selected = false;
        selectedOutline.SetActive(false);

        targetGraphic.color = GetCurrentColor();
        iconImage.color = white;

        onBecameDeselected.Invoke();
    }

    public void AddSelectedDeselectedEvents(UnityAction selected, UnityAction deselected)
    {
        this.onBecameSelected.AddListener(selected);
        this.onBecameDeselected.AddListener(deselected);
    }

    public void SetOutlineColor(Color color)
    {
        groupOutline.color = color;
    }

    public void SetUID(Vector3Int uid)
    {
        this.uid = uid;
    }

    /// <summary>
    /// Index 2 (label 3) becomes 1 (label 2). The label text is rewritten even when it is hidden.
    /// </summary>
    public void DecreaseSelectedIndexByOne()
    {
        selectedIndex--;
        indexText.text = CachedStrings.IntToString(selectedIndex + 1);
    }

    public void SetIcon(Sprite icon, Vector2 size)
    {
        // A null icon hides the icon object rather than clearing its sprite.
        if (icon == null)
        {
            iconImage.gameObject.SetActive(false);
        }
        else
        {
            iconImage.sprite = icon;
            iconImage.rectTransform.sizeDelta = size;
        }
    }

    public void UpdateColors()
    {
        targetGraphic.color = GetCurrentColor();
    }

    public int CompareTo(ContentButton other)
    {
        return this.SelectedIndex.CompareTo(other.SelectedIndex);
    }



    private void OnPressed(bool newValue)
    {
        UpdateColors();
    }

    /// <summary>
    /// Selected and pressed gives the 0.5 colour, selected alone gives 0.7, pressed alone gives
    /// 0.85, and otherwise the colour is white.
    /// </summary>
    Color GetCurrentColor()
    {
        bool pressed = this.isOn;

        if (selected && pressed)
            return pressedAndSelected;

        if (selected)
            return selectedColor;

        if (pressed)
            return pressedColor;

        return white;
    }
}
