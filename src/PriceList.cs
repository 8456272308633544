/*
 * Stores pairs of integer fields, one pair per named entry, plus an array of UltraPrice entries,
 * as a ScriptableObject asset created from the Managers/PriceList asset menu. It has no logic, so
 * every value is whatever was set on the asset in the Inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPriceList", menuName = "Managers/PriceList")]
public class PriceList : ScriptableObject
{
	public int pvtM, pvtW;

	[Space]
	public int sniperM, sniperW;

	[Space]
	public int grenadierM, grenadierW;

	[Space]
	public int shotgunM, shotgunW;

	[Space]
	public int officerM, officerW;

	[Space]
	public int flagmanM, flagmanW;

	[Space]
	public int fleitmanM, fleitmanW;

	[Space]
	public int engineerM, engineerW;

	[Space]
	public int canonSquadM, canonSquadW;

	[Space]
	public int canonArtillerySquadM, canonArtillerySquadW;

	[Space]
	public int canonFireM, canonFireW;

	[Space]
	public int civilM, civilW;

	[Space]
	public int t2pvtM, t2pvtW;

	[Space]
	public int t2sniperM, t2sniperW;

	[Space]
	public int t2grenadierM, t2grenadierW;

	[Header("Ultra Prices")]
	public UltraPrice[] ultraPrices;
}
