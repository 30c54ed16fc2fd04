/*
 * Flags for what to wipe; the values are powers of two, so they combine with bitwise OR.
 */
using System;

namespace BackendLibrary.Backend.EngineFolder {
	[Flags]
	public enum Wipe {
		None = 0,
		Model = 1 << 0,
		CardsImages = 1 << 1,
		SectionsImages = 1 << 2,
		Logs = 1 << 3,
		/// <summary>
		/// All has its own bit, 16, so it is not the union of the other flags; Model | Logs gives
		/// 9.
		/// </summary>
		All = 1 << 4,
		Keychain = 1 << 5
	}
}
