/*
 * Serializable year, month, day and hour fields that GetNormalDate combines into a DateTime with
 * zero minutes and seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class CrappyDate {

    public int crappyYear;
    public int crappyMonth;
    public int crappyDay;
    public int crappyHour;

    public DateTime GetNormalDate() {
        DateTime normalDate = new DateTime(crappyYear, crappyMonth, crappyDay, crappyHour, 0, 0);
        return normalDate;
    }
}
