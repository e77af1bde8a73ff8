/*
 * ScriptableObject asset that wraps one TimedEventMainData in its offlineEvent field.
 */
using UnityEngine;

public class TimedEventObject : ScriptableObject
{
	public TimedEventMainData offlineEvent;
}
