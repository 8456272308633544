/*
 * Builds a level's number label under a level object: a background sprite at a fixed local offset,
 * with one child sprite per decimal digit laid out horizontally and centred on it. Digits are
 * drawn five sorting steps above the background in a fixed brown tint. Each digit indexes
 * numbersSprites directly, so that array must hold the sprites for 0 to 9 in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelNumber
{
    [SerializeField] private Vector2 backgroundLocalPosition = new Vector2(0, -0.35f);
    [SerializeField] private float distanceBetweenNumbers = 0.17f;
    [SerializeField] private int sortingOrder = 0;
    [Space]
    [SerializeField] private Sprite numbersBackgroundSprite = null;
    [SerializeField] private Sprite[] numbersSprites = null;

    public void CreateLevelNumber(int levelIndex, Transform levelParent)
    {
        var numbers = NumbersToDigits(levelIndex);
        var backgroundTransform = new GameObject("Level Number", typeof(SpriteRenderer)).transform;
        backgroundTransform.SetParent(levelParent);
        backgroundTransform.localPosition = backgroundLocalPosition;

        var backgroundSprite = backgroundTransform.GetComponent<SpriteRenderer>();
        backgroundSprite.sortingOrder = sortingOrder;
        backgroundSprite.sprite = numbersBackgroundSprite;

        Vector2 oldPosition = Vector2.zero;
        // Shifts the first digit left by half the row width. With 3 digits and a spacing of 0.17,
        // the start is -0.17, giving digits at -0.17, 0 and 0.17. One digit sits at 0.
        oldPosition.x -= distanceBetweenNumbers * (Mathf.Clamp(numbers.Length - 1, 0, int.MaxValue) / 2f);
        for (int i = 0; i < numbers.Length; i++)
        {
            var number = numbers[i];
            var numberTransform = new GameObject(number.ToString(), typeof(SpriteRenderer)).transform;
            numberTransform.SetParent(backgroundTransform);

            var numberLocalPosition = oldPosition;
            numberLocalPosition.x += distanceBetweenNumbers * i;

            numberTransform.localPosition = numberLocalPosition;

            var numberSprite = numberTransform.GetComponent<SpriteRenderer>();
            numberSprite.sortingOrder = sortingOrder + 5;
            numberSprite.sprite = numbersSprites[number];
            numberSprite.color = new Color(0.21f, 0.14f, 0.09f, 1f);
        }
    }

    /// <summary>
    /// Splits a value into its digits, most significant first. The Stack returns items in reverse
    /// push order, so 305 pushes 5, 0, 3 and yields [3,0,5].
    /// </summary>
    public int[] NumbersToDigits(int value)
    {
        var digits = new Stack<int>();

        while (value > 0)
        {
            digits.Push(value % 10);
            value /= 10;
        }

        // Zero and negative values skip the loop and come out as [0].
        if (digits.Count == 0)
            digits.Push(0);

        return digits.ToArray();
    }
}
