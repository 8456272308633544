/*
 * Static source of the Russian user-facing strings: fixed labels and tooltips, texts chosen by a
 * flag or enum, and random picks from three built-in phrase lists. Nothing needs setting up before
 * use, since the lists are static field initializers, but GetTerritoryOwner reads the level type
 * from LevelSettings.instance, which must exist when it is called. Random choices use Unity's
 * Random, so each property read may return a different string.
 */
using UnityEngine;

public static class LocalizationManager
{
    /// <summary>
    /// Headquarters-map greetings; MapTentMessage returns one at random on each read.
    /// </summary>
    static string[] mapMessagesRu = new string[]
        {
            "Мой генерал! На фронте всё отлично!",
            "Доброе утро, мой генерал!",
            "На восточном фронте без перемен.",
            "Русские стремительно отступают!",
            "Наши войска в превосходном состоянии!",
            "К концу месяца мы уже будем у Москвы!",
            "Наполеон гордится вами, мой генерал!",
            "Войска оттесняют русских всё ближе к Москве!",
            "Очередная славная победа во имя Франции!",
            "Vive la France!",
            "Да здравствует Франция!",
            "Здравья желаю!"
        };
    /// <summary>
    /// Surnames shared by GeneralName and OfficerName, which prefix a rank word and draw a fresh
    /// name on every read, so two reads can give different names.
    /// </summary>
    static string[] frenchNamesRu = new string[]
    {
            "Буаселье",
            "Вебер",
            "Нюбурже",
            "Арно",
            "Мерсье",
            "Франсуа",
            "Дюран",
            "Оливье",
            "Готье",
            "Лакомб",
            "Дешам",
            "Гризманн",
            "Ляказетт"
    };
    /// <summary>
    /// Remarks drawn at random by OfficerShooterText.
    /// </summary>
    static string[] officerShooterRu = new string[]
    {
            "Эти мишени сражаются лучше наших солдат!",
            "Пьяные русские сражаются лучше вас, кретины!",
            "Похоже, что эти салаги не держали в руках ничего тяжелее багета!",
            "Занимайтесь делом, а не жуйте жаб!",
            "Советую целиться, прежде чем выстрелить!",
            "А вот этот выстрел неплох! По меркам слепого.",
            "Раз в год и эти ослы попадают!",
            "Кретины! Смотрите не на меня, а на мишени!"
    };

    public static string GetWinLoseText(bool team1Win)
    {
        // True selects the victory line, false the defeat line.
        if(team1Win) return "Победа, генерал!";
        return "Поражение";
    }

    public static string GetBattleTimeText()
    {
        return "Время в бою: ";
    }

    public static string GetAutoConnectSquadsToolTip(bool canAutoConnect)
    {
        if(canAutoConnect) return "Отряды могут самостоятельно объединяться";
        return "Ручное объединение отрядов";
    }
    public static string GetEngineersFindRecourceToolTip(bool onlyNearBase)
    {
        if(onlyNearBase) return "Инженеры теперь собирают ресурсы только у базы";
        return "Инженеры теперь собирают ресурсы везде";
    }
    public static string GetFixBaseToolTip()
    {
        return "База починена";
    }
    public static string ClerfeName
    {
        get { return "Инструктор Клэрфе"; }
    }
    public static string MapTentMessage
    {
        // Random.Range with integer arguments excludes the upper bound, so the index runs from 0
        // to Length - 1 and every entry can be chosen; with twelve messages it yields 0 to 11.
        get { return mapMessagesRu[Random.Range(0, mapMessagesRu.Length)]; }
    }
    public static string GeneralName
    {
        get { return "Генерал " + frenchNamesRu[Random.Range(0, frenchNamesRu.Length)]; }
    }
    public static string OfficerName
    {
        get { return "Офицер " + frenchNamesRu[Random.Range(0, frenchNamesRu.Length)]; }
    }
    public static string OfficerShooterText
    {
        get { return officerShooterRu[Random.Range(0, officerShooterRu.Length)]; }
    }
    public static string NoPerkChoosedName
    {
        get { return "Перк не выбран"; }
    }
    public static string NoPerkChoosedDescription
    {
        get { return "Выберите перк для просмотра его описания"; }
    }
    public static string GetDeadBodiesGraveyardDescription(DeadBodiesCemetery.SoldiersGraveType type)
    {
        // Open air and mass grave have their own texts; individual graves and any other value fall
        // to the default. Each text is a title line and a description separated by a newline.
        switch (type)
        {
            case DeadBodiesCemetery.SoldiersGraveType.OpenAir:
                return "Не закапывать тела\nТела погибших остаются гнить на воздухе, это снизит боевой дух солдат, но не стоит денег.";
            case DeadBodiesCemetery.SoldiersGraveType.MassGrave:
                return "Братская могила\nТела погибших закапывают в общую могилу, это не снизит боевой дух, но стоит денег.";
            default:
                return "Индивидуальные могилы\nКаждого погибшего закапывают в личную могилу, это повысит боевой дух, но стоит больших денег.";
        }
    }
    public static string GetTerritoryOwner(CaptureFlag.VillageOwner newOwner)
    {
        // City is checked first, then village; any other level type gets the generic territory
        // wording. In each branch an owner other than France or Russia reads as neutral.
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.City)
        {
            switch (newOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    return "Улица захвачена французами";
                case CaptureFlag.VillageOwner.Russia:
                    return "Улица захвачена русскими";
                default:
                    return "Улица нейтральна";
            }
        }
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.Village)
        {
            switch (newOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    return "Деревня захвачена французами";
                case CaptureFlag.VillageOwner.Russia:
                    return "Деревня захвачена русскими";
                default:
                    return "Деревня нейтральна";
            }
        }

            switch (newOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    return "Территория захвачена французами";
                case CaptureFlag.VillageOwner.Russia:
                    return "Территория захвачена русскими";
                default:
                    return "Территория нейтральна";
            }
    }
    public static string GetGoToMainMenuText(bool isMultiplayer)
    {
        if (isMultiplayer) return "Покинуть сервер";
        return "Выйти в меню";
    }
    public static string GetInCanonModeText(bool shootBetween2Point)
    {
        // True asks for two artillery targets, false for one.
        if (shootBetween2Point) return "Выберите 2 цели для артилерии";
        return "Выберите цель для артилерии";
    }
    public static string GetLevelNameType(MainMenu.LevelType type)
    {
        switch (type)
        {
            case MainMenu.LevelType.Training:
                return "Тренировка";
            case MainMenu.LevelType.Story:
                return "История";
            case MainMenu.LevelType.Level:
                return "Уровень";
            case MainMenu.LevelType.Other:
                return "Другое";
            // Any value not listed gets the unknown label.
            default:
                return "Неизвестно";
        }
    }
}
