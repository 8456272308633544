using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD counters of each team's coins and wood, and the price of what is being hired or built.
/// A positive price is shown as a cost ("-50"), a negative one as a refund ("+50"), zero as
/// nothing.
/// </summary>
public class MoneyAndWoodUI : MonoBehaviour
{
    private static MoneyAndWoodUI instance;
    public static MoneyAndWoodUI Instance => instance;

    [SerializeField] private Text team1MoneyText;
    [SerializeField] private Text team1WoodText;
    [SerializeField] private Text team2MoneyText;
    [SerializeField] private Text team2WoodText;
    [Space]
    [SerializeField] private Text moneyPriceText;
    [SerializeField] private Text woodPriceText;
    [Space]
    [SerializeField] private Animator coinAnimator;
    [SerializeField] private Animator recourceAnimator;

    public Animator CoinAnimator => coinAnimator;
    public Animator RecourceAnimator => recourceAnimator;

    private void Awake()
    {
        instance = this;
        SetCurrentPrice(0, 0);
    }

    private IEnumerator Start()
    {
        // The team resources are created while the level starts, so they are read one frame later.
        yield return null;

        Bind(RecourceOfTeam.team1, team1MoneyText, team1WoodText);
        Bind(RecourceOfTeam.team2, team2MoneyText, team2WoodText);
    }

    private void Bind(RecourceOfTeam team, Text moneyText, Text woodText)
    {
        team.MoneyCountChanged += count => moneyText.text = count.ToString();
        team.WoodCountChanged += count => woodText.text = count.ToString();

        moneyText.text = team.MoneyCount.ToString();
        woodText.text = team.WoodCount.ToString();
    }

    public void SetCurrentPrice(int moneyPrice, int woodPrice)
    {
        moneyPriceText.text = PriceToString(moneyPrice);
        woodPriceText.text = PriceToString(woodPrice);
    }

    private static string PriceToString(int price)
    {
        if (price == 0)
            return string.Empty;

        return price > 0 ? "-" + price : "+" + (-price);
    }
}
