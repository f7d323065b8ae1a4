/*
 * Lists the outcomes a dialog can report, from yes to closed.
 */
using UnityEngine;

public enum AndroidDialogResult {
	YES, 
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}
