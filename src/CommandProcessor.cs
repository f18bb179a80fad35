/*
 * Rebases command times so the first lands at 0.7 seconds while the gaps are kept; for example,
 * 2.0 and 2.5 become 0.7 and 1.2. The same command objects are modified and returned.
 */
using System.Collections.Generic;

public static class CommandProcessor {
	public static List<CharacterMovementQueue.Command> Process(List<CharacterMovementQueue.Command> commands) {

		float offset = 0.7f;

		List<CharacterMovementQueue.Command> processedCommands = new List<CharacterMovementQueue.Command>(commands.Count);
		if (commands.Count > 0) {
			float timeOffset = (offset) - commands [0].queuedTime;
			for (int i = 0; i < commands.Count; i++) {
				CharacterMovementQueue.Command cmd = commands [i];
				cmd.queuedTime += timeOffset;
				processedCommands.Add (cmd);
			}
		}

		return processedCommands;
	}
}
