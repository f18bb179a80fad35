/*
 * Edits a minigame-starter entity. Its special action steps the entity's minigame type on to the
 * next value. Its helper text reports the current type by its localized name. Both paths attach a
 * new MinigameStarterExtras when the entity has none.
 */
namespace InGameLevelEditor
{
	using Garvetra.Unity.Localization;
	using LevelData;
	public class MinigameEditor : EntityEditorBase, ISpecial
	{
		public MinigameEditor(Entity targetEntity)
		{
			this.targetEntity = targetEntity;
		}

		#region ISpecial implementation

		void ISpecial.Action ()
		{
			MinigameStarterExtras extras = (MinigameStarterExtras)targetEntity.Extras;
			if (extras == null) 
			{
				extras = new MinigameStarterExtras ();
				targetEntity.Extras = extras;
			}


			// The next type is found by adding one to the underlying int and wrapping at the count
			// of declared names; with two names, 1 wraps to 0.
			int amoutOfMinigames = System.Enum.GetNames (typeof(EntityTypes.MinigameStarter.MinigameType)).Length;
			int indexOfMinigame = (int)extras.Type;
			indexOfMinigame = (indexOfMinigame + 1) % amoutOfMinigames;


			extras.Type = (EntityTypes.MinigameStarter.MinigameType) indexOfMinigame;
		}

		string ISpecial.GetActionDesriptionString ()
		{
			return Translator.T ("EDITOR_SPECIALBUTTON_TYPE");
		}

		string ISpecial.GetHelperText ()
		{
			// Even reading the helper text attaches new extras to an entity that has none.
			MinigameStarterExtras extras = (MinigameStarterExtras)targetEntity.Extras;
			if (extras == null) 
			{
				extras = new MinigameStarterExtras ();
				targetEntity.Extras = extras;
			}

			string nowSetToText = Translator.T ("EDITOR_HELPERTEXT_NOWSETTO");
			string minigameName = string.Empty;

			// A type with no case here leaves minigameName empty, so only the prefix is shown.
			switch (extras.Type) 
			{
			case EntityTypes.MinigameStarter.MinigameType.CHUBBY_DRIFT:
				minigameName = Translator.T ("MINIGAMES_DIALOG_PLAY_CHUBBY_DRIFT");
				break;
			case EntityTypes.MinigameStarter.MinigameType.TRIPLE_LANE:
				minigameName = Translator.T ("MINIGAMES_DIALOG_PLAY_TRIPPLE_LANE");
				break;
			}

			return nowSetToText + " " + minigameName.ToUpper ();
		}

		#endregion
	}
}
