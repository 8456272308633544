/*
 * Tracks one team's money and wood, each clamped between zero and a cap. A change event is raised
 * after every update so listeners can refresh. Initialize must run before the other members. It
 * stores the instance in the static team1 or team2 slot, loads start amounts from LevelSettings,
 * and fetches the icon sprites, a spawned fly-to-corner icon and the UI animators that the
 * Activate methods use. The TryMinus methods spend only when the balance covers the whole cost.
 */
using UnityEngine;
using System;


public class RecourceOfTeam : MonoBehaviour
{
	public static RecourceOfTeam team1;
	public static RecourceOfTeam team2;

	int moneyCount;
	int woodCount;
	int maxMoney = 4000;
	int maxWoodCount = 5000;
	bool team1Recources;
	Animator recourceAnimator;
	Animator coinAnimator;

	MoveToCorner woodIcon;

	public event Action<int> WoodCountChanged;
	public event Action<int> MoneyCountChanged;

	public int MoneyCount => moneyCount;
	public int WoodCount => woodCount;
	public int MaxMoneyCount => maxMoney;
	public int MaxWoodCount => maxWoodCount;

	Sprite woodSprite;
	Sprite coinSprite;

	void OnDestroy()
	{
		// Drops every subscriber on destroy, so the events keep no references to listeners
		// afterwards.
		WoodCountChanged = null;
		MoneyCountChanged = null;
	}

	public void Initialize(bool inTeam1)
	{
		team1Recources = inTeam1;

		if (inTeam1)
		{
			moneyCount = LevelSettings.instance.Team1StartMoney;
			woodCount = LevelSettings.instance.Team1StartWood;
			team1 = this;
		}
		else
		{
			moneyCount = LevelSettings.instance.Team2StartMoney;
			woodCount = LevelSettings.instance.Team2StartWood;
			team2 = this;
		}

		// Fires before icons and animators are fetched; only listeners subscribed before
		// Initialize receive the start amounts.
		MoneyCountChanged?.Invoke(moneyCount);
		WoodCountChanged?.Invoke(woodCount);

		woodSprite = EnviormentManager.instance.GetWoodIconSprite();
		coinSprite = EnviormentManager.instance.GetCoinIconSprite();

		woodIcon = Instantiate(LevelSettings.instance.WoodPrefab, transform).GetComponent<MoveToCorner>();
		woodIcon.UpdateCornerPosition();

		recourceAnimator = MoneyAndWoodUI.Instance.RecourceAnimator;
		coinAnimator = MoneyAndWoodUI.Instance.CoinAnimator;
    }

	public bool HasEnoughMoney(int amount)
	{
		return moneyCount >= amount;
	}

	public bool HasEnoughWood(int amount)
	{
		return woodCount >= amount;
	}

	public bool HasEnoughMoneyAndWood(int moneyAmount, int woodAmount)
	{
		return moneyCount >= moneyAmount && woodCount >= woodAmount;
	}

	public void ChangeWoodCount(int recourceCount)
	{
		// Gains past the cap are cut off: wood 4900 plus 300 becomes 5000, not 5200.
		woodCount = Mathf.Clamp(woodCount + recourceCount, 0, maxWoodCount);
		WoodCountChanged?.Invoke(woodCount);
    }

	public void ChangeMoneyCount(int count)
	{
		moneyCount = Mathf.Clamp(moneyCount + count, 0, maxMoney);
		MoneyCountChanged?.Invoke(moneyCount);
	}

	public void SetMoneyCount(int count)
	{
		moneyCount = Mathf.Clamp(count, 0, maxMoney);
		MoneyCountChanged?.Invoke(moneyCount);
	}

	public void SetWoodCount(int count)
	{
		// Unlike the Try methods, the Set methods take any value and clamp it into range.
		woodCount = Mathf.Clamp(count, 0, maxWoodCount);
		WoodCountChanged?.Invoke(woodCount);
	}


	public void ActivateWoodIcon(Vector3 from)
	{
		woodIcon.Show(from, woodSprite);
		recourceAnimator.SetTrigger("Scale");
	}

	public void ActivateCoinIcon(Vector3 from)
	{
		// Coin pickups reuse the same icon object and only swap in the coin sprite.
		woodIcon.Show(from, coinSprite);
		coinAnimator.SetTrigger("Scale");
	}

	public bool TryMinusWood(int count)
	{
		// A cost equal to the balance passes and leaves exactly zero.
		if (woodCount - count >= 0)
		{
			ChangeWoodCount(-count);
		    return true;
		}

		return false;
	}
	public bool TryMinusMoney(int count)
	{
		if (moneyCount - count >= 0)
		{
			ChangeMoneyCount(-count);
			return true;
		}

		return false;
	}

	public bool TryMinusMoneyAndWood(int moneyAmount, int woodAmount)
	{
		// Both balances are checked before either changes, so a shortfall in one leaves both
		// untouched; on success each event fires separately.
		if (moneyCount >= moneyAmount && woodCount >= woodAmount)
		{
			ChangeMoneyCount(-moneyAmount);
			ChangeWoodCount(-woodAmount);

			return true;
		}

		return false;
	}
}
