/*
 * Defines hit-testable items and a static registry for them. Each ItemBehaviour registers with
 * ItemManager in Start, grouped by its type, and unregisters when destroyed or once it starts
 * flying to the player. ItemManager.Hit tests one position step against the registered items until
 * one reports a hit. A hit calls TriggerPlayer, which plays a pooled sound and then sends a
 * message and/or destroys the item according to its type. JetPoint is a clickable trigger that
 * launches a jet at its own position.
 */
using UnityEngine;
using System.Collections;

using XGame;
using XUtility;
using System;

[AddComponentMenu("X/Imtems/General")]
public class ItemBehaviour : MonoBehaviour
{
	public enum ItemType : int
	{
		Coin,
		Hinder,
		Hole,
		Symbol,
		JetPoint,
		RedSoul,
		BlueSoul,
		Max
	}


	public Vector2 TriggerCenter;
	public Vector2 TriggerSize;
	public int ID;
	public float Level;
	[SerializeField]
	protected ItemType itemType;
	[SerializeField]
	protected float changeValue;
	protected PlayerBehaviour player;
	Vector3 dis;
	

	Vector2 triggerSizeInit;
	Vector2 triggerCenterInit;

	public ItemType Type { get {return itemType;} }

	uint guid;

	bool enableBehaviour = true;

	/// <summary>
	/// Works only once. The item is marked disabled, dropped from the registry in LateUpdate, and
	/// flown toward half the player's height, triggering on arrival.
	/// </summary>
	public bool MoveToPlayer()
	{
		if (!enableBehaviour)
			return false;

		enableBehaviour = false;
		MoveTo.Move(transform, player.transform, Vector3.up  * player.Motion.RealHeight / 2, 5,TriggerPlayer);
		return true;
	}


	public virtual bool Hit(Vector3 pos,Vector3 nextPos)
	{
		if (!gameObject.activeInHierarchy)
			return false;

		// After a hit, the item is ignored for one second.
		if (Time.time < triggerTime)
			return false;

		if (GameSettings.ItemIgnoreHit[(int)Type])
			return false;

		dis = pos - transform.position;
		dis.x -= TriggerCenter.x;
		dis.y -= TriggerCenter.y;

		// The box spans TriggerSize half-extents around TriggerCenter and is extended downward by
		// the player's height, so a player whose position lies up to that height below the box
		// still overlaps; size (1,1) with height 2 accepts a y offset from -3 to 1.
		if (dis.x >= -TriggerSize.x && dis.x <= TriggerSize.x)
		{
			if (dis.y <= TriggerSize.y && dis.y >= -TriggerSize.y - player.Motion.RealHeight)
			{
				TriggerPlayer();
				triggerTime = Time.time + 1;
				return true;
			}
		}

		else if (TriggerSize.x == 0)
		{
			// A zero-width item acts as a vertical line. It hits when the step crosses the line
			// from left to right within the same vertical range.
			if (pos.x < transform.position.x + TriggerCenter.x)
			{
				if (nextPos.x >= transform.position.x + TriggerCenter.x && dis.y <= TriggerSize.y && dis.y >= -TriggerSize.y - player.Motion.RealHeight)
				{
					TriggerPlayer();
					triggerTime = Time.time + 1;
					return true;
				}
			}
		}
		return false;
	}

	public void ResetTriggerSize()
	{
		TriggerSize = triggerSizeInit;
	}

	public void ResetTriggerCenter()
	{
		TriggerCenter = triggerCenterInit;
	}

	protected virtual void Init()
	{

	}

	protected virtual void Drive()
	{

	}

	protected virtual void TriggerPlayer()
	{
		PlayAudio();
		// Types not listed, such as Hole and JetPoint, only play audio here.
		switch (itemType)
		{
			case ItemType.Hinder:

				GlobalMessageRouter.Instance.Notify("Player_Hp_Change_G", -changeValue);
				break;
			case ItemType.RedSoul:
				GlobalMessageRouter.Instance.Notify("PlayerHitRedSoul_G", 4);

				Destroy(gameObject);
				break;
			case ItemType.BlueSoul:
				GlobalMessageRouter.Instance.Notify("PlayerHitBlueSoul_G", 4);

				Destroy(gameObject);
				break;
			case ItemType.Coin:
				GameCoreFacade.Instance.TriggerCoin();
				
				GlobalMessageRouter.Instance.Notify("Player_Coin_Change_G", changeValue);
				// Coins are destroyed immediately rather than at the end of the frame.
				DestroyImmediate(gameObject);

				break;
			case ItemType.Symbol:
				// The symbol message carries ID and Level joined by a comma.
				GlobalMessageRouter.Instance.Notify("UseSymbol_G", "" + ID + "," + Level);
				Destroy(gameObject);
				break;
		}
	}

