/*
 * Buffers timestamped movement commands. Whenever the character is ready, it executes the most
 * recently queued command that is recent enough and possible, then discards the rest. Commands
 * serialize to JSON with their time and type name. A recorded list can be replayed through a
 * playback object that feeds each command back into this queue at its time.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using Garvetra;
using System;
using Garvetra.ObjectCloneExtension;

public class CharacterMovementQueue {

	public Action OnCommandExecute;
	public Action<Command> OnCommandQueued;

	public abstract class Command {
		public float queuedTime;
		public abstract bool CanExecute(CharacterMovementInterface characterInterface);
		public abstract void Execute(CharacterMovementInterface characterInterface);

		public virtual void Serialize(JSONObject outJson) {
			outJson.Add ("Time", queuedTime);
			outJson.Add ("Type", this.GetType ().Name);
		}
		/// <summary>
		/// Dispatches on the stored type name, and unknown types throw NotImplementedException. The
		/// time is read after the subclass builds the command.
		/// </summary>
		public static Command Deserialize(JSONObject obj) {
			string type_str = obj.GetString ("Type");
			Command outCommand = null;

			if (type_str == typeof(RollCommand).Name) {
				outCommand = RollCommand.DeserializeCommand (obj);
			}

			if (outCommand == null) {
				throw new NotImplementedException ();
			}

			outCommand.queuedTime = (float)obj.GetNumber ("Time");
			return outCommand;
		}
	}

	class RollCommand : Command {

		public MapDirection direction;

		public RollCommand(MapDirection direction, float queuedTime) {
			this.direction = direction;
			this.queuedTime = queuedTime;
		}

		/// <summary>
		/// Used by deserialization, which sets queuedTime afterwards.
		/// </summary>
		private RollCommand(MapDirection direction) {
			this.direction = direction;
		}

		public override void Execute (CharacterMovementInterface characterInterface)
		{
			characterInterface.Roll (direction);
		}

		public override bool CanExecute (CharacterMovementInterface characterInterface)
		{
			return characterInterface.CanRoll (direction);
		}
			
		public override void Serialize (JSONObject outJson)
		{
			base.Serialize (outJson);
			outJson.Add ("Direction", direction.ToDirectionString());
		}
		public static Command DeserializeCommand(JSONObject obj) {
			return new RollCommand (MapDirectionExtensions.Parse (obj.GetString ("Direction")));
		}
	}

	/// <summary>
	/// Seconds a command stays eligible after being queued.
	/// </summary>
	private float commandExecuteTimeThreshold = 1f;
	List<Command> currentQueue = new List<Command> (5);
	CharacterMovementPlayback playback;
	CharacterMovementInterface CharacterInterface; 

	public CharacterMovementQueue (float time, CharacterMovementInterface characterInterface) {
		this.CharacterInterface = characterInterface;
	}

	/// <summary>
	/// OnCommandQueued must be set before anything is queued, including replayed commands.
	/// </summary>
	public void QueueRollCommand(MapDirection dir, float time) {
		var command = new RollCommand (dir, time);
		currentQueue.Add (command);
		OnCommandQueued (command);
	}

	public void QueueCommand(CharacterMovementQueue.Command command) {
		currentQueue.Add(command);
		OnCommandQueued (command);
	}

	public void Process(float gamePlayTime) {

		if (currentQueue.Count > 0 && CharacterInterface.IsReadyRoll ()) {
			for (int i = currentQueue.Count - 1; i >= 0; i--) {
				var cmd = currentQueue [i];
				//If this command is the most recent one within the time threshold.
				if ((gamePlayTime - cmd.queuedTime) < commandExecuteTimeThreshold  && cmd.CanExecute (CharacterInterface)) {
					cmd.Execute (CharacterInterface);
					OnCommandExecute ();
					break;
				}
			}
			// The whole buffer is dropped even when nothing ran, so stale or blocked inputs are
			// not retried.
			currentQueue.Clear ();
		}


		if (this.playback != null) {
			this.playback.Update (gamePlayTime);
		}
	}

	/// <summary>
	/// Deep-copies the list because playback removes commands as it sends them, which leaves the
	/// caller's recording intact. Replayed commands enter through QueueCommand, so they face the
	/// same readiness and threshold rules.
	/// </summary>
	public void Playback(List<Command> commands) {

		playback = new CharacterMovementPlayback ((List<Command>)commands.DeepCopy(), 
			(Command cmd) => QueueCommand (cmd),
			() => { });
	}
}
