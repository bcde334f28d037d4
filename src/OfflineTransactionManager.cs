/*
 * Queues purchases and rewards made while offline as OfflineTransaction records. After each change
 * the queue is saved to PlayerPrefs under "Offline" as encrypted, semicolon-separated JSON, and it
 * is reloaded when the singleton is first accessed. GetAllTransactions folds the queue into one
 * TransactionTotal and empties it, and ConvertToSFS packs that total into an SFSObject. Costs are
 * stored as negative amounts and rewards as positive ones, so a plain sum gives the net change for
 * each currency.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Sfs2X.Entities.Data;
using ObjectPersistence;

[Serializable]
public class OfflineTransaction
{
	public enum TransactionType
	{
		PlayerPurchase,
		BatPurchase,
		GlovePurchase,
		CleatPurchase,

		CoinReward,
		BuckReward,
		ConsumablesUnlocked
	}

	public TransactionType Type;
	/// <summary>
	/// Item ID for purchases, the consumable value for ConsumablesUnlocked, and 0 for coin and buck
	/// rewards.
	/// </summary>
	public int Value;
	public Currency.Type Currency;
	/// <summary>
	/// Negative for purchases and unlocks and positive for rewards.
	/// </summary>
	public int CurrencyAmount;

	/// <summary>
	/// All fields are ints or enums, which JsonUtility writes as numbers, so the output never
	/// contains the ';' separator.
	/// </summary>
	public string ToJson()
	{
		return JsonUtility.ToJson( this );
	}

	public override string ToString()
	{
		return string.Format( "[OfflineTransaction] Type: {0}, Value: {1}, CurrType: {2}, CurrAmt: {3}", Type.ToString(), Value, Currency.ToString(), CurrencyAmount );
	}

	public static OfflineTransaction CreateFromJsonString( string s )
	{
		return JsonUtility.FromJson<OfflineTransaction>( s );
	}
}

public class OfflineTransactionManager
{
	private const char JSON_SEPARATOR = ';';

	const string PREF_KEY = "Offline";

	private static OfflineTransactionManager _instance;
	static public OfflineTransactionManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new OfflineTransactionManager();
				_instance.RetrieveFromDisk();
			}
			return _instance;
		}
	}

	List<OfflineTransaction> _transactions = new List<OfflineTransaction>();

	public bool HasPendingTransactions { get { return _transactions.Count > 0; } }

	/// <summary>
	/// Any equipment type other than Bat or Glove is recorded as a cleat purchase. The cost is
	/// negated, so a cost of 500 becomes -500.
	/// </summary>
	public void AddEquipmentTransaction( EquipmentStore.eEquipmentType equipment, int equipID, Currency.Type currency, int cost  )
	{
		OfflineTransaction.TransactionType tType;
		if( equipment == EquipmentStore.eEquipmentType.Bat )
			tType = OfflineTransaction.TransactionType.BatPurchase;
		else if( equipment == EquipmentStore.eEquipmentType.Glove )
			tType = OfflineTransaction.TransactionType.GlovePurchase;
		else tType = OfflineTransaction.TransactionType.CleatPurchase;

		AddTransaction( tType, equipID, currency, cost * -1 );
	}
	
	public void AddPlayerTransaction( int playerID, int cost  )
	{
		// Player purchases are always charged in SeltaLor.
		AddTransaction( OfflineTransaction.TransactionType.PlayerPurchase, playerID, Currency.Type.SeltaLor, cost * -1 );
	}

	/// <summary>
	/// Any currency other than Coins is recorded as a buck reward.
	/// </summary>
	public void AddCurrencyTransaction( Currency.Type currencyType, int amount)
	{
		if( currencyType == Currency.Type.Coins )
			AddCoinTransaction( amount );
		else
			AddBuckTransaction( amount );
	}

	public void AddCoinTransaction( int coinAmount )
	{
		AddTransaction( OfflineTransaction.TransactionType.CoinReward, 0, Currency.Type.Coins, coinAmount );
	}

	public void AddBuckTransaction( int buckAmount )
	{
		AddTransaction( OfflineTransaction.TransactionType.BuckReward, 0, Currency.Type.SeltaLor, buckAmount );
	}

	public void AddConsumableTransaction( int consumableValue, Currency.Type costType, int amount )
	{
		AddTransaction( OfflineTransaction.TransactionType.ConsumablesUnlocked, consumableValue, costType, amount * -1 );
	}

	/// <summary>
	/// Saves the whole queue to disk after every single addition.
	/// </summary>
	public void AddTransaction( OfflineTransaction.TransactionType type, int value, Currency.Type currency, int amount )
	{
		var t = new OfflineTransaction();
		t.Type = type;
		t.Value = value;
		t.Currency = currency;
		t.CurrencyAmount = amount;
		_transactions.Add( t );
		Debug.Log("Adding offline transaction: " + t.ToString() );
		SaveToDisk();
	}

	/// <summary>
	/// A 1000-buck player purchase (-1000) plus a 50-buck reward gives Bucks -950.
	/// ConsumablesUnlocked takes the last such record rather than a sum. The queue and its saved
	/// copy are cleared, so the returned totals are the only remaining record and a second call
	/// returns empty totals.
	/// </summary>
	public TransactionTotal GetAllTransactions()
	{
		var totals = new TransactionTotal();
		foreach( var trans in _transactions )
		{
			if( trans.Type == OfflineTransaction.TransactionType.PlayerPurchase )
				totals.Players.Add( trans.Value );
			else if( trans.Type == OfflineTransaction.TransactionType.BatPurchase )
				totals.Bats.Add( trans.Value );
			else if( trans.Type == OfflineTransaction.TransactionType.GlovePurchase )
				totals.Gloves.Add( trans.Value );
			else if( trans.Type == OfflineTransaction.TransactionType.CleatPurchase )
				totals.Cleats.Add( trans.Value );
			else if( trans.Type == OfflineTransaction.TransactionType.ConsumablesUnlocked )
				totals.ConsumablesUnlocked = trans.Value;

			// Amounts in currencies other than Coins and SeltaLor are left out of both totals.
			if( trans.Currency == Currency.Type.Coins )
				totals.Coins += trans.CurrencyAmount;
			else if( trans.Currency == Currency.Type.SeltaLor )
				totals.Bucks += trans.CurrencyAmount;
		}

		_transactions.Clear();
		SaveToDisk();
		return totals;
	}

	/// <summary>
	/// Every record is followed by a ';', so the string ends with a separator.
	/// </summary>
	public string SerializeTransactions()
	{
		string ser = string.Empty;

		foreach( var trans in _transactions )
		{
			ser += trans.ToJson();
			ser += JSON_SEPARATOR.ToString();
		}

		return ser;
	}

	public void DeserializeTransactions( string ser )
	{
		var list = new List<OfflineTransaction>();
		// The trailing separator yields an empty last piece, which the empty check skips.
		var allTrans = ser.Split( new char[]{ JSON_SEPARATOR } );
		foreach( var trans in allTrans )
		{
			if( string.IsNullOrEmpty( trans ) )
				continue;

			var o = OfflineTransaction.CreateFromJsonString( trans );
			if( o != null )
				list.Add( o );
		}

		// Replaces the queue entirely; pieces that parse to null are dropped.
		_transactions = list;
	}

	private void SaveToDisk()
	{
		string s = string.Empty;
		if( _transactions.Count > 0 )
			s = SerializeTransactions();

		// An empty queue removes the key instead of storing an empty value.
		if( string.IsNullOrEmpty( s ) )
			PlayerPrefs.DeleteKey( PREF_KEY );
		else
		{
			string encrypted = Encryption.EncryptString( s );
			PlayerPrefs.SetString( PREF_KEY, encrypted );
		}
	}

	private void RetrieveFromDisk()
	{
		var encrypted = PlayerPrefs.GetString( PREF_KEY, string.Empty );

		// A missing key leaves an empty queue.
		if( string.IsNullOrEmpty( encrypted ) )
			_transactions = new List<OfflineTransaction>();
		else
		{
			var ser = Encryption.DecryptString( encrypted );
			DeserializeTransactions( ser );
		}
	}
}

public class TransactionTotal
{
	public int Coins;
	public int Bucks;
	public List<int> Players = new List<int>();
	public List<int> Bats = new List<int>();
	public List<int> Gloves = new List<int>();
	public List<int> Cleats = new List<int>();
	public int ConsumablesUnlocked;

	/// <summary>
	/// Lists become int arrays and the totals become ints, under fixed keys such as "players",
	/// "bucks" and "consumables_unlocked".
	/// </summary>
	public static ISFSObject ConvertToSFS( TransactionTotal totals )
	{
		ISFSObject sfsObj = SFSObject.NewInstance();
		sfsObj.PutIntArray( "players", totals.Players.ToArray() );
		sfsObj.PutIntArray( "bats", totals.Bats.ToArray() );
		sfsObj.PutIntArray( "gloves", totals.Gloves.ToArray() );
		sfsObj.PutIntArray( "cleats", totals.Cleats.ToArray() );
		sfsObj.PutInt( "bucks", totals.Bucks );
		sfsObj.PutInt( "coins", totals.Coins );
		sfsObj.PutInt( "consumables_unlocked", totals.ConsumablesUnlocked );
		return sfsObj;
	}
}
