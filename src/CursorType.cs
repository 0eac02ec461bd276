/*
 * Names the cursor states, with None as the zero default.
 */
namespace SOLRETOR {
	public enum CursorType {
		None,
		Main,
		Select,
		SelectEnemy,
		Move,
		Attack,
		Facing,
		CantDoIt
	}
}
