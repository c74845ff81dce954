/*
 * Replaces sprites on a model's child renderers with sprites loaded from a Resources folder under
 * Costumes, one folder per costume. Each loaded sprite goes to the descendant named Attach_ plus
 * the sprite's name, found by a depth-first search. Sprites with no such descendant, or with no
 * SpriteRenderer on it, are skipped without error.
 */
using UnityEngine;

public static class CostumeSwap
{
	public static void SwapEnemyCostume(GameObject model, string costumeName)
	{
		// The enemy folder is keyed by the model's own name, so a model named M with costume C
		// loads Costumes/M_C.
		string costumePath = model.name + "_" + costumeName;
	
		Sprite[] sprites = Resources.LoadAll<Sprite>("Costumes/" + costumePath);
		
		foreach (Sprite sprite in sprites)
		{
			Transform spriteAttach = FindTransform(model.transform, "Attach_" + sprite.name);
			if(null != spriteAttach)
			{
				GameObject spriteObject = spriteAttach.gameObject;
				if(null != spriteObject)
				{
					SpriteRenderer spriteRenderer = spriteObject.GetComponent<SpriteRenderer>();
					if(null != spriteRenderer)
					{
						spriteRenderer.sprite = sprite;
					}
				}
			}
		}
	}

	public static void SwapSidekickCostume(GameObject model, string costumeName)
	{
		// Sidekick folders share one prefix whatever the model is, so only costumeName selects the
		// folder.
		Sprite[] sprites = Resources.LoadAll<Sprite>("Costumes/Sidekick_" + costumeName);
		
		foreach (Sprite sprite in sprites)
		{
			Transform spriteAttach = FindTransform(model.transform, "Attach_" + sprite.name);
			if(null != spriteAttach)
			{
				GameObject spriteObject = spriteAttach.gameObject;
				if(null != spriteObject)
				{
					SpriteRenderer spriteRenderer = spriteObject.GetComponent<SpriteRenderer>();
					if(null != spriteRenderer)
					{
						spriteRenderer.sprite = sprite;
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks parent first, then each child's subtree in order, and returns the first exact name
	/// match, or null when there is none.
	/// </summary>
	public static Transform FindTransform( Transform parent, string name )
	{
		if( parent.name.Equals( name ) )
			return parent;
		
		foreach( Transform child in parent )
		{
			Transform result = FindTransform( child, name );
			
			if( result != null )
				return result;
		}
		return null;
	}
}
