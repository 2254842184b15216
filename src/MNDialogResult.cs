/*
 * Dialog outcomes with fixed integer codes 0 to 5, from YES to CLOSED.
 */
using UnityEngine;

public enum MNDialogResult {
	YES  = 0,
	NO   = 1,
	RATED = 2,
	REMIND = 3,
	DECLINED = 4,
	CLOSED = 5
}
