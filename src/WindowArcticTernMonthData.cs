/*
 * Serializable record of a month's name and day count.
 */
using System;

[Serializable]
public class WindowArcticTernMonthData
{
	public string name;
	public int dayCount;
}
