/*
 * Fade modes: in, out or both, either plainly or after a collision.
 */
using UnityEngine;

public enum FadeInOutStatus{
	In,
	Out,
	InOut,
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}
