/*
 * Unit description asset holding prices, icons, sizes, preview settings and a text assembled from
 * lines of phrases. Description builds that text lazily and caches it together with the
 * localization index it was built for. It rebuilds when the cache is empty or the current index
 * differs. Each phrase is either literal text or a key resolved through Localization, with
 * optional spaces around it. Lines are joined by CRLF inside one static StringBuilder.
 */
using System;
using System.Text;
using UnityEngine;

[CreateAssetMenu(fileName = "New Squad Decription", menuName = "Managers/Squad/Squad Decription")]
public class DescriptionSO : ScriptableObject
{
    public string Description
    {
        get
        {
            int languageIndex = Localization.Instance.CurrentLocalizationIndex;
            
            // A description that comes out empty is rebuilt on every read, because the empty check
            // fails each time.
            if (string.IsNullOrEmpty(generatedDescription) || languageIndex != this.languageIndex)
                generatedDescription = GenerateDescription();

            this.languageIndex = languageIndex;
            
            return generatedDescription;
        }
    }

    public int PriceMoney => priceMoney;
    public int PriceWood => priceWood;
    public Sprite Icon => icon;
    /// <summary>
    /// Returns the same sprite as Icon.
    /// </summary>
    public Sprite SmallIcon => icon;
    public Vector2 SizeNormalized => sizeNormalized;
    public Vector2 SizeInGame => sizeInGame;
    public SoldierPreview.PreviewType PreviewType
    {
        get => previewType; 
        set => previewType = value;
    }
    public SpriteAnimatorController SpriteAnimator => spriteAnimatorController;
    public string AnimationName => animationName;
    public Sprite SpritePreview => spritePreview;
    public Vector2 Offset => offset;

    public RuntimeAnimatorController UnityAnimatorController => unityAnimatorController;

    /// <summary>
    /// Static, so it is shared by every instance. GenerateDescription clears it after reading the
    /// result, so each build starts from empty.
    /// </summary>
    private static StringBuilder builder = new StringBuilder(512);
    /// <summary>
    /// Goes between lines only, never after the last one.
    /// </summary>
    private static string nextLine = "\r\n";
    
    [SerializeField] private Line[] descriptionLines = null;

    [Space]
    [SerializeField] private int priceMoney = 0;
    [SerializeField] private int priceWood = 0;

    [Space]
    [SerializeField] private Sprite icon = null;
    [SerializeField] private Vector2 sizeNormalized = default;
    [SerializeField] private Vector2 sizeInGame = default;

    [Space]
    [SerializeField] private SoldierPreview.PreviewType previewType = SoldierPreview.PreviewType.SpriteAnimator;
    [Space]
    [SerializeField] private SpriteAnimatorController spriteAnimatorController = null;
    [SerializeField] private string animationName = "Idle";

    [Space]
    [SerializeField] private Sprite spritePreview = null;
    [SerializeField] private Vector2 offset = default;

    [Space]
    [SerializeField] private RuntimeAnimatorController unityAnimatorController = null;
    
    private string generatedDescription = null;
    /// <summary>
    /// Starts at -1 so the first read always builds the text.
    /// </summary>
    private int languageIndex = -1;
    
    private string GenerateDescription()
    {
        Localization localization = Localization.Instance;

        for (int i = 0; i < descriptionLines.Length; i++)
        {
            var line = descriptionLines[i];
            foreach (Phrase phrase in line.phrases)
            {
                // SpaceAdd is a flags enum, so a value of 3 (Before and After) puts a space on
                // both sides of the phrase.
                if (phrase.addSpace.HasFlag(Phrase.SpaceAdd.Before))
                    builder.Append(' ');

                if (phrase.type == Phrase.Type.String)
                {
                    builder.Append(phrase.value);
                }
                else if (phrase.type == Phrase.Type.LocalizationKey)
                {
                    string translatedPhrase = localization.GetPhrase(phrase.value);
                    builder.Append(translatedPhrase);
                }

                if (phrase.addSpace.HasFlag(Phrase.SpaceAdd.After))
                    builder.Append(' ');
            }

            // Three lines produce two separators.
            if (i != descriptionLines.Length - 1)
                builder.Append(nextLine);
        }

        string result = builder.ToString();
        builder.Clear();
        return result;
    }
    
    [Serializable]
    private class Line
    {
        public Phrase[] phrases;
    }

    [Serializable]
    public class Phrase
    {
        public Type type;
        public SpaceAdd addSpace;
        public string value = string.Empty;

        [Flags]
        public enum SpaceAdd
        {
            None = 0,
            Before = 1,
            After = 2
        }

        public enum Type
        {
            String,
            LocalizationKey
        }
    }
}
