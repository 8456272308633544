/*
 * Unity singleton that loads localization text assets from Resources and looks up phrases for the
 * selected language. Initialize parses the default language at once, and SetLocalization parses
 * any other language the first time it is chosen and caches it by enum value. Instance builds the
 * manager from a prefab on first access, and Awake destroys a second copy.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Localization;

public class Localization : MonoBehaviour
{
    public enum Language { Russian, English, Ukraine }

    private static Localization instance = null;

    [SerializeField]
    private Language defaultLocalizationLanguage;
    [Space]
    [SerializeField]
    private string[] localizationsPath;

    private LocalizedWords currentLocalization;
    private LocalizedWords defaultLocalization;
    private LocalizedWords[] builtInLocalizations;
    private List<LocalizedWords> allLocalizations;

    private bool initialized = false;

    /// <summary>
    /// Matches by reference, and each index equals a Language value because the list is copied from
    /// the enum-indexed array.
    /// </summary>
    public int CurrentLocalizationIndex => allLocalizations.IndexOf(currentLocalization);

    public static Localization Instance
    {
        get
        {
            if (instance == null)
                CreateInstance();
            return instance;
        }
    }

    private void Awake()
    {
        Initialize(defaultLocalizationLanguage);

        // Initialize returned early because another instance already existed, so this copy removes
        // itself.
        if (instance != this)
            Destroy(gameObject);
    }

    public void Initialize(Language startLanguage)
    {
        // Runs at most once per object and not at all once a singleton exists. The call in
        // CreateInstance returns here if Awake has already initialized the new object.
        if (initialized || instance != null)
            return;

        initialized = true;

        builtInLocalizations = new LocalizedWords[localizationsPath.Length];
        defaultLocalization = LoadBuiltInLocalization(defaultLocalizationLanguage);
        builtInLocalizations[(int)defaultLocalizationLanguage] = defaultLocalization;
        SetLocalization(startLanguage);
        instance = this;
        allLocalizations = new List<LocalizedWords>(builtInLocalizations);
        DontDestroyOnLoad(gameObject);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// If "hi" is missing in the current language but is "Hello" in the default, this returns
    /// "MISSPHR $hi. Default:Hello". If it is missing in both, it returns "FULL_MISSPHR $hi".
    /// </summary>
    public string GetPhrase(string key)
    {
        if (currentLocalization.TryGetPhrase(key, out string phrase))
            return phrase;
        else if (defaultLocalization.TryGetPhrase(key, out string defaultPhrase))
            return $"MISSPHR ${key}. Default:{defaultPhrase}";
        return $"FULL_MISSPHR ${key}";
    }

    public bool HasPhrase(string key)
    {
        return currentLocalization.HasPhrase(key);
    }

    public void SetLocalization(Language language)
    {
        int index = (int)language;
        LocalizedWords localization = builtInLocalizations[index];
        // A null slot means this language has not been parsed yet.
        if (localization == null)
        {
            localization = LoadBuiltInLocalization(language);
            builtInLocalizations[index] = localization;
            allLocalizations[index] = localization;
        }
        currentLocalization = localization;
    }

    #region Loading
    private LocalizedWords LoadBuiltInLocalization(Language language)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(localizationsPath[(int)language]);
        LocalizedWords localization = LocalizedWords.CreateFromString(textAsset.text);
        Resources.UnloadAsset(textAsset);
        return localization;
    }

    private static Localization CreateInstance()
    {
        Localization localization = Instantiate(Resources.Load<Localization>("Prefabs/Localization Manager"));
        localization.Initialize(Language.Russian);
        return localization;
    }
    #endregion
}
