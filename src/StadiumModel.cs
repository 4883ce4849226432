/// <summary>
/// One stadium from the "stadiums" config: its details, its prices from the "transaction" config and
/// whether the active team owns it.
/// </summary>
public class StadiumModel
{
	public string Name { get; private set; }
	public string Reference { get; private set; }
	public string StructReq { get; private set; }
	public int CoinCost { get; set; }
	public int DiamondCost { get; set; }
	public string CoinTransactionID { get; set; }
	public string DiamondTransactionID { get; set; }
	public int Capacity { get; private set; }
	public float RewardModifier { get; private set; }
	public int Phase { get; set; }
	public bool Purchased { get; set; }

	public StadiumModel(string name, string reference, string structReq, int coinCost, int diamondCost, int capacity, float rewardModifier)
	{
		Name = name;
		Reference = reference;
		StructReq = structReq;
		CoinCost = coinCost;
		DiamondCost = diamondCost;
		Capacity = capacity;
		RewardModifier = rewardModifier;
	}
}
