/*
 * Lists the twelve months in calendar order, January at zero.
 */
using UnityEngine;

public enum AndroidMonth {
	JANUARY,
	FEBRUARY,
	MARCH,
	APRIL,
	MAY,
	JUNE,
	JULY,
	AUGUST,
	SEPTEMBER ,
	OCTOBER,
	NOVEMBER,
	DECEMBER
}
