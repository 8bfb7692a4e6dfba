/*
 * An item that replays its particle effect when triggered, instead of the base item effects; Init
 * sets its type to Max.
 */
using UnityEngine;
using XUtility;
using XGame;

[RequireComponent(typeof(ParticlePlay))]
[AddComponentMenu("X/Imtems/EffectCollider")]
public class EffectCollider : ItemBehaviour
{
	ParticlePlay particle;

	protected override void Init ()
	{
		base.Init ();
		itemType = ItemType.Max;
	}

	protected override void TriggerPlayer ()
	{
		if (particle == null)
			particle = transform.GetComponent<ParticlePlay>();
		if (particle != null)
			particle.RePlay();
	}
}
