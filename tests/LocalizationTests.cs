/*
 * Checks the Localization singleton. Reading Instance twice gives the same manager, and a lookup
 * in the default table returns its phrase. A key found in no table comes back as a FULL_MISSPHR
 * marker with the key. SetLocalization switches the active table and index. A second manager
 * removes itself, so one remains. The fallback test places its own manager with three table paths.
 * There, a key missing from the English table returns a MISSPHR text that carries the default
 * table's phrase.
 */
using UnityEngine;
using Xunit;

// localized phrase lookup with fallback to the default language, and the language switch.
public class LocalizationTests : World
{
    [Fact]
    public void InstanceComesFromThePrefabAndSwitchesLanguage()
    {
        Localization localization = Localization.Instance;

        Assert.Same(localization, Localization.Instance);
        Assert.Equal("Описание отсутствует", localization.GetPhrase("DESC_EMPY"));
        Assert.Equal("FULL_MISSPHR $NO_SUCH_KEY", localization.GetPhrase("NO_SUCH_KEY"));

        localization.SetLocalization(Localization.Language.English);
        Assert.Equal("No description", localization.GetPhrase("DESC_EMPY"));
        // After the switch to English, the current index is 1.
        Assert.Equal(1, localization.CurrentLocalizationIndex);
        Frames(2);
        Assert.Single(Object.FindObjectsOfType<Localization>());
    }

    [Fact]
    public void KeyMissingFromCurrentTableFallsBackToTheDefaultOne()
    {
        // Roots Resources at the test data folder, so the Tables paths set below resolve to files.
        Resources.root = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "Resources");
        GameObject go = Make("Localization Manager", typeof(Localization));
        Localization placed = go.GetComponent<Localization>();
        Set(placed, "defaultLocalizationLanguage", Localization.Language.Russian);
        Set(placed, "localizationsPath", new[] { "Tables/Russian", "Tables/English", "Tables/Ukraine" });
        go.SetActive(true);

        Assert.Same(placed, Localization.Instance);
        placed.SetLocalization(Localization.Language.English);
        Assert.True(placed.HasPhrase("HELLO"));
        Assert.False(placed.HasPhrase("ONLY_RU"));
        Assert.Equal("MISSPHR $ONLY_RU. Default:Только по-русски", placed.GetPhrase("ONLY_RU"));
    }

    [Fact]
    public void SecondManagerInASceneRemovesItself()
    {
        Localization first = Localization.Instance;
        GameObject extra = Object.Instantiate(Resources.Load<Localization>("Prefabs/Localization Manager")).gameObject;
        Frames(1);

        // Unity's overloaded == reports a destroyed object as null. This check shows the extra
        // manager was removed within the frame.
        Assert.True(extra == null);
        Assert.Same(first, Localization.Instance);
    }
}
