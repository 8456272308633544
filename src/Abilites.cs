/*
 * Wraps the UI hierarchies of ability buttons so that callers can drive them without finding
 * children. PriceInfo finds a background, coin and wood icons and coin and wood amount texts by
 * child index and shows only the nonzero price rows. ButtonInfo caches a button's RectTransform,
 * Button, target Image and icon, and swaps between the shared pressed and unpressed sprites.
 * CountButtonInfo and ReloadButtonInfo use other child layouts, so they pass setPrice false to the
 * base constructor and then build their PriceInfo from their own child index. The static sprites
 * must be assigned before any pressed or max state is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PriceInfo
{
    //CurrentPrice
    public RectTransform backgroundRect;

    public GameObject coinIcon;
    public GameObject coinPrice;
    public Text coinPriceText;

    public GameObject woodIcon;
    public GameObject woodPrice;
    public Text woodPriceText;

    //private
    private RectTransform coinIconRect;

    private RectTransform coinPriceRect;

    private RectTransform woodIconRect;

    private RectTransform woodPriceRect;

    /// <summary>
    /// Background sizes: 50 high fits both the coin row and the wood row, and 35 fits one row; the
    /// width stays 63 in both.
    /// </summary>
    private Vector2 rectFullSize = new Vector2(63f, 50f);
    private Vector2 rectHalfSize = new Vector2(63f, 35f);

    /// <summary>
    /// Fixed layout for the two rows: the coin row sits at y 7.5 above the wood row at y -11.2,
    /// with each icon to the left of its amount.
    /// </summary>
    private Vector2 coinIconPosition = new Vector2(-16.4f, 7.5f);
    private Vector2 coinPricePosition = new Vector2(11.17f, 7.5f);
    private Vector2 woodIconPosition = new Vector2(-16.4f, -11.2f);
    private Vector2 woodPricePosition = new Vector2(11.17f, -11.2f);

    /// <summary>
    /// Expects the price object's children in the order background, coin icon, coin amount, wood
    /// icon, wood amount, and overwrites whatever positions the prefab gave the icons and amounts.
    /// </summary>
    public PriceInfo(Transform priceTransform)
    {
        backgroundRect = priceTransform.GetChild(0).GetComponent<RectTransform>();
        coinIcon = priceTransform.GetChild(1).gameObject;
        coinIconRect = coinIcon.GetComponent<RectTransform>();
        coinPrice = priceTransform.GetChild(2).gameObject;
        coinPriceRect = coinPrice.GetComponent<RectTransform>();
        coinPriceText = coinPrice.GetComponent<Text>();
        woodIcon = priceTransform.GetChild(3).gameObject;
        woodIconRect = woodIcon.GetComponent<RectTransform>();
        woodPrice = priceTransform.GetChild(4).gameObject;
        woodPriceRect = woodPrice.GetComponent<RectTransform>();
        woodPriceText = woodPrice.GetComponent<Text>();

        //PositionFix
        coinIconRect.anchoredPosition = coinIconPosition;
        coinPriceRect.anchoredPosition = coinPricePosition;
        woodIconRect.anchoredPosition = woodIconPosition;
        woodPriceRect.anchoredPosition = woodPricePosition;
    }

    public void Set(DescriptionSO description)
    {
        Set(description.PriceMoney, description.PriceWood);
    }

    /// <summary>
    /// Example: coins 30 and wood 0 give the 63x35 background with only the coin row shown, while
    /// coins 30 and wood 5 give 63x50 with both rows. Both texts are rewritten on every call, even
    /// for a hidden row.
    /// </summary>
    public void Set(int coinsAmount, int woodAmount)
    {
        //Размер
        Vector2 backgroundSizeTarget = (coinsAmount != 0 && woodAmount != 0) ? rectFullSize : rectHalfSize;

        //Показ
        bool coinShowed = coinsAmount != 0;
        bool woodShowed = woodAmount != 0;

        //Назначение
        backgroundRect.sizeDelta = backgroundSizeTarget;

        coinIcon.SetActive(coinShowed);
        coinPrice.SetActive(coinShowed);
        coinPriceText.text = CachedStrings.IntToString(coinsAmount);

        woodIcon.SetActive(woodShowed);
        woodPrice.SetActive(woodShowed);
        woodPriceText.text = CachedStrings.IntToString(woodAmount);
    }
}

/// <summary>
/// Expects child 1 of the button to hold the icon Image and, when setPrice is true, child 2 to hold
/// the price layout that PriceInfo reads.
/// </summary>
[Serializable]
public class ButtonInfo
{
    //Opened getters
    public GameObject GameObject
    {
        get { return gameObject; }
    }

    public bool Interactable
    {
        get { return button.interactable; }
        set { button.interactable = value; }
    }

    public bool IsActive
    {
        get { return isActive; }
    }

    //Protected
    protected GameObject gameObject;

    protected Transform transform;

    protected RectTransform rect;
    protected Button button;
    protected Image buttonImage;

    //--prices
    public PriceInfo price;

    protected Image icon;

    //static == one for all instances
    public static Sprite pressedButton;
    public static Sprite unPressedButton;

    //Const Colors
    protected static Color white = Color.white;

    protected static Color grey = Color.grey;

    //Privates
    private bool isActive;

    //Methods
    public void SetPressedState(bool value)
    {
        // The pressed state uses the pressed sprite and greys the icon, and the unpressed state
        // restores the white tint.
        if (value)
        {
            buttonImage.sprite = pressedButton;
            icon.color = grey;
        }
        else
        {
            buttonImage.sprite = unPressedButton;
            icon.color = white;
        }
    }

    /// <summary>
    /// Tracks the last state set here, starting from activeSelf at construction, and skips the
    /// SetActive call when the state would not change.
    /// </summary>
    public void SetActive(bool value)
    {
        //Если состояние не обновилось - выходим
        if (isActive == value)
        {
            return;
        }

        //Выставляем и записываем
        gameObject.SetActive(value);
        isActive = value;
    }

    public void SetRectPosition(Vector2 position)
    {
        rect.anchoredPosition = position;
    }

    //Конструктор, для получения компонентов
    public ButtonInfo(Transform transform, bool setPrice = true)
    {
        this.transform = transform;
        gameObject = transform.gameObject;
        rect = transform.GetComponent<RectTransform>();
        isActive = gameObject.activeSelf;

        button = transform.GetComponent<Button>();
        // The cast throws if the button's target graphic is not an Image.
        buttonImage = (Image)button.targetGraphic;
        //3-й. 0-Я часть кнопки, 1-я иконка, 2-я сама кнопка
        icon = button.transform.GetChild(1).GetComponent<Image>();

        //--prices
        if (setPrice)
        {
            price = new PriceInfo(transform.GetChild(2));
        }
    }
}

/// <summary>
/// Layout: child 2 is the count badge, whose child 0 holds its Text, child 3 is the max marker and
/// child 4 is the price. The base gets setPrice false because its child 2 is the badge and not a
/// price.
/// </summary>
[Serializable]
public class CountButtonInfo : ButtonInfo
{
    //Privates
    private GameObject countGameObject;

    private Text countText;
    private Image countBackImage;
    private bool countShowed = true;

    //Maximum
    private GameObject max;

    private bool maxShowed;

    /// <summary>
    /// Shows the badge again if HideCount hid it, then writes the number.
    /// </summary>
    public void SetCount(int value)
    {
        //Если нет - ебашим с последующим обновлением
        if (!countShowed)
        {
            countShowed = true;
            countGameObject.SetActive(true);
        }

        countText.text = CachedStrings.IntToString(value);
    }

    public void HideCount()
    {
        countGameObject.SetActive(false);
        countShowed = false;
    }

    /// <summary>
    /// The max marker is toggled only when its state changes, but the sprite and icon tint are
    /// reapplied on every call, so max gets the same look as the pressed state.
    /// </summary>
    public void SetMaxTextActive(bool value)
    {
        if (maxShowed != value)
        {
            max.SetActive(value);
            maxShowed = value;
        }

        //Если макс - выставляем цвета
        if (value)
        {
            buttonImage.sprite = pressedButton;
            icon.color = grey;
        }
        else
        {
            buttonImage.sprite = unPressedButton;
            icon.color = white;
        }
    }

    public CountButtonInfo(Transform transform) : base(transform, false)
    {
        //CountStuffs
        countGameObject = transform.GetChild(2).gameObject;
        countBackImage = countGameObject.GetComponent<Image>();
        countText = countBackImage.transform.GetChild(0).GetComponent<Text>();
        countShowed = countGameObject.activeSelf;

        //Max
        max = transform.GetChild(3).gameObject;
        max.SetActive(false);
        maxShowed = false;

        //--prices
        price = new PriceInfo(transform.GetChild(4));
    }
}

/// <summary>
/// Layout: child 2 is the reload overlay Image and child 3 is the price.
/// </summary>
[Serializable]
public class ReloadButtonInfo : ButtonInfo
{
    private Image reloadImage;
    private bool isReloading;

    public ReloadButtonInfo(Transform transform) : base(transform, false)
    {
        reloadImage = transform.GetChild(2).GetComponent<Image>();

        price = new PriceInfo(transform.GetChild(3));
    }

    /// <summary>
    /// An amount below 1 means the button is still reloading. The first such call shows the overlay
    /// and blocks the button, and each call sets the fill, so 0.4 fills 40%. Any amount of 1 or
    /// more hides the overlay and makes the button interactable again.
    /// </summary>
    public void SetReloadState(float amount)
    {
        //Если работает
        if (amount < 1f)
        {
            if (!isReloading)
            {
                reloadImage.enabled = true;
                Interactable = false;
                isReloading = true;
            }

            reloadImage.fillAmount = amount;
        }
        //Не работает
        else
        {
            reloadImage.enabled = false;
            Interactable = true;
            isReloading = false;
        }
    }
}