	protected void PlayAudio()
	{
		if (!string.IsNullOrEmpty(audioName) && GameSettings.SoundOpen)
		{
			// A pooled object plays the sound at the item's position and is scheduled back into
			// the pool with a delay argument of 2, so the sound can outlive the item.
			GameObject go = AudioGameObjecBuff.Instance.Get();
			go.transform.position = transform.position;
			audio = Helper.GetComponent<AudioSource>(go, true);
			if (audio != null && GameSettings.SoundOpen)
			{
				audio.clip = ResourceWraper.Load<AudioClip>("Audio/" + audioName);
				audio.Play();
			}
			CustomerCoroutine.AddCoroutine(AudioGameObjecBuff.Instance.AddAudioBuff, 2, go);
		}
	}


	void Awake()
	{

	}


	// Use this for initialization
	void Start ()
	{
		player = GameCoreFacade.Instance.PlayerBeh;
		triggerSizeInit = TriggerSize;
		triggerCenterInit = TriggerCenter;

		Init();

		// Collectible types use the global coin trigger size when one is set. The values saved
		// above are what ResetTriggerSize and ResetTriggerCenter restore.
		if (itemType == ItemType.Coin || itemType == ItemType.Symbol || itemType == ItemType.BlueSoul || itemType == ItemType.RedSoul)
		{
			if (GameCoreFacade.Instance.CoinSize.x > 0)
			{
				TriggerSize = GameCoreFacade.Instance.CoinSize;
			}
		}

		// Registered after Init, because Init can change the type used as the registry key.
		guid = ItemManager.Instance.Add(this);
	}

	Vector3 lastPos;
	float triggerTime;

	AudioSource audio;
	[SerializeField]
	private string audioName;

	// Update is called once per frame
	void Update ()
	{
		if (player == null)
			return;

		lastPos = player.position;
		Drive();
	}

	void OnDestroy()
	{
		ItemManager.Instance.Remove(itemType, guid);
	}

	void LateUpdate()
	{
		// Removal repeats every frame while disabled; Remove ignores ids that are already gone.
		if (!enableBehaviour)
			ItemManager.Instance.Remove(itemType, guid);
	}

	Vector3 left;
	Vector3 right;
	Vector3 bottomLeft;
	Vector3 bottomRight;
	void OnDrawGizmosSelected()
	{
		// Draws the trigger box in the editor, without the downward extension by player height
		// that Hit adds.
		left = transform.position;
		left.x += TriggerCenter.x;
		left.y += TriggerCenter.y;

		right = left;
		left.x -= TriggerSize.x;
		left.y -= TriggerSize.y;
		right.x += TriggerSize.x;
		right.y -= TriggerSize.y;



		Gizmos.DrawLine(left, right);

		bottomLeft = left;
		bottomRight = right;
		left.y += TriggerSize.y * 2;
		right.y += TriggerSize.y * 2;

		Gizmos.DrawLine(left, right);
		Gizmos.DrawLine(bottomLeft, left);
		Gizmos.DrawLine(bottomRight, right);
	}
}

public class ItemManager
{
	/// <summary>
	/// Maps each item type to a table of items keyed by id.
	/// </summary>
	static ItemManager instance = new ItemManager();

	public static ItemManager Instance { get { return instance; } }

	Hashtable items;
	uint guid;

	private ItemManager()
	{
		items = new Hashtable();
	}


	public bool Hit(Vector3 pos,Vector3 nextPos)
	{
		// The first item that reports a hit ends the search, so at most one item triggers per
		// call.
		foreach (Hashtable itemsOfType in items.Values)
		{
			foreach (ItemBehaviour item in itemsOfType.Values)
			{
				if (item.Hit(pos,nextPos))
					return true;
			}
		}
		return false;
	}

	public uint Add(ItemBehaviour item)
	{
		if (item == null)
			return uint.MaxValue;

		if (!items.Contains(item.Type))
			items.Add(item.Type, new Hashtable());

		// The counter wraps to 0 before it reaches uint.MaxValue, the value Add returns for a null
		// item.
		GetGuid();

		(items[item.Type] as Hashtable).Add(guid, item);

		return guid;
	}

	public void Remove(ItemBehaviour.ItemType type, uint id)
	{
		if (!items.Contains(type))
			return;

		if ((items[type] as Hashtable).Contains(id))
			(items[type] as Hashtable).Remove(id);
	}

	public Hashtable Get(ItemBehaviour.ItemType type)
	{
		// Null when no item of this type was ever added; a table that has been emptied is still
		// returned.
		if (!items.Contains(type))
			return null;
		return items[type] as Hashtable;
	}


	uint GetGuid()
	{
		guid++;
		if (guid == uint.MaxValue)
			guid = 0;
		return guid;
	}

}

[RequireComponent(typeof(BoxCollider2D))]
[AddComponentMenu("X/Imtems/JetPoint")]
public class JetPoint : MonoBehaviour
{
    void Start()
    {
        // The required collider is a 2D one, which the 3D collider property does not return.
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        // A trigger collider does not physically block movers but still receives mouse clicks.
        if (box != null)
            box.isTrigger = true;
    }

    void OnMouseDown()
    {
        // A click launches a jet at this point and the point is used up.
        GameCoreFacade.Instance.Jet(transform.position);
        Destroy(gameObject);
    }
}
