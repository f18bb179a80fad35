/*
 * Replays recorded commands against game time. Each command goes to a callback once its time has
 * passed, and completion is signalled after the last one.
 */
using System.Collections.Generic;
using System;

public class CharacterMovementPlayback {

	System.Action<CharacterMovementQueue.Command> OnCommandCall;
	System.Action OnPlaybackComplete;
	List<CharacterMovementQueue.Command> commands; 

	public CharacterMovementPlayback(List<CharacterMovementQueue.Command> commands, 
		System.Action<CharacterMovementQueue.Command> OnCommandCall,
		System.Action OnPlaybackComplete) {
		this.commands = commands;
		this.OnCommandCall = OnCommandCall;
		this.OnPlaybackComplete = OnPlaybackComplete;
	}

	public void Update(float gamePlayTime) {
		if (commands.Count == 0) {
			return;
		}

		// Only the front is checked and at most one command is sent per call, so the list must be
		// sorted by time. The list is consumed in place.
		if (gamePlayTime > commands [0].queuedTime) {
			OnCommandCall (commands [0]);
			commands.RemoveAt (0);
			if (commands.Count == 0) {
				OnPlaybackComplete ();
			}
		}
	}
}
