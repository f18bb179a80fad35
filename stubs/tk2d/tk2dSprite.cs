// Stands in for 2D Toolkit's sprites: tk2dBaseSprite, tk2dSprite, tk2dClippedSprite,
// tk2dSpriteCollectionData and tk2dSpriteDefinition, with the two calls this project's copy adds
// (ForceUpdateColors, HACK_FixBoundsProblem). Plain: they hold their state and draw nothing. A sprite
// whose collection or sprite is missing reports a blank 1x1 placeholder definition.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public Material materialInst;
	public Vector3[] positions;
	public Vector2[] uvs;
	public Vector3[] boundsData = { Vector3.zero, new Vector3(1f, 1f, 0f) };
	public Vector3[] untrimmedBoundsData = { Vector3.zero, new Vector3(1f, 1f, 0f) };
	public int regionX, regionY, regionW, regionH;

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count { get { return spriteDefinitions.Length; } }

	// The index of the named sprite, 0 when there is none.
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return 0;
	}

	public void InitMaterialIds()
	{
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	static readonly tk2dSpriteDefinition placeholder = new tk2dSpriteDefinition();

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection == null || _spriteId < 0 || _spriteId >= collection.Count || collection.spriteDefinitions[_spriteId] == null)
				return placeholder;
			return collection.spriteDefinitions[_spriteId];
		}
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		_spriteId = newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : 0;
		return newCollection != null;
	}

	public Bounds GetBounds()
	{
		return CurrentSprite.GetBounds();
	}

	public void ForceUpdateColors()
	{
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public void HACK_FixBoundsProblem()
	{
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public tk2dClippedSprite clippedSpriteBar;
	float percent;

	public float Value
	{
		get { return percent; }
		set { percent = Mathf.Clamp01(value); }
	}
}
