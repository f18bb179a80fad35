/*
 * Base for entity view components. It stores the entity, grid tool and sound player that are
 * passed in through the virtual setters.
 */
using EntityTypes;
using Garvetra.Unity.Audio;
using UnityEngine;

public abstract class EntityViewBehaviour : MonoBehaviour
{
  protected Entity entity;

  protected IGridTool gridTool;

  private IEntitySoundPlayer soundPlayer;

  public virtual void SetEntity(Entity entity)
  {
    this.entity = entity;
  }

	public virtual void SetGridTool(IGridTool gridTool)
	{
    this.gridTool = gridTool;
	}

  public virtual void SetSoundPlayer(IEntitySoundPlayer soundPlayer)
  {
    this.soundPlayer = soundPlayer;
  }
    
  protected void PlayAudioUnit(AudioUnit unit)
  {
    // Does nothing when either the unit or the sound player is missing.
    if(unit != null && soundPlayer != null)
    {
      soundPlayer.PlayAudioUnit(unit);
    }
  }
}
